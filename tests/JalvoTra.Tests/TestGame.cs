using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JalvoTra.Core;
using Microsoft.Xna.Framework.Content;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// Test classes that need a real GraphicsDevice join this collection:
    /// [Collection(TestGame.Collection)], with a constructor that takes a TestGame.
    /// </summary>
    [CollectionDefinition(TestGame.Collection)]
    public class TestGameCollection : ICollectionFixture<TestGame>
    {
    }

    /// <summary>
    /// One MonoGame Game with its GraphicsDevice (1024 x 768), made once per test run. MonoGame's
    /// OpenGL device works only on the thread that made it, so the game lives on a thread of its
    /// own: run anything that touches the game, the device or a scene through Run.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public const string Collection = "TestGame";
        public const float SaveMark = 0.5f;

        readonly BlockingCollection<Action> _Work = new BlockingCollection<Action>();
        readonly Thread _Thread;

        public Game Game { get; private set; }
        public GraphicsDeviceManager Graphics { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public TestGame()
        {
            _Thread = new Thread(() => { foreach (Action action in _Work.GetConsumingEnumerable()) action(); });
            _Thread.IsBackground = true;
            _Thread.Start();

            Run(() =>
            {
                // The game as Program starts it; a second Game in one process would fight this one
                // over the OpenGL context. The save it loads first is marked for GameStartTests.
                new SaveData { PhoneMaxGap = SaveMark }.SaveToFile();
                Game = new JalvoTraGame();
                Graphics = (GraphicsDeviceManager)Game.Services.GetService(typeof(IGraphicsDeviceManager));
                // Initialises the game and creates the GraphicsDevice.
                Game.RunOneFrame();
            });
        }

        /// <summary>
        /// A new scene manager on this game, with the game data loaded afresh as JalvoTraGame loads it.
        /// </summary>
        public SceneManager NewSceneManager()
        {
            ContentManager data = new ContentManager(Game.Services, "JalvoTraDataContent");
            GameData.SetInstance(data.Load<GameData>("GameData"));
            SceneryObjectData.SetInstance(data.Load<SceneryObjectData>("SceneryObjectData"));
            return new SceneManager(Game, Graphics, SurfaceFormat.Color);
        }

        /// <summary>
        /// Runs the action on the game's thread and waits for it; its exception is rethrown here.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _Work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            _Work.CompleteAdding();
            _Thread.Join();
        }
    }
}
