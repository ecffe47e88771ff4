/*
 * Drives the shared test game through its real start-up and through the music question, checking
 * which scenes a SceneManager holds at each point. Both tests run inside TestGame.Run. Each one
 * removes every scene it leaves behind, because later tests in the collection share the game and
 * the EventManager singleton with its message box handler.
 */
using System.Linq;
using System.Reflection;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using VallaTo.Common;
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
                // The game's scene manager is private, so it is read by reflection. Right after
                // start-up its stack holds exactly one TelvariaScene, and the save, game and
                // scenery data singletons are already filled.
                SceneManager manager = (SceneManager)typeof(JalvoTraGame).GetField("_SceneManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_Game.Game);
                Assert.IsType<TelvariaScene>(manager.Scenes.Single());
                Assert.Equal(TestGame.SaveMark, SaveData.Instance.PhoneMaxGap);
                Assert.NotEmpty(GameData.Instance.FishDefinitions);
                Assert.NotEmpty(SceneryObjectData.Instance.LevelBGObjectPositions);

                // Frames are stepped until a MenuScene is on top, capped at 2000 so that a stuck
                // start fails at the assert below instead of hanging.
                for (int frame = 0; frame < 2000 && !(manager.Scenes.LastOrDefault() is MenuScene); frame++)
                {
                    _Game.Game.RunOneFrame();
                }

                Assert.IsType<MenuScene>(manager.Scenes.Last());
                // The menu would answer the other tests' dialogs.
                foreach (Scene scene in manager.Scenes.ToList()) manager.RemoveScene(scene);
            });
        }

        [Fact]
        public void TheMusicQuestionLeadsToTheSplashScreenOnce()
        {
            _Game.Run(() =>
            {
                // Handlers left by other tests' scenes would answer the boxes raised here.
                typeof(EventManager).GetField("MessageBoxSceneEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EventManager.Instance, null);
                // A fresh manager means only the music scene and whatever it adds are on the
                // stack, so Single can prove the music scene itself has gone.
                SceneManager manager = _Game.NewSceneManager();
                manager.GameTime = new GameTime();
                manager.AddScene(new UserMusicScene(manager));
                // Option 0 of box 0 is raised before any update. The loop then runs up to 200
                // steps of 0.1 s until a SplashScene tops the stack.
                EventManager.Instance.OnMessageBoxSceneEvent(new MessageBoxSceneEventArgs { MessageBoxID = 0, OptionSelected = 0 });
                for (int i = 0; i < 200 && !(manager.Scenes.LastOrDefault() is SplashScene); i++)
                {
                    manager.Update(0.1f);
                    manager.Draw(0.1f);
                }
                Assert.IsType<SplashScene>(manager.Scenes.Single());

                // A later box with the same ID is not the music question.
                EventManager.Instance.OnMessageBoxSceneEvent(new MessageBoxSceneEventArgs { MessageBoxID = 0, OptionSelected = 0 });
                Assert.IsType<SplashScene>(manager.Scenes.Single());
                foreach (Scene scene in manager.Scenes.ToList()) manager.RemoveScene(scene);
            });
        }
    }
}
