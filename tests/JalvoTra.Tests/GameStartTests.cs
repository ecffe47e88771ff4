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
            SaveData saved = new SaveData();
            saved.MenuWheelIndex = 2;
            saved.SaveToFile();

            _Game.Run(() =>
            {
                using (JalvoTraGame game = new JalvoTraGame())
                {
                    SceneManager manager = null;
                    for (int frame = 0; frame < 2000 && !(manager?.Scenes.LastOrDefault() is MenuScene); frame++)
                    {
                        game.RunOneFrame();
                        manager = (SceneManager)typeof(JalvoTraGame).GetField("_SceneManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
                    }

                    Assert.IsType<MenuScene>(manager.Scenes.Last());
                    Assert.Equal(2, SaveData.Instance.MenuWheelIndex);
                    Assert.NotEmpty(GameData.Instance.FishDefinitions);
                    Assert.NotEmpty(SceneryObjectData.Instance.LevelBGObjectPositions);
                }
            });
        }
    }
}
