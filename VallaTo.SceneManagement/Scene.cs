using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using VallaTo.Common;
using VallaTo;
using VallaTo.Audio;
using VallaTo.ObjectModel;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// Group game objects into a level set, giving the game more control over loading/unloading, drawing
    /// and pausing aspects.
    /// </summary>
    public abstract class Scene
    {
        #region Private Members

        private SceneManager mManager;

        protected int _ProgressTotal;
        protected int _ProgressValue;

        protected Camera2D _Camera2D;
        protected Camera3D _Camera3D;

        private float mOnTime;
        private float mOffTime;
        private TransitionStyle mTransitionStyle;
        private bool mExclusiveDraw;
        private bool mExclusiveUpdate;
        private SceneState mState;
        private float mTransitionPosition;
        private float mTimeScaling = 1.0f;
        private Vector4 mComponentColor = Vector4.One;
        private Vector2 mTransitionScale = Vector2.One;
        private Vector2 mScale = Vector2.One;

        protected ContentManager _Content;

        protected List<SceneLayer> _SceneLayers;
        /// <summary>
        /// Objects kept here are not drawn directly; their layers are added to the layer list in
        /// AddSceneObject.
        /// </summary>
        private List<SceneObject> mSceneObjects;

        #endregion

        public Dictionary<int, SpriteFont> Fonts = new Dictionary<int, SpriteFont>();

        #region Public Members

        public Vector2 Position;

        #endregion

        #region Properties

        public SceneManager Manager 
        { 
            get { return mManager; }
        }

        /// <summary>
        /// The scene's own layer list.
        /// </summary>
        protected List<SceneLayer> SceneLayers
        {
            get { return _SceneLayers; }
        }

        public int ProgressTotal
        {
            get { return _ProgressTotal; }
        }

        public int ProgressValue
        {
            get { return _ProgressValue; }
        }

        public bool Enabled
        {
            get;
            set;
        }

        public Camera2D Camera2D
        {
            get { return _Camera2D; }
        }

        public Camera3D Camera3D
        {
            get { return _Camera3D; }
        }

        public float OffTime
        {
            get { return mOffTime; }
            set { mOffTime = value; }
        }

        public bool ExclusiveDraw
        {
            get { return mExclusiveDraw; }
            set { mExclusiveDraw = value; }
        }

        public bool ExclusiveUpdate
        {
            get { return mExclusiveUpdate; }
            set { mExclusiveUpdate = value; }
        }

        public bool AlwaysAllowInput
        {
            get;
            set;
        }

        public bool DarkenLowerScenes
        {
            get;
            set;
        }

        public float DarkenLowerScenesAmount
        {
            get;
            set;
        }

        public SceneState State
        {
            get { return mState; }
        }

        protected bool Paused
        {
            get;
            set;
        }

        public bool Removed
        {
            get;
            set;
        }

        public float TimeScaling
        {
            get { return mTimeScaling; }
            set { mTimeScaling = value; }
        }

        public Vector4 ComponentColor
        {
            get { return mComponentColor; }
            set { mComponentColor = value; }
        }

        public Vector2 TransitionScale
        {
            get { return mTransitionScale; }
            set { mTransitionScale = value; }
        }

        public Vector2 Scale
        {
            get { return mScale; }
        }

        public TransitionSlideDirection SlideDirection
        {
            get { return mSlideDirection; }
            set { mSlideDirection = value; }
        }
        private TransitionSlideDirection mSlideDirection;

        #endregion

        #region Constructor / Initialisation / Set-up

        /// <summary>
        /// Initialises a new instance of the Scene class, with no transition.
        /// </summary>
        /// <param name="manager">The current scene manager.</param>
        public Scene(SceneManager manager)
            : this(manager, 0, 0, TransitionStyle.None)
        {
        }

        /// <summary>
        /// Initialises a new instance of the Scene class.
        /// </summary>
        /// <param name="manager">The current scene manager.</param>
        /// <param name="onTime">The time it takes to transition on.</param>
        /// <param name="offTime">The time it takes to transition off.</param>
        /// <param name="transitionStyle">The style of the transition.</param>
        public Scene(SceneManager manager, float onTime, float offTime, TransitionStyle transitionStyle)
        {
            this.mManager = manager;

            this.mOnTime = onTime;
            this.mOffTime = offTime;

            this.mTransitionStyle = transitionStyle;

            // Every scene starts entering with transition position 0, so fade and scale begin from
            // nothing.
            this.mState = SceneState.Entering;

            this.Enabled = true;
        }

        /// <summary>
        /// Initialises the scene ready for use.
        /// </summary>
        public virtual void Initialise()
        {
            // Each scene owns its content manager so UnloadContent releases only this scene's
            // assets.
            _Content = new ContentManager(mManager.Game.Services);
            _Content.RootDirectory = "Content";

            Viewport viewport = new Viewport(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);

            this._Camera2D = new Camera2D(viewport, Vector2.Zero);

            this._SceneLayers = new List<SceneLayer>();
            this.mSceneObjects = new List<SceneObject>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false on the call after the position reaches 0 or 1, clamping it, so the step
        /// that reaches the end is still applied; a zero time jumps straight to the end in one call.
        /// </summary>
        private bool UpdateTransition(float dt, float transitionTime, int direction)
        {
            float transitionDelta;

            // A zero transition time is treated as an instant jump instead of dividing by zero.
            if (transitionTime == 0)
                transitionDelta = 1;
            else
                transitionDelta = (float)(dt / transitionTime);

            bool ended = transitionTime == 0 || mTransitionPosition == (direction > 0 ? 1 : 0);

            mTransitionPosition += transitionDelta * direction;

            if (mTransitionPosition <= 0 || mTransitionPosition >= 1)
            {
                mTransitionPosition = MathHelper.Clamp(mTransitionPosition, 0, 1);
                return !ended;
            }

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a font to the scene fonts.
        /// </summary>
        /// <param name="id">
        /// A unique ID for the font; this ID will be used to determine the
        /// font in a SpriteText object.
        /// </param>
        /// <param name="fontName">The name of the font asset.</param>
        /// <param name="spacing">The spacing between characters.</param>
        /// <param name="lineSpacingScale">The scale applied to the font's line spacing.</param>
        public void AddFont(int id, string fontName, int spacing, float lineSpacingScale)
        {
            // Duplicate ids are ignored, keeping the font first loaded for that id.
            if (!this.Fonts.ContainsKey(id))
            {
                SpriteFont font = this._Content.Load<SpriteFont>(@"Fonts\" + fontName);
                
                // Int32.MaxValue means keep the font's own spacing.
                if (spacing != Int32.MaxValue)
                {
                    font.Spacing = spacing;
                }

                // The scaled line spacing is truncated; 0.5 on a spacing of 25 gives 12.
                font.LineSpacing = (int)(font.LineSpacing * lineSpacingScale);

                this.Fonts.Add(id, font);
            }
        }
        #region ExitScene
        /// <summary>
        /// Exits the scene back to the previous scene.
        /// </summary>
        public virtual void ExitScene()
        {
            // With no off time the scene is removed at once instead of waiting for an exit
            // transition.
            if (this.mOffTime == 0)
                this.mManager.RemoveScene(this);
            else
                this.mState = SceneState.Exiting;
        }
        #endregion
        /// <summary>
        /// Adds a scene layer to the current level of scenes.
        /// </summary>
        /// <param name="layer">SceneLayer to add.</param>
        protected void AddSceneLayer(SceneLayer layer)
        {
            this._SceneLayers.Add(layer);
        }

        protected void AddSceneObject(SceneObject sceneObject)
        {
            // The contains check stops an object from being assembled twice or having its layers
            // added again.
            if (!this.mSceneObjects.Contains(sceneObject))
            {
                sceneObject.Assemble();

                // Object layers are appended after any layers added so far, so they draw on top of
                // them.
                this._SceneLayers.AddRange(sceneObject.Layers);
                this.mSceneObjects.Add(sceneObject);
            }
        }

        #region Dispose Methods

        /// <summary>
        /// Clears all resources from the scene that might be still rendering to the screen.
        /// </summary>
        public abstract void UnhookEvents();

        /// <summary>
        /// Called after the Scene's assets are loaded.
        /// </summary>
        public virtual void PostLoad() 
        {
        }

        /// <summary>
        /// Called after the scene's assets are unloaded.
        /// </summary>
        public virtual void PostUnload()
        {
        }

        /// <summary>
        /// Unloads Scene resources.
        /// </summary>
        public virtual void UnloadContent()
        {
            // Audio is released before layers and content so no sound still references unloaded
            // assets.
            AudioManager.Instance.DisposeAudio(this);

            foreach (SceneLayer layer in this._SceneLayers)
            {
                layer.DisposeContent();
            }

            this._Content.Unload();
        }

        #endregion

        #region Core Methods

        /// <summary>
        /// Loads and initializes the scene's assets.
        /// Should only be called by the SceneManager class.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Handles input.
        /// </summary>
        /// <param name="input">InputState object retrieved from the SceneManager.</param>
        public virtual void HandleInput(InputState input)
        {
            for (int i = 0; i < mSceneObjects.Count; i++)
            {
                this.mSceneObjects[i].HandleInput(input);
            }
        }

        /// <summary>
        /// Updates the scene and all of its scene objects.
        /// </summary>
        /// <param name="dt">The amount of time passed since the last update call.</param>
        public virtual void Update(float dt)
        {
            // Time scaling applies to both the transition and all updates, so a scale of 0 freezes
            // the transition too.
            float scaledTime = dt * mTimeScaling;

            //Update the transition
            if (mState != SceneState.Normal)
            {
                // Entering moves the position toward 1 and exiting toward 0, so one value drives
                // both directions.
                if (UpdateTransition(scaledTime, 
                                    (mState == SceneState.Entering ? mOnTime : mOffTime),  
                                     mState == SceneState.Entering ? 1 : -1))
                {
                    // Squaring eases the effect; at position 0.5 the alpha is 0.25.
                    float alpha = (float)Math.Pow(mTransitionPosition, 2);

                    //Update SpriteBatch colour alpha
                    if ((this.mTransitionStyle & TransitionStyle.FadeScreen) == TransitionStyle.FadeScreen)
                    {
                        // All four channels are set, giving a premultiplied fade to black and
                        // transparent.
                        this.mComponentColor.X = alpha;
                        this.mComponentColor.Y = alpha;
                        this.mComponentColor.Z = alpha;
                        this.mComponentColor.W = alpha;
                    }

                    //Update scaling
                    if ((this.mTransitionStyle & TransitionStyle.ScaleScreen) == TransitionStyle.ScaleScreen)
                    {
                        this.mScale = alpha * this.mTransitionScale;
                    }

                    //Update position
                    if ((this.mTransitionStyle & TransitionStyle.SlideScreen) == TransitionStyle.SlideScreen)
                    {
                        switch (this.mSlideDirection)
                        {
                            case TransitionSlideDirection.Left:

                                if (mState == SceneState.Entering)
                                {
                                    this.Position.X = MathHelper.SmoothStep(PELRIVIKGlobal.Resolution.X, 0, mTransitionPosition);
                                }
                                else
                                {
                                    this.Position.X = MathHelper.SmoothStep(PELRIVIKGlobal.Resolution.X, 0, mTransitionPosition);
                                }
                                break;
                            case TransitionSlideDirection.Right:

                                if (mState == SceneState.Entering)
                                {
                                    this.Position.X = MathHelper.SmoothStep(-PELRIVIKGlobal.Resolution.X, 0, mTransitionPosition);
                                }
                                else
                                {
                                    this.Position.X = MathHelper.SmoothStep(-PELRIVIKGlobal.Resolution.X, 0, mTransitionPosition);
                                }
                                break;
                        }
                    }
                }
                else if (mState == SceneState.Entering)
                {
                    this.mState = SceneState.Normal;
                }
                else
                {
                    // Reaching the end while exiting removes the scene; returning stops updates on
                    // a removed scene.
                    this.mManager.RemoveScene(this);
                    return;
                }

                if (mState == SceneState.Exiting || mState == SceneState.Entering)
                {
                    // Effects volume follows the transition position, fading sound in or out with
                    // the scene.
                    AudioManager.Instance.SetEffectsVolume(this, mTransitionPosition);
                }
            }

            // Pausing stops cameras, layers and objects but not the transition above.
            if (!Paused)
            {
                if (this._Camera2D != null)
                    this._Camera2D.Update(scaledTime);

                if (this._Camera3D != null)
                    this._Camera3D.Update(scaledTime);

                for (int i = 0; i < _SceneLayers.Count; i++)
                {
                    this._SceneLayers[i].Update(scaledTime);
                }

                for (int i = 0; i < this.mSceneObjects.Count; i++)
                {
                    this.mSceneObjects[i].Update(scaledTime);
                }
            }
        }

        /// <summary>
        /// Draws the scene to the screen.
        /// </summary>
        /// <param name="dt">The amount of time passed since the last draw call.</param>
        public virtual void Draw(float dt)
        {
            for (int i = 0; i < _SceneLayers.Count; i++)
            {
                this._SceneLayers[i].Draw(dt);
            }
        }

        #endregion

        #endregion
    }
}
