using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Common;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using VallaTo.Particles2D;
using System.Diagnostics;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A Scene subclass that loads other scenes, optionally drawing a loading
    /// animation on a background thread while they are being loaded.
    /// </summary>
    public class LoadingScene : Scene
    {
        #region Fields

        protected bool _LoadingIsSlow;
        bool otherScreensAreGone;
        Scene[] scenesToLoad;
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        // Storing the graphics device allows us to draw from the background thread.
        GraphicsDevice graphicsDevice;
        GameTime loadStartTime;

        int mProgressTotal = 0;

        protected RenderTarget2D _RenderTarget = null;
        SpriteBatch mBatch;
        
        protected bool _LoadHalt = false;
        protected bool _ScenesLoaded = false;
        protected bool _ClearHalt = false;

        protected bool _DisableRenderTarget = false;

        SpriteText _DebugText = null;

        #endregion

        #region Initialization
        protected LoadingScene(SceneManager sceneManager, bool loadingIsSlow, bool copyBackbuffer,
                                               Scene[] scenesToLoad)
            : base(sceneManager, 0, 0, TransitionStyle.Fade)
        {
            _LoadingIsSlow = loadingIsSlow;
            this.scenesToLoad = scenesToLoad;
            mProgressTotal = 0;
            // Sums each scene's ProgressTotal. Every entry is read here, before the null checks
            // used later.
            for (int i = 0; i < scenesToLoad.Length; i++ )
            {
                mProgressTotal += scenesToLoad[i].ProgressTotal;
            }

            // If we are doing a slow load, initialize the variables
            // that will be used on the extra thread.
            if (loadingIsSlow)
            {
                // Store a reference to our current graphics device.
                // We will need it to draw with on the background thread.
                graphicsDevice = sceneManager.GraphicsDevice;

                // Make a render target that looks just like the main backbuffer.
                // We will use this to supply the loading scene with a copy of 
                // the last scene that was drawn in the main thread.
                if (copyBackbuffer) CopyBackbuffer();

                // Create the loading thread so it will be ready and waiting when
                // we need it.
                backgroundThread = new Thread(BackgroundWorkerThread);
                // A manual-reset event stays signalled after Set, so the worker's WaitOne keeps
                // returning true and its loop ends.
                backgroundThreadExit = new ManualResetEvent(false);
            }

            // Tell all the current scenes to exit, from the top of the stack down.
            for (int i = sceneManager.Scenes.Count - 1; i >= 0; i--)
            {
                // Existing scenes are asked to exit from the top down. Loading starts only once
                // they have gone and this scene is alone in Scenes.
                sceneManager.Scenes[i].ExitScene();
            }
        }

        /// <summary>
        /// Copy the draw backbuffer to this screen so that a user can see the game.
        /// </summary>
        private void CopyBackbuffer()
        {
            // This runs from the constructor, before the current scenes are told to exit, so it
            // captures their last look.
            _RenderTarget = new RenderTarget2D(Manager.GraphicsDevice, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y, false, Manager.Format, DepthFormat.None);

            // Set the render target to draw to the new render target.
            Manager.GraphicsDevice.SetRenderTarget(_RenderTarget);
            Manager.GraphicsDevice.Clear(Color.Black);

            int exclusiveDraw = -1;

            for (int i = 0; i < Manager.Scenes.Count; i++)
            {
                // This uses the same exclusive-draw rule as SceneManager.Draw, but it ignores
                // Enabled and applies no scene effect.
                if (Manager.Scenes[i].ExclusiveDraw && Manager.Scenes[i].State != SceneState.Hidden) exclusiveDraw = i;
            }

            for (int i = 0; i < Manager.Scenes.Count; i++)
            {
                Scene currentScene = Manager.Scenes[i];

                // Other loading scenes are left out of the snapshot.
                if (currentScene is LoadingScene) continue;

                if (exclusiveDraw == i || exclusiveDraw == -1)
                {
                    // Drawn with a zero step so the snapshot does not advance animations.
                    currentScene.Draw(0);
                }
            }

            // Set the render target for the graphics device back to its original target.
            Manager.GraphicsDevice.SetRenderTarget(null);
        }

        #endregion

        public override void UnhookEvents()
        {
        }
        public override void UnloadContent()
        {
            base.UnloadContent();

            // Draw checks IsDisposed, so a disposed snapshot is not drawn.
            if (_RenderTarget != null) _RenderTarget.Dispose();
        }

        #region Public Methods

        /// <summary>
        /// Creates a loading scene
        /// </summary>
        /// <param name="sceneManager">Active scene manager</param>
        /// <param name="loadingIsSlow">Flags a non-instantly loaded scene</param>
        /// <param name="scenesToLoad">The Scene to be Loaded.</param>
        public static void Load(SceneManager sceneManager, bool loadingIsSlow,
                                    params Scene[] scenesToLoad)
        {
            // By default the current screen is captured to show behind the loading animation.
            Load(sceneManager, loadingIsSlow, true, scenesToLoad);
        }

        /// <summary>
        /// Creates a loading scene
        /// </summary>
        /// <param name="sceneManager">Active scene manager</param>
        /// <param name="loadingIsSlow">Flags a non-instantly loaded scene</param>
        /// <param name="copyBackBuffer">Copy the back buffer to a texture upon startup?</param>
        /// <param name="scenesToLoad">The Scene to be Loaded.</param>
        public static void Load(SceneManager sceneManager, bool loadingIsSlow, bool copyBackBuffer, params Scene[] scenesToLoad)
        {            
            // Constructing the scene already tells current scenes to exit. AddScene then
            // initialises and loads this one.
            LoadingScene loadingScene = new LoadingScene(sceneManager, loadingIsSlow, copyBackBuffer, scenesToLoad);            
            sceneManager.AddScene(loadingScene);
        }
        #endregion

        #region Scene

        /// <summary>
        /// Handles init
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();

            mBatch = new SpriteBatch(Manager.GraphicsDevice);
        }

        /// <summary>
        /// Updates the loading screen, instantly updating scenes when possible
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);

            // This flag is set in Draw once this scene is active and alone. Loading begins on the
            // Update after that.
            if (otherScreensAreGone)
            {
                if (_LoadingIsSlow)
                {
                    if (!_LoadHalt && !_ScenesLoaded)
                    {
                        // Start up a background thread to do the loading, 
                        // if one has not already been created.
                        if (backgroundThread != null && backgroundThread.ThreadState == System.Threading.ThreadState.Unstarted)
                        {
                            // The background GameTime is based on the main GameTime at the moment
                            // loading starts.
                            loadStartTime = Manager.GameTime;
                            backgroundThread.Start();
                        }

                        int indexScene = 0;
                        // Scenes are loaded here on the main thread, inside AddScene, while the
                        // worker animates. They are inserted at 0, 1, … so the loading scene stays
                        // on top.
                        foreach (Scene scene in scenesToLoad)
                        {
                            if (scene != null)
                            {
                                Manager.AddScene(scene, indexScene++);
                            }
                        }

                        _ScenesLoaded = true;

                        if (backgroundThread != null)
                        {
                            // Signal the background thread to exit, and then
                            // wait for it to comply.
                            backgroundThreadExit.Set();
                            // Blocks the main thread until the worker finishes its current frame
                            // and leaves its loop.
                            backgroundThread.Join();
                        }
                    }

                    // Subclasses can set _LoadHalt or _ClearHalt to keep the loading scene up
                    // after the scenes have loaded.
                    if (!_LoadHalt && !_ClearHalt && _ScenesLoaded)
                    {
                        Manager.RemoveScene(this);
                        // Resets the game clock so the long load is not reported as elapsed time
                        // on the next frame.
                        Manager.Game.ResetElapsedTime();
                        GC.Collect();
                    }
                }
                else
                {
                    // some scenes load so quickly that the loading screen flickers
                    // irritatingly. Moving straight to the next scene instead.
                    foreach (Scene scene in scenesToLoad)
                    {
                        // In the fast path no thread is used, and the scenes are appended in order
                        // in the same frame.
                        if (scene != null) Manager.AddScene(scene);
                    }

                    Manager.RemoveScene(this);
                    Manager.Game.ResetElapsedTime();
                    GC.Collect();

                }
            }
        }

        /// <summary>
        /// Draws the loading screen, and a loading animation if one
        /// has been loaded.
        /// </summary>
        public override void Draw(float dt)
        {
            // The snapshot is shown only while loading has not finished.
            if (_RenderTarget != null && !_ScenesLoaded && !_DisableRenderTarget && !_RenderTarget.IsDisposed)
            {
                mBatch.Begin();
                mBatch.Draw(_RenderTarget, Vector2.Zero, Color.White);
                mBatch.End();
            }
            base.Draw(dt);
                        
            if (State == SceneState.Active && Manager.Scenes.Count == 1) otherScreensAreGone = true;
        }

        /// <summary>
        /// This method provides a seperate thread for the loading screen animation
        /// when a slowly loading scene is contained in scenesToLoad
        /// </summary>
        void BackgroundWorkerThread()
        {
            // Starting from now means the first frame measures only the wait since the thread
            // began.
            long lastTime = Stopwatch.GetTimestamp();
            // WaitOne returns false on each 16 ms timeout and true once the exit event is set, so
            // one frame runs per timeout.
            while (!backgroundThreadExit.WaitOne(16)) // times out every 16ms
            {    
                GameTime pgt = GetGameTime(ref lastTime);
                double dt = pgt.ElapsedGameTime.TotalSeconds;

                // This calls base.Update, not this class's Update, so the worker never runs the
                // scene-loading logic.
                base.Update((float)dt);

                DrawLoadAnimation(pgt);
                       
            }
        }

        /// <summary>
        /// Returns a pseudo local GameTime object
        /// </summary>
        private GameTime GetGameTime(ref long lastTime)
        {
            long now = Stopwatch.GetTimestamp();
            long elapsedTicks = now - lastTime;
            lastTime = now;

            // TimeSpan.FromSeconds() resolution is only milliseconds so we take the long way round
            TimeSpan dt = TimeSpan.FromTicks((elapsedTicks * TimeSpan.TicksPerSecond) / Stopwatch.Frequency);
            // Raw Stopwatch ticks are converted to TimeSpan ticks. For example, 48,000 ticks at a
            // frequency of 3,000,000 give 160,000 TimeSpan ticks, or 16 ms. TotalGameTime is the
            // load start plus this frame's step only, not a running total.
            return new GameTime(loadStartTime.TotalGameTime + dt, dt);
        }

        /// <summary>
        /// Extra draw calls for the loading scene, used in the background thread.
        /// </summary>
        /// <param name="gameTime">Loading game time</param>
        void DrawLoadAnimation(GameTime gameTime)
        {
            // Once the device is gone or dropped by the catch below, drawing is skipped.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;
            
            try
            {
                if(Manager.Bloom != null) Manager.Bloom.BeginDraw();                
                
                int progress = 0;

                if (mProgressTotal > 0)
                {
                    for (int i = 0; i < scenesToLoad.Length; i++)
                    {
                        progress += scenesToLoad[i].ProgressValue;
                    }
                }

                // Clamps the step to 0.1 s, as SceneManager.Update does.
                float dt = Math.Min(0.1f, (float)gameTime.ElapsedGameTime.TotalSeconds);
                                            

                if(_RenderTarget != null && _ScenesLoaded)
                {
                    mBatch.Begin();
                    mBatch.Draw(_RenderTarget, Vector2.Zero, Color.White);
                    mBatch.End();
                }                

                Draw(dt);

                if (Manager.Bloom != null) Manager.Bloom.Draw();

                // The worker presents its own frames because the main thread is inside Update
                // loading scenes and does not draw.
                graphicsDevice.Present();
            }
            catch
            {
                // After any failure the device reference is dropped, and every later call returns
                // at the check above.
                graphicsDevice = null;
            }
        }
        #endregion
    }
}
