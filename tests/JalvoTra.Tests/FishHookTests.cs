using System.Linq;
using JalvoTra.Core;
using Microsoft.Xna.Framework.Content;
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
                for (int i = 0; i < 100 && SaveData.Instance.FishHookLevel == 1; i++)
                {
                    manager.Update(0.1f);
                    manager.Draw(0.1f);
                }

                Assert.Equal(2, SaveData.Instance.FishHookLevel);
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
                SaveData.Instance.FishHookLevel = 10;
                LevelData.Instance.Reset();
                ContentManager content = new ContentManager(_Game.Game.Services, "Content");

                // Level 10 lets each blinking lane have two such fish, but a lane of 3 or 4 fish only one:
                // lanes 1, 3 and 5 (3, 4 and 4 fish) blink.
                FishHookFishController lanes = new FishHookFishController(scene, content.Load<ResourceManager>("Res_GameObjects"), content, new SceneLayer(scene));
                Assert.Equal(2, LevelData.Instance.MaxOnOffFish);
                Assert.Equal(3, lanes.Fishes.Count(f => f.PELRIVIKFish.OnOffTime > 0));
            });
        }

        [Fact]
        public void CollectionTimeRunningOutCostsOneLife()
        {
            _Game.Run(() =>
            {
                SceneManager manager = StartFishHook(_Game, out _);

                for (int i = 0; i < LevelData.Instance.BubbleCollectionTime * 10 + 10; i++)
                {
                    manager.Update(0.1f);
                }

                Assert.Equal(Global.MaxLives - 1, SaveData.Instance.FishHookLivesLeft);
            });
        }
    }
}
