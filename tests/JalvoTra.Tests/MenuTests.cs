using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VallaTo.Common;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    [Collection(TestGame.Collection)]
    public class MenuTests
    {
        readonly TestGame _Game;
        readonly InputState _Input = new InputState();

        public MenuTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// The menu as the game opens it after the splash screen.
        /// </summary>
        SceneManager StartMenu()
        {
            SaveData.Instance.DontShowHints = true;
            SceneManager manager = _Game.NewSceneManager();
            manager.GameTime = new GameTime();
            // Menus left on other tests' managers would still answer the shared message box event.
            typeof(EventManager).GetField("MessageBoxSceneEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EventManager.Instance, null);
            manager.AddScene(new MenuScene(manager));
            Run(manager, 1f);
            return manager;
        }

        /// <summary>
        /// One frame of the mouse (and keys) handed to the top scene, as SceneManager hands it.
        /// </summary>
        void Frame(SceneManager manager, int x, int y, bool held, params Keys[] keys)
        {
            _Input.Update(1f / 60f, new MouseState(x, y, 0, held ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState(keys));
            manager.Scenes.Last().HandleInput(_Input);
            manager.Update(1f / 60f);
            manager.Draw(1f / 60f);
        }

        void Click(SceneManager manager, int x, int y)
        {
            Frame(manager, x, y, true);
            Frame(manager, x, y, false);
        }

        static void Run(SceneManager manager, float seconds)
        {
            for (float t = 0; t < seconds; t += 0.1f)
            {
                manager.Update(0.1f);
                manager.Draw(0.1f);
            }
        }

        /// <summary>
        /// Runs frames until the scene wanted is on the stack (loading screens take a few seconds).
        /// </summary>
        static T RunUntil<T>(SceneManager manager) where T : Scene
        {
            for (int i = 0; i < 200 && !manager.Scenes.OfType<T>().Any(); i++)
            {
                manager.Update(0.1f);
                manager.Draw(0.1f);
            }
            return manager.Scenes.OfType<T>().Single();
        }

        [Fact]
        public void WheelStartsTheModeItShows()
        {
            _Game.Run(() =>
            {
                SaveData.Instance.MenuWheelIndex = 0;
                SceneManager manager = StartMenu();

                // A flick to the left turns the wheel from Endurance to Fish Hook; a tap on the
                // centred item starts it.
                Frame(manager, 700, 384, true);
                Frame(manager, 600, 384, true);
                Frame(manager, 500, 384, false);
                Run(manager, 1f);
                Assert.Equal(1, SaveData.Instance.MenuWheelIndex);
                Click(manager, 512, 384);
                RunUntil<FishHookGameScene>(manager);
            });
        }

        [Fact]
        public void OptionsPageActsAfterThePan()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartMenu();
                MenuScene menu = manager.Scenes.OfType<MenuScene>().Single();

                // Options pans one screen down; the page's Hints switch (PositionX/Y 256, 1152)
                // is then under the screen point (256, 384).
                Click(manager, 924, 672);
                Run(manager, 3f);
                Click(manager, 256, 384);
                Assert.False(SaveData.Instance.DontShowHints);

                // Back (924, 1440) pans up again, as the page's mode is set once the pan has ended.
                Click(manager, 924, 672);
                Run(manager, 3f);
                Assert.True(menu.Camera2D.Position.Y < 10);
            });
        }

        [Fact]
        public void InfoShowsTheCreditsListOnce()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartMenu();
                Click(manager, 924, 672);
                Run(manager, 3f);
                // Info sits at (512, 1152) on the options page.
                Click(manager, 512, 384);
                CreditScene credits = RunUntil<CreditScene>(manager);

                List<SceneLayer> layers = (List<SceneLayer>)typeof(Scene).GetField("_SceneLayers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(credits);
                string[] lines = layers.SelectMany(l => l.Objects).SelectMany(o => o.LinkedObjects).Select(o => o.SpriteText.Text).ToArray();
                Assert.Single(lines, "Developer");
                Assert.Single(lines, "Jo Wells");

                // It scrolls up, and Escape closes it.
                float start = layers[0].Objects[0].Transform2D.Position.Y;
                Run(manager, 2f);
                Assert.True(layers[0].Objects[0].Transform2D.Position.Y < start);
                Frame(manager, 0, 0, false, Keys.Escape);
                Run(manager, 3f);
                Assert.DoesNotContain(manager.Scenes, s => s is CreditScene);
            });
        }

        [Fact]
        public void ContinueRestoresTheStoredLevelScoreAndLives()
        {
            _Game.Run(() =>
            {
                SaveData.Instance.MenuWheelIndex = 0;
                SaveData.Instance.EnduranceLevel = 4;
                SaveData.Instance.StoredLevelScore[(int)GameType.Endurance] = 1234;
                SaveData.Instance.StoredEnduranceLives = 2;
                SceneManager manager = StartMenu();

                // Endurance asks Continue / New Game; Continue is the left button of the large box.
                Click(manager, 512, 384);
                RunUntil<MessageBoxScene>(manager);
                Click(manager, 335, 540);
                RunUntil<EnduranceGameScene>(manager);

                Assert.Equal(new[] { 4, 1234, 2 }, new[] { SaveData.Instance.EnduranceLevel,
                    SaveData.Instance.Score[(int)GameType.Endurance], SaveData.Instance.EnduranceLivesLeft });
            });
        }
    }
}
