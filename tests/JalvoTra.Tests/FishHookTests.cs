using JalvoTra.Core;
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
