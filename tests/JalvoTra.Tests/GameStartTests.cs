using System.Linq;
using System.Reflection;
using JalvoTra.Core;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    [Collection(TestGame.Collection)]
    public class GameStartTests
    {
        readonly TestGame _Game;

        public GameStartTests(TestGame game)
        {
            _Game = game;
        }

        [Fact]
        public void TheGameLoadsTheSaveAndDataAndRunsFromTheLogoToTheMenu()
        {
            _Game.Run(() =>
            {
                SceneManager manager = (SceneManager)typeof(JalvoTraGame).GetField("_SceneManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_Game.Game);
                Assert.IsType<TelvariaScene>(manager.Scenes.Single());
                Assert.Equal(TestGame.SaveMark, SaveData.Instance.PhoneMaxGap);
                Assert.NotEmpty(GameData.Instance.FishDefinitions);
                Assert.NotEmpty(SceneryObjectData.Instance.LevelBGObjectPositions);

                for (int frame = 0; frame < 2000 && !(manager.Scenes.LastOrDefault() is MenuScene); frame++)
                {
                    _Game.Game.RunOneFrame();
                }

                Assert.IsType<MenuScene>(manager.Scenes.Last());
                // The menu would answer the other tests' dialogs.
                foreach (Scene scene in manager.Scenes.ToList()) manager.RemoveScene(scene);
            });
        }
    }
}
