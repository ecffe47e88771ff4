using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.Audio;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// Manages any number of Scene objects and routes update and draw calls to them.
    /// Should really only be used by the main Game class as communication with this class
    /// is limited by design.
    /// </summary>
    public class SceneManager
    {
        //the parent game
        Game mGame = null;
        GraphicsDevice mGraphicsDevice = null;
        GraphicsDeviceManager mGraphicsManager = null;

        //the format of the RenderTarget2D ...
        SurfaceFormat _Format;

        /// <summary>
        /// List collection containing reference to all Scenes
        /// currently active in this SceneManager.
        /// </summary>
        List<Scene> mScenes = null;
        /// <summary>
        /// List only used during the update loop. Allows all
        /// active Scene objects to be updated except for the
        /// current parent Scene.
        /// </summary>
        List<Scene> mUpdateScenes = null;
        InputState mInput;        

        GameTime mGameTime;
        SceneEventArgs mSceneEventArgs = null;
        /// <summary>
        /// The current GameTime object. This is set by the
        /// parent Game object before updates are made.
        /// </summary>
        public GameTime GameTime
        {
            get { return mGameTime; }
            set { mGameTime = value; }
        }

        #region Rendering 

        private RenderTarget2D _EffectRenderTarget;
        /// <summary>
        /// A ref of the current effect render target.
        /// </summary>
        public RenderTarget2D EffectRenderTarget 
        {
            get { return _EffectRenderTarget; }
            set { _EffectRenderTarget = value; }
        }

        BloomComponent _Bloom;
        /// <summary>
        /// A link to the bloom effect if it is enabled
        /// </summary>
        public BloomComponent Bloom { get { return _Bloom; } }

        /// <summary>
        /// Link to the RenderTarget2D of the BloomComponent.
        /// </summary>
        public RenderTarget2D BloomRenderTarget
        {
            get
            {
                if (_Bloom != null) return _Bloom.RenderTarget;
                return null;
            }
        }

        SceneEffect _SceneEffect;
        /// <summary>
        /// The current scene effect being applied, null if none..
        /// </summary>
        public SceneEffect SceneEffect { get { return _SceneEffect; } }
        int _EffectStartIndex;
        int _EffectEndIndex;

        SpriteBatch _Batch;
        #endregion

        /// <summary>
        /// Constructor. Takes a Game object as the parent and
        /// the GraphicsDeviceManager object also passed down
        /// from the parent Game.
        /// </summary>
        public SceneManager(Game game, GraphicsDeviceManager graphics, SurfaceFormat format)
        {
            mGame = game;
            mGraphicsDevice = game.GraphicsDevice;
            mGraphicsManager = graphics;
            _Format = format;

            // Scene effects render into this target when bloom is off. It is sized to
            // PELRIVIKGlobal.Resolution, not to the back buffer.
            _EffectRenderTarget = new RenderTarget2D(mGraphicsDevice, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y, false, _Format, DepthFormat.None);
            _Batch = new SpriteBatch(mGraphicsDevice);
            
            mScenes = new List<Scene>(8);
            mUpdateScenes = new List<Scene>(8);
            
            mInput = new InputState();
            mSceneEventArgs = new SceneEventArgs();
            
            AudioManager.Instance.Initialise(game.Services);
            AudioManager.Instance.SetMasterEffectsVolume(1);
            AudioManager.Instance.SetMasterMusicVolume(1);
        }

        #region Properties
        
        /// <summary>
        /// Property link to the main GraphicsDevice.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return mGraphicsDevice; }
        }

        /// <summary>
        /// Link to the GraphicsDeviceManager from the parent Game object
        /// </summary>
        public GraphicsDeviceManager GraphicsManager
        {
            get { return mGraphicsManager; }
        }

        /// <summary>
        /// Property getter to the parent Game object.
        /// </summary>
        public Game Game
        {
            get { return mGame; }
        }

        /// <summary>
        /// Property getter for the list of Scene objects
        /// maintained by this SceneManager.
        /// </summary>
        public List<Scene> Scenes
        {
            get { return mScenes; }
        }

        /// <summary>
        /// The current surface format
        /// </summary>
        public SurfaceFormat Format
        {
            get { return _Format; }
        }

        #endregion

        /// <summary>
        /// Helper method that automatically configures and applies the bloom effect to the scene
        /// </summary>
        /// <param name="settingsIndex">Index of the bloom preset</param>
        public void SetBloom(int settingsIndex)
        {            
            // Each call builds a fresh BloomComponent and replaces the previous one, releasing its
            // content. settingsIndex must be a valid index into BloomSettings.PresetSettings.
            if (_Bloom != null) _Bloom.UnloadContent();
            _Bloom = new BloomComponent(mGame, mGraphicsDevice);
            _Bloom.Settings = BloomSettings.PresetSettings[settingsIndex];
            _Bloom.Visible = true;
            _Bloom.LoadContent();
        }

        /// <summary>
        /// Applies a scene effect and and optional start and end RenderT2D index (used for layered
        /// scene effects)
        /// </summary>
        /// <param name="effect">Scene effect to apply</param>
        /// <param name="startIndex">Scene RenderT2D start index</param>
        /// <param name="endIndex">Scene RenderT2D end index</param>
        public void SetSceneEffect(SceneEffect effect, int startIndex, int endIndex)
        {
            // Both indices are inclusive positions in Scenes. Scenes inside the range are drawn
            // into the effect target, and scenes outside it are drawn on top after the effect is
            // composited.
            _SceneEffect = effect;
            _EffectStartIndex = startIndex;
            _EffectEndIndex = endIndex;
        }

        /// <summary>
        /// Convience method -- exit the game.    
        /// </summary>
        public void ExitGame()
        {
            // Audio is disposed before Exit so nothing is played while the game shuts down.
            AudioManager.Instance.Dispose();
            Game.Exit();
        }

        /// <summary>
        /// Add a Scene to the current list of scenes managed by this
        /// SceneManager.
        /// </summary>
        /// <param name="scene">The Scene to add.</param>
        public void AddScene(Scene scene)
        {
            // -1 means append to the top of the stack.
            AddScene(scene, -1);
        }

        /// <summary>
        /// Add a Scene to the current list of scenes managed by this
        /// SceneManager.
        /// </summary>
        /// <param name="scene">The Scene to add.</param>
        /// <param name="insertIndex">The index to place this scene</param>
        public void AddScene(Scene scene, int insertIndex)
        {
            // Darken down any other scenes when a new one gets added on in the style of the Pause Screen
            if (scene.DarkenLowerScenes)
            {
                // Only scenes already in the list are tinted, because the new scene is added after
                // this loop. For example, an amount of 0.5 gives each lower scene (0.5, 0.5, 0.5,
                // 1).
                for (int i = 0; i < mScenes.Count; i++)
                {
                    float componentColor = scene.DarkenLowerScenesAmount;
                    mScenes[i].ComponentColor = new Vector4(componentColor, componentColor, componentColor, 1);
                }
            }

            // Any negative index appends. An index greater than Count makes List.Insert throw.
            if (insertIndex > -1) mScenes.Insert(insertIndex, scene);
            else mScenes.Add(scene);

            // Removed is cleared first so a scene that was removed earlier and is added again
            // reads as live. The scene is already in Scenes when Initialise, LoadContent and
            // PostLoad run.
            scene.Removed = false;
            scene.Initialise();
            scene.LoadContent();
            scene.PostLoad();
            
            // One shared args object is reused for every scene event, so a handler that keeps it
            // will see it overwritten by the next add or remove.
            mSceneEventArgs.SceneType = scene.GetType();
            mSceneEventArgs.SceneEventType = SceneEventType.SceneAdded;
            
            EventManager.Instance.OnSceneEvent(mSceneEventArgs);
        }

        /// <summary>
        /// Remove a Scene from the current list of scenes managed
        /// by this SceneManager.
        /// </summary>
        /// <param name="scene">Scene to remove; if this scene is not
        /// in the list it will be ignored.</param>
        public void RemoveScene(Scene scene)
        {
            // The scene unloads and the removal event fires while the scene is still in Scenes. It
            // leaves the lists only afterwards.
            scene.UnhookEvents();
            scene.UnloadContent();
            scene.PostUnload();
            
            mSceneEventArgs.SceneType = scene.GetType();
            mSceneEventArgs.SceneEventType = SceneEventType.SceneRemoved;
                        
            EventManager.Instance.OnSceneEvent(mSceneEventArgs);

            mScenes.Remove(scene);
            // Also dropping it from the update snapshot means a scene removed during Update is not
            // popped and updated later in the same frame.
            mUpdateScenes.Remove(scene);

            // Remove the Pause Screen darken tint to any other scenes when it 
            // is removed (as long as there are any other scenes up)
            if (scene.DarkenLowerScenes)
            {
                for (int i = 0; i < mScenes.Count; i++)
                {
                    // Every remaining scene returns to full colour, whichever scene applied the
                    // tint.
                    mScenes[i].ComponentColor = Vector4.One;
                }
            }

            // Update reads this flag right after HandleInput. That is how a scene that removes
            // itself stops the scene below from taking input in the same frame.
            scene.Removed = true;
            scene = null;


        }

        /// <summary>
        /// Update this SceneManager, which will in turn update any
        /// active Scene objects.
        /// </summary>
        /// <param name="dt">Time in seconds since the last update was
        /// received.</param>
        public void Update(float dt)
        {
            // Clamps the step to 0.1 s, so a 0.5 s stall advances scenes and audio by only 0.1 s.
            dt = Math.Min(0.1f, dt);
            mInput.Update(dt);

            // Make a copy of the master scene list, to avoid confusion if
            // the process of updating one scene adds or removes others.
            mUpdateScenes.Clear();

            // The snapshot is taken once per frame. Scenes added during this loop are first
            // updated next frame.
            for (int i = 0; i < mScenes.Count; i++ )
            {
                mUpdateScenes.Add(mScenes[i]);
            }

            // Once a scene with ExclusiveUpdate has been processed, every scene below it skips
            // Update for the frame. Such scenes can still get input through AlwaysAllowInput.
            bool otherScreenHasFocus = false;
            bool backRemoved = false;

            // Loop as long as there are scenes waiting to be updated.
            while (mUpdateScenes.Count > 0)
            {
                // Pop the topmost scene off the waiting list.
                Scene currentScene = mUpdateScenes[mUpdateScenes.Count - 1];
                mUpdateScenes.RemoveAt(mUpdateScenes.Count - 1);

                // Update the scene.
                if (!otherScreenHasFocus)
                {
                    currentScene.Update(dt);
                }

                // The count test matches only the first scene popped, which is the top one. If
                // that scene removes itself, mScenes shrinks by one and the test would match the
                // next scene down; backRemoved blocks that case.
                if (((mUpdateScenes.Count == mScenes.Count - 1) && currentScene.State == SceneState.Active && !backRemoved) ||
                    currentScene.AlwaysAllowInput)
                {
                    currentScene.HandleInput(mInput);
                    // State is cleared after each handler so a tap or back press is consumed once,
                    // even when lower scenes set AlwaysAllowInput.
                    mInput.ClearState();
                    if (currentScene.Removed) backRemoved = true;
                }

                // The flag is set after this scene's own update, so it affects only the scenes
                // beneath it.
                if (currentScene.ExclusiveUpdate)
                {
                    otherScreenHasFocus = true;
                }
            }

            AudioManager.Instance.Update(dt);
        }

        /// <summary>
        /// Draw any active Scene objects currently contained
        /// within this SceneManager.
        /// </summary>
        public void Draw(float dt)
        {
            // The highest non-hidden ExclusiveDraw scene wins and is the only one drawn. -1 means
            // every scene is drawn.
            int exclusiveDraw = -1;

            for(int i = 0; i < mScenes.Count; i++)
            {
                if(mScenes[i].ExclusiveDraw && mScenes[i].State != SceneState.Hidden) exclusiveDraw = i;
            }

            // Bloom begins its frame before any scene is drawn.
            if (_Bloom != null) _Bloom.BeginDraw();

            // While an effect is running, scenes draw into the bloom target if bloom is on,
            // otherwise into the effect target.
            if(_SceneEffect != null && !_SceneEffect.IsCompleted)
            {
                RenderTarget2D target = (BloomRenderTarget != null) ? BloomRenderTarget : _EffectRenderTarget;
                mGraphicsDevice.SetRenderTarget(target);
            }

            for (int i = 0; i < mScenes.Count; i++ )
            {
                Scene currentScene = mScenes[i];

                if (exclusiveDraw == i || exclusiveDraw == -1)
                {
                    // With an effect set, this pass draws only the scenes inside the effect range.
                    // With no effect, every enabled scene is drawn here.
                    if (_SceneEffect == null || (i >= _EffectStartIndex && i <= _EffectEndIndex))
                    {
                        if (currentScene.Enabled) currentScene.Draw(dt);
                    }                    
                }
            }

            if(_SceneEffect != null)
            {
                // Switches back to the bloom target, or to the back buffer (null) when bloom is
                // off, before compositing the effect texture.
                mGraphicsDevice.SetRenderTarget((BloomRenderTarget != null) ? BloomRenderTarget : null);

                _SceneEffect.SetTargetData();
                _SceneEffect.Update(dt);
                _Batch.Begin();
                _Batch.Draw(_SceneEffect.TextureBuffer, Vector2.Zero, Color.White);
                _Batch.End();
                
                // The effect is cleared only after this frame's composite, so a completed effect
                // is drawn one final time.
                if(_SceneEffect.IsCompleted) _SceneEffect = null;

                // Scenes outside the last effect range are drawn over the composited effect. This
                // uses the stored indices even after _SceneEffect was cleared above.
                for (int i = 0; i < mScenes.Count; i++)
                {
                    Scene currentScene = mScenes[i];
                    
                    if (exclusiveDraw == i || exclusiveDraw == -1)
                    {
                        if (i < _EffectStartIndex || i > _EffectEndIndex)
                        {
                            if (currentScene.Enabled) currentScene.Draw(dt);
                        }
                    }
                }
            }
            
            // Perform the blitz effects and draw the final image to the back buffer
            if (_Bloom != null) _Bloom.Draw();
        }        
    }
}
