/*
 * Drives FishHookGameScene through a fresh SceneManager inside the shared game. The tests cover
 * the delivered-level bonus, the number of blinking lanes, losing a life on a timeout, bubble
 * delivery and the pause menu. SaveData.Instance and LevelData.Instance are shared singletons that
 * StartFishHook and the tests reset or set before use. Field reads the rope's private state by
 * reflection.
 */
using System.Linq;
using System.Reflection;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    [Collection(TestGame.Collection)]
    public class FishHookTests
    {
        readonly TestGame _Game;

        public FishHookTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// A new Fish Hook game, started as MenuScene starts it.
        /// </summary>
        static SceneManager StartFishHook(TestGame game, out FishHookGameScene scene)
        {
            // ResetGame and DontShowHints are set before the scene is built, so it starts from a
            // fresh save.
            SceneManager manager = game.NewSceneManager();
            SaveData.Instance.ResetGame(GameType.FishHook);
            SaveData.Instance.DontShowHints = true;
            scene = new FishHookGameScene(manager);
            manager.AddScene(scene);
            return manager;
        }

        [Fact]
        public void DeliveredLevelAddsThePerfectBonusAndMovesToTheNextLevel()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out FishHookGameScene scene);

                // What FishHookRopeAndBubbles sets once the level's last bubble is delivered.
                scene.LoadNextLevel = true;
                // Update and Draw both run, for up to 100 frames, stopping as soon as the level
                // leaves 1.
                for (int i = 0; i < 100 && SaveData.Instance.FishHookLevel == 1; i++)
                {
                    manager.Update(0.1f);
                    manager.Draw(0.1f);
                }

                Assert.Equal(2, SaveData.Instance.FishHookLevel);
                // ResetGame began the score at zero, so the whole 10000 is what finishing the
                // level added.
                Assert.Equal(10000, SaveData.Instance.GetScore());
            });
        }

        [Fact]
        public void AThirdOfALaneBlinks()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out FishHookGameScene scene);
                manager.Update(0.1f);
                // One update runs first, then the level is set to 10 and LevelData reset, so its
                // values match level 10, as MaxOnOffFish of 2 shows.
                SaveData.Instance.FishHookLevel = 10;
                LevelData.Instance.Reset();
                ContentManager content = new ContentManager(_Game.Game.Services, "Content");

                // Level 10 lets each blinking lane have two such fish, but a lane of 3 or 4 fish only one:
                // lanes 1, 3 and 5 (3, 4 and 4 fish) blink.
                FishHookFishController lanes = new FishHookFishController(scene, content.Load<ResourceManager>("Res_GameObjects"), content, new SceneLayer(scene));
                Assert.Equal(2, LevelData.Instance.MaxOnOffFish);
                // Fish with OnOffTime above zero are the blinking ones.
                Assert.Equal(3, lanes.Fishes.Count(f => f.PELRIVIKFish.OnOffTime > 0));
            });
        }

        [Fact]
        public void CollectionTimeRunningOutCostsOneLife()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out _);

                // BubbleCollectionTime × 10 frames of 0.1 cover the whole collection time, and the
                // extra 10 frames add one more second.
                for (int i = 0; i < LevelData.Instance.BubbleCollectionTime * 10 + 10; i++)
                {
                    manager.Update(0.1f);
                }

                // Exactly one life must be lost in that span.
                Assert.Equal(Global.MaxLives - 1, SaveData.Instance.FishHookLivesLeft);
            });
        }

        static object Field(object owner, string name)
        {
            // GetField returns null for an unknown name, so a wrong name ends in a
            // NullReferenceException.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void ADeliveredBubbleGivesTheNextOneTheFullCollectionTime()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out FishHookGameScene scene);
                // BubbleCollectionTime × 5 frames of 0.1 use up half the timer before the pickup.
                for (int i = 0; i < LevelData.Instance.BubbleCollectionTime * 5; i++) manager.Update(0.1f);

                // The hook picks up a bubble from the seabed and lifts it to the delivery line.
                object rope = Field(scene, "_RopeAndBubbles");
                PELRIVIKObject hookRope = (PELRIVIKObject)Field(rope, "_HookRope"), hook = (PELRIVIKObject)Field(rope, "_Hook");
                PELRIVIKObject bubble = ((HookBubble[])Field(rope, "_Bubbles"))[0].PELRIVIKBubble;
                for (int i = 0; i < 20 && !hook.LinkedObjects.Contains(bubble); i++)
                {
                    // Each step shifts the rope by the gap between bubble and hook, up to 20
                    // times, until the bubble is linked to the hook.
                    hookRope.Transform2D.Position += bubble.Transform2D.Position - hook.Transform2D.Position;
                    manager.Update(0.01f);
                }
                hookRope.Transform2D.Position = Vector2.Zero;
                // After the rope returns to zero, 20 frames of 0.1 give the lift two seconds to
                // finish.
                for (int i = 0; i < 20; i++) manager.Update(0.1f);

                Assert.Equal(LevelData.Instance.NumberBubblesRequired - 1, (int)Field(rope, "_BubblesLeft"));
                // One fewer bubble left shows the delivery counted, and the meter staying under
                // 0.2 is the test's sign that the timer restarted.
                Assert.True(scene.Meter.UnitPollution < 0.2f);
            });
        }

        [Fact]
        public void PauseMenuOpensCalibration()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out _);
                InputState input = new InputState();
                // An Escape frame handed to the top scene must push the pause menu.
                input.Update(0.05f, new MouseState(), new KeyboardState(Keys.Escape));
                manager.Scenes.Last().HandleInput(input);
                Assert.IsType<PauseMenuScene>(manager.Scenes.Last());

                // Calibrate sits at three quarters of the width on the lower row.
                foreach (ButtonState button in new[] { ButtonState.Pressed, ButtonState.Released })
                {
                    // A press then a release at (768, 544), three quarters of a 1024-wide screen,
                    // clicks Calibrate.
                    input.Update(0.05f, new MouseState(768, 544, 0, button, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
                    manager.Scenes.Last().HandleInput(input);
                }
                Assert.Contains(manager.Scenes, s => s is CalibratePhoneScene);
                // The scenes are copied with ToList first, because RemoveScene changes the list
                // being iterated.
                foreach (Scene scene in manager.Scenes.ToList()) manager.RemoveScene(scene);
            });
        }
    }
}
