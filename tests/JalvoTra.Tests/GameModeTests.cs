using System;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// Endurance, Time Attack, Fish Hunt and the pause menu, each started as MenuScene starts it.
    /// </summary>
    [Collection(TestGame.Collection)]
    public class GameModeTests
    {
        /// <summary>
        /// The OK button of the stat screen, and the Restart, Exit and "Yes" buttons of the pause
        /// menu and its small message box, where their content places them on the 1024 x 768 screen.
        /// </summary>
        static readonly Vector2 StatOK = new Vector2(512, 597), PauseRestart = new Vector2(512, 224),
            PauseExit = new Vector2(768, 224), PauseEffects = new Vector2(341, 544), PauseMusic = new Vector2(682, 544),
            MessageYes = new Vector2(360, 496);

        readonly TestGame _Game;
        readonly InputState _Input = new InputState();

        public GameModeTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// A new game of the mode as MenuScene.LoadGame opens it (hints off), run until it is up.
        /// </summary>
        static SceneManager Start(TestGame game, GameType type, Func<SceneManager, Scene> create, out Scene scene)
        {
            SceneManager manager = game.NewSceneManager();
            manager.GameTime = new GameTime();
            SaveData.Instance.ResetGame(type);
            SaveData.Instance.DontShowHints = true;
            Scene started = scene = create(manager);
            MFLoadingScene.Load(manager, true, "Loading...", string.Empty, false, 0.8f, started);
            Step(manager, 400, () => Top<Scene>(manager) == started && started.State == SceneState.Active);
            return manager;
        }

        static T Top<T>(SceneManager manager) where T : Scene
        {
            return manager.Scenes[manager.Scenes.Count - 1] as T;
        }

        static void Step(SceneManager manager, int frames, Func<bool> until)
        {
            for (int i = 0; i < frames && !until(); i++)
            {
                manager.Update(0.1f);
                manager.Draw(0.1f);
            }
        }

        /// <summary>
        /// Mouse frames at a point (button held or not), each handed to the top scene.
        /// </summary>
        void Mouse(SceneManager manager, Vector2 at, params bool[] held)
        {
            foreach (bool h in held)
            {
                _Input.Update(0.05f, new MouseState((int)at.X, (int)at.Y, 0, h ? ButtonState.Pressed : ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
                Top<Scene>(manager).HandleInput(_Input);
            }
        }

        void Escape(SceneManager manager)
        {
            _Input.Update(0.05f, new MouseState(), new KeyboardState(Keys.Escape));
            Top<Scene>(manager).HandleInput(_Input);
        }

        [Fact]
        public void EnduranceLevelCompleteRaisesTheLevelAndLoadsIt()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.Endurance, m => new EnduranceGameScene(m), out Scene scene);

                // What EnduranceFishController calls once the level's last fish is dead.
                ((EnduranceGameScene)scene).LevelComplete();
                Step(manager, 300, () => Top<EnduranceGameScene>(manager) != null && Top<Scene>(manager) != scene);

                Assert.Equal(2, SaveData.Instance.EnduranceLevel);
                Assert.IsType<EnduranceGameScene>(Top<Scene>(manager));
                // The four pollution bonus popups have landed.
                Assert.True(SaveData.Instance.GetScore() > 0);
            });
        }

        [Fact]
        public void EnduranceFullMeterCostsALifeAndTheLastEndsTheGame()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.Endurance, m => new EnduranceGameScene(m), out Scene scene);

                // Each fill waits for the meter's explosion to finish before the next can cost a life.
                for (int lives = Global.MaxLives - 1; lives > 0; lives--)
                {
                    ((EnduranceGameScene)scene).SetPollutionLevel(1f);
                    Step(manager, 15, () => false);
                    Assert.Equal(lives, SaveData.Instance.EnduranceLivesLeft);
                    Assert.Same(scene, Top<Scene>(manager));
                }
                ((EnduranceGameScene)scene).SetPollutionLevel(1f);
                Step(manager, 300, () => Top<MenuScene>(manager) != null);

                Assert.Equal(0, SaveData.Instance.EnduranceLivesLeft);
                Assert.IsType<MenuScene>(Top<Scene>(manager));
            });
        }

        [Fact]
        public void EnduranceCombosRankSuperMegaHyperEpic()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.Endurance, m => new EnduranceGameScene(m), out Scene scene);
                EnduranceGameScene endurance = (EnduranceGameScene)scene;

                // score * (rank + 1) * 2: Super x2, Mega x4, Hyper x6, Epic x8; nothing for two bubbles of two fish.
                int[] added = new int[5];
                int[][] combos = { new[] { 1, 3 }, new[] { 1, 4 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 2, 2 } };
                for (int i = 0; i < combos.Length; i++)
                {
                    int before = SaveData.Instance.GetScore();
                    endurance.ShowMultiplier(100, combos[i][0], combos[i][1], 1f);
                    added[i] = SaveData.Instance.GetScore() - before;
                }

                Assert.Equal(new[] { 200, 400, 600, 800, 0 }, added);
            });
        }

        [Fact]
        public void TimeAttackAtZeroShowsItsStatsThenTheMenu()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.TimeAttack, m => new TimeAttackGameScene(m), out Scene scene);

                // Combos of three or more fish in a row: x4, then x8, as their sub-texts say (and x10 for the display).
                ((TimeAttackGameScene)scene).ShowMultiplier(5, 1, 3, 1f);
                ((TimeAttackGameScene)scene).ShowMultiplier(5, 1, 3, 1f);
                Assert.Equal(200 + 400, SaveData.Instance.GetScore());

                SaveData.Instance.CurrentGameTime = 0.05f;
                Step(manager, 300, () => Top<HintDialogScene>(manager) != null);
                Assert.IsType<HintDialogScene>(Top<Scene>(manager));
                Assert.True(SaveData.Instance.CurrentGameTime <= 0f);

                Mouse(manager, StatOK, true, false);
                Step(manager, 300, () => Top<MenuScene>(manager) != null);
                Assert.IsType<MenuScene>(Top<Scene>(manager));
            });
        }

        [Fact]
        public void TimeAttackWavesGoOnPastThePool()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.TimeAttack, m => new TimeAttackGameScene(m), out Scene scene);
                TimeAttackFishController control = new TimeAttackFishController((IGameScene)scene,
                    new ContentManager(_Game.Game.Services, "Content"), new SceneLayer(scene));

                // Every fish of a wave dying starts the next; from wave 23 a wave asks for more
                // standard fish than the pool of 18 has free.
                for (Fish fish = Array.Find(control.Fishes, f => f.PELRIVIKFish.Enabled); fish != null && control.WaveNumber < 26;
                     fish = Array.Find(control.Fishes, f => f.PELRIVIKFish.Enabled))
                {
                    control.FishDestroyed(fish);
                }

                Assert.Equal(26, control.WaveNumber);
            });
        }

        [Fact]
        public void FishHuntFifthMissEndsTheGame()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.FishHunt, m => new FishHunt2GameScene(m, 1, true), out Scene scene);
                // Fish Hunt has no pollution meter: a clean-pollution bonus and pollution puffs change nothing.
                ((IGameScene)scene).ChangePollutionLevel(-0.1f, 1f);
                ((IGameScene)scene).ActivatePollution(Vector2.Zero, Vector2.One, Vector2.Zero);
                Vector2 crosshair = new Vector2(VallaTo.Common.PELRIVIKGlobal.Resolution.X / 2, VallaTo.Common.PELRIVIKGlobal.Resolution.Y / 2);

                for (int miss = 1; miss <= 5; miss++)
                {
                    // Press on the crosshair bubble and drag it: the camera zooms in while it is held.
                    Mouse(manager, crosshair, true);
                    Mouse(manager, crosshair + new Vector2(12, 0), true);
                    for (int i = 0; i < 10; i++) scene.Update(0.1f);
                    Assert.Equal(scene.Camera2D.MaxZoom, scene.Camera2D.Zoom);

                    // Released far above the water, where no fish swims: a miss, and the zoom resets.
                    Mouse(manager, crosshair + new Vector2(12, -1000), true, false);
                    Assert.Equal(1f, scene.Camera2D.Zoom);
                    Assert.Equal(miss, SaveData.Instance.FishHunt2_TotalMisses);
                    Assert.Equal(miss == 5, Top<HintDialogScene>(manager) != null);
                }

                Mouse(manager, StatOK, true, false);
                Step(manager, 300, () => Top<MenuScene>(manager) != null);
                Assert.IsType<MenuScene>(Top<Scene>(manager));
            });
        }

        [Fact]
        public void FishHuntGoldfishSpeedGrowsWithTheRound()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.FishHunt, m => new FishHunt2GameScene(m, 1, true), out Scene scene);
                FishHunt2FishController control = new FishHunt2FishController((IGameScene)scene,
                    new ContentManager(_Game.Game.Services, "Content"), new SceneLayer(scene), 10, 1);

                // Round 1 sends the goldfish at 3.5 times its impulse (6 only from round 6).
                for (int i = 0; i < 100 && !control.GoldFish.PELRIVIKFish.Enabled; i++) control.Update(0.1f);
                control.Update(0.1f);
                Assert.Equal(3.5f * control.GoldFish.Definition.VelocityImpulse, control.GoldFish.PELRIVIKFish.PhysicsObject2D.Velocity.Length(), 1);
            });
        }

        [Theory]
        [InlineData(1f)]
        [InlineData(0.5f)]
        public void FishHuntRoundWithoutSevenHitsEndsTheGame(float initialHealth)
        {
            _Game.Run(() =>
            {
                // A late round (three fish at a time, five seconds a wave), left alone: every fish swims off,
                // whatever health the fish start with.
                SceneManager manager = Start(_Game, GameType.FishHunt, m =>
                {
                    foreach (string id in GameData.Instance.StandardFishIDS)
                    {
                        FishDefinition definition = GameData.Instance.FishDefinitions[id];
                        definition.InitialHealthUnit = initialHealth;
                        GameData.Instance.FishDefinitions[id] = definition;
                    }
                    return new FishHunt2GameScene(m, 10, true);
                }, out Scene scene);
                Step(manager, 800, () => Top<Scene>(manager) != scene);

                Assert.Equal(0, SaveData.Instance.FishHunt2_TotalFishHit);
                Assert.Equal(10, SaveData.Instance.FishHunt2_TotalFishMissed);
                Assert.IsType<HintDialogScene>(Top<Scene>(manager));

                // Closing the stats goes back to the menu.
                Mouse(manager, StatOK, true, false);
                Step(manager, 300, () => Top<MenuScene>(manager) != null);
                Assert.IsType<MenuScene>(Top<Scene>(manager));
            });
        }

        [Fact]
        public void PauseMenuRestartsAndExitsAfterAsking()
        {
            _Game.Run(() =>
            {
                SceneManager manager = Start(_Game, GameType.Endurance, m => new EnduranceGameScene(m), out Scene scene);
                SaveData.Instance.AddScore(500);

                Escape(manager);
                Assert.IsType<PauseMenuScene>(Top<Scene>(manager));
                // The two mute switches flip the saved settings.
                bool effects = SaveData.Instance.MuteEffects, music = SaveData.Instance.MuteMusic;
                Mouse(manager, PauseEffects, true, false);
                Mouse(manager, PauseMusic, true, false);
                Assert.Equal(new[] { !effects, !music }, new[] { SaveData.Instance.MuteEffects, SaveData.Instance.MuteMusic });
                Mouse(manager, PauseEffects, true, false);
                Mouse(manager, PauseMusic, true, false);

                Mouse(manager, PauseRestart, true, false);
                Assert.IsType<MessageBoxScene>(Top<Scene>(manager));
                Mouse(manager, MessageYes, true, false);
                Step(manager, 300, () => Top<EnduranceGameScene>(manager) != null && Top<Scene>(manager) != scene);
                // The restart goes back to the score stored when the level started.
                Assert.IsType<EnduranceGameScene>(Top<Scene>(manager));
                Assert.Equal(0, SaveData.Instance.GetScore());

                Escape(manager);
                Mouse(manager, PauseExit, true, false);
                Assert.IsType<MessageBoxScene>(Top<Scene>(manager));
                Mouse(manager, MessageYes, true, false);
                Step(manager, 300, () => Top<MenuScene>(manager) != null);
                Assert.IsType<MenuScene>(Top<Scene>(manager));
            });
        }
    }
}
