namespace JalvoTra.Core {
    using VallaTo.Audio;
    using VallaTo.Common;
    using VallaTo.ObjectModel;
    using VallaTo.ResourceComponent;
    using VallaTo.SceneManagement;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Loading screen that slides a plate of spinning fish in from the left (or the right), holds
    /// loading until it arrives, runs a wave transition, then slides the plate out the other side
    /// before clearing.
    /// </summary>
    public class MFLoadingScene:LoadingScene {
        private string _LoadingText;
        private string _LoadingAudio;
        private PELRIVIKObject _FishPlate;
        private bool _EffectStarted;
        private bool _MovingOut;
        private bool _UseFish;
        private bool _FishRightToLeft;
        private float _TimeMultiplier = 1.0f;
        private int _FrameCounter;

        protected MFLoadingScene(SceneManager manager, bool loadingIsSlow,
            string loadingText, string loadingAudio, params Scene[] scenesToLoad)
            : base(manager, loadingIsSlow, true, scenesToLoad) {
            // Empty text still shows the fish with "Loading..." but at a tenth of the time, e.g.
            // the 2 second slide-in takes 0.2 seconds.
            ExclusiveUpdate = true;
            // if there's no loading text we want to at least display the fish but for a much shorter period
            _LoadingText = loadingText;
            if (string.IsNullOrEmpty(_LoadingText)) {
                _LoadingText = "Loading...";
                _TimeMultiplier = 0.1f;
            }
            if (_LoadingIsSlow) {
                // A slow load starts halted so the plate can slide in first, and clearing stays
                // halted until the plate has slid out.
                _LoadHalt = true;
                _ClearHalt = true;
            }
            // Text is never empty at this point, so this is always true.
            _UseFish = !(string.IsNullOrEmpty(_LoadingText));
            _LoadingAudio = loadingAudio;
        }

        protected MFLoadingScene(SceneManager manager, bool loadingIsSlow,
            string loadingText, string loadingAudio, bool fishRightToLeft,
            float timeMultiplier, params Scene[] scenesToLoad)
            : this(manager, loadingIsSlow, loadingText, loadingAudio, scenesToLoad) {
            _FishRightToLeft = fishRightToLeft;
            // This overrides the 0.1 multiplier set for empty text, so the caller's value always
            // wins.
            _TimeMultiplier = timeMultiplier;
        }

        public static void Load(SceneManager sceneManager, bool loadingIsSlow,
            string loadingText, string loadingAudio, params Scene[] scenesToLoad) {
            MFLoadingScene loadingScene = new MFLoadingScene(sceneManager, loadingIsSlow,
                loadingText, loadingAudio, scenesToLoad);
            sceneManager.AddScene(loadingScene);
        }

        public static void Load(SceneManager sceneManager, bool loadingIsSlow,
            string loadingText, string loadingAudio, bool fishRightToLeft, 
            float timeMultiplier, params Scene[] scenesToLoad) {
            MFLoadingScene loadingScene = new MFLoadingScene(sceneManager, loadingIsSlow,
                loadingText, loadingAudio, fishRightToLeft, timeMultiplier, scenesToLoad);
            sceneManager.AddScene(loadingScene);

        }

        public override void Initialise() {
            base.Initialise();

            if (_LoadingIsSlow) {

                // add the default loading font anyway
                SceneHelper.AddFont(this, FontIDS.LoadingFont, -9);

                ResourceManager res = _Content.Load<ResourceManager>("Res_Loading");
                TextureResource loadingTexture = res.GetTextureResource("LoadingFish");
                // The sound plays only when audio is named and the player allowed game music and
                // has not muted it.
                if (!string.IsNullOrEmpty(_LoadingAudio) && !PELRIVIKGlobal.NoMusicAllowed && !SaveData.Instance.MuteMusic) {
                    AudioManager.Instance.AddSound(this, res.AudioResources[_LoadingAudio]);
                    AudioManager.Instance.PlaySound(this, _LoadingAudio); 
                }

                if (_UseFish) {
                    _FishPlate = PELRIVIKObjectFactory.CreateContainerObject("LoadingFishContainer",
                        Vector2.Zero, new Vector2(0.5f, 0.5f), new Vector2(1.0f, 1.0f));

                    // add the plate
                    PELRIVIKObject fishPlate = PELRIVIKObjectFactory.Create2DLinkedSprite(_FishPlate, "FishPlate",
                        loadingTexture, "Plate", Vector2.Zero, 
                        0.0f, Vector2.One, Vector4.One);
                    // The plate and fish extend the container's boundary so the auto-sized
                    // container covers them.
                    fishPlate.ExtendsBoundary = true;

                    // add the fish
                    PELRIVIKObject fish = PELRIVIKObjectFactory.Create2DAnimatedSprite("LoadingFish",
                        loadingTexture, "Fish", Vector2.Zero, 0.0f, Vector2.One);
                    fish.ExtendsBoundary = true;
                    PELRIVIKObjectHelper.SetObjectRelativeOffset(fish, loadingTexture, "Fish");

                    fishPlate.AddLinkedObject(fish);

                    // fade the spin fish to 65% opacity
                    float alpha = 0.65f;
                    PELRIVIKObject fishSpin = PELRIVIKObjectFactory.Create2DLinkedSprite(fishPlate, "LoadingSpinFish",
                        loadingTexture, "SpinFish", Vector2.Zero, 0.0f, Vector2.One, 
                        new Vector4(alpha, alpha, alpha, alpha));
                    TransformController2D tc2d = new TransformController2D(fishSpin);
                    // Each spin fish turns a full 360 degrees per second and wraps so the spin
                    // never stops.
                    tc2d.SetRotationTransform(0.0f, 360.0f, 1.0f, WrapBehaviour.Wrap);
                    // add a second spin fish
                    PELRIVIKObject fishSpin2 = PELRIVIKObjectFactory.Create2DLinkedSprite(fishPlate, "LoadingSpinFish2",
                        loadingTexture, "SpinFish2", Vector2.Zero, 0.0f, Vector2.One,
                        new Vector4(alpha, alpha, alpha, alpha));
                    tc2d = new TransformController2D(fishSpin2);
                    tc2d.SetRotationTransform(0.0f, 360.0f, 1.0f, WrapBehaviour.Wrap);

                    // add the text
                    Vector2 textOffset = new Vector2(PELRIVIKObjectHelper.GetCustomAttribute(
                        loadingTexture, "Plate", "TextOffsetX"),
                        PELRIVIKObjectHelper.GetCustomAttribute(loadingTexture, 
                        "Plate", "TextOffsetY"));
                    // The caption uses the loading font with a slightly taller vertical scale.
                    PELRIVIKObject loadingText = PELRIVIKObjectFactory.CreateLinkedTextSprite("LoadingText",
                        Fonts[(int)FontIDS.LoadingFont], textOffset, 0.0f, new Vector2(0.5f, 0.5f),
                        new Vector2(1.0f, 1.4f), Vector4.One, _LoadingText);
                    fishPlate.AddLinkedObject(loadingText);

                    _FishPlate.AddLinkedObject(fishPlate);

                    // the fish plate is simply a container and is sized automatically
                    Vector2 plateSize = Vector2.Zero;
                    // recalculate the boundingbox so the right size is picked up
                    _FishPlate.RecalculateBoundingShape();
                    // The origin is set to the centre of the measured bounds so the position below
                    // refers to the plate's centre.
                    plateSize = new Vector2(_FishPlate.FullBounds.Width, _FishPlate.FullBounds.Height);
                    _FishPlate.Transform2D.Origin = new Vector2(plateSize.X * 0.5f, plateSize.Y * 0.5f);
                    _FishPlate.BoundingShape.Recalculate(plateSize, new Vector2(0.5f, 0.5f));

                    // set the plate offscreen to start off with
                    tc2d = new TransformController2D(_FishPlate);
                    // start off the left side, or the right when the fish go right to left
                    Vector2 initialPosition = new Vector2(_FishRightToLeft ? PELRIVIKGlobal.Resolution.X + (_FishPlate.BoundingShape.Bounds.Width / 2) : -(_FishPlate.BoundingShape.Bounds.Width / 2),
                        PELRIVIKGlobal.Resolution.Y / 2);
                    _FishPlate.Transform2D.Position = initialPosition;

                    // bring the plate in
                    _FishPlate.TransformController2D.SetPositionTransform(initialPosition, new Vector2(PELRIVIKGlobal.Resolution.X / 2,
                        initialPosition.Y), 2.0f * _TimeMultiplier, false);

                    // create a layer to host the fish plate which is above the render target when it gets enabled
                    SceneLayer loadingPlate = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0,
                        PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y),
                        _FishPlate);
                    // Only a slow load builds this layer; a fast load shows no plate.
                    _SceneLayers.Add(loadingPlate);
                }
            }
        }

        public override void Update(float dt) {
            base.Update(dt);
            if (_LoadingIsSlow) {
                // Runs once, on the first frame after the halt is lifted; the effect spans scene
                // index 0 up to the one below this scene.
                if (!_LoadHalt && !_EffectStarted) {
                    // set the transition effect now if not already present, because loading has finished
                    Manager.SetSceneEffect(new WaveTransitionEffect(Manager, Manager.EffectRenderTarget, _RenderTarget,
                        2, 40.0f, 2.5f), 0, Manager.Scenes.Count - 2);
                    _EffectStarted = true;
                    // disable the render target so that it can be used by the effect
                    _DisableRenderTarget = true;
                }
                if (_UseFish) {
                    // Loading resumes only when the plate reaches the screen centre.
                    if (_LoadHalt && _FishPlate.TransformController2D.PositionReached) {
                        _LoadHalt = false;
                    }
                }
                else {
                    // Without fish the halt is lifted after two updates, giving the scene a couple
                    // of frames before loading starts.
                    if (_FrameCounter < 2) {
                        _FrameCounter++;
                        if (_FrameCounter == 2) {
                            _LoadHalt = false;
                        }
                    }
                }
                // Moving out waits until the scenes are loaded and the wave effect has started and
                // then finished, shown by the manager's effect becoming null.
                if (_ScenesLoaded && !_MovingOut && _EffectStarted &&
                    Manager.SceneEffect == null) {
                    // re-enable the render target as it's no longer needed
                    _DisableRenderTarget = false;
                    // move out
                    if (_UseFish) {
                        _FishPlate.TransformController2D.SetPositionTransform(_FishPlate.Transform2D.Position,
                            new Vector2(_FishRightToLeft ? -(_FishPlate.BoundingShape.Bounds.Width / 2) : PELRIVIKGlobal.Resolution.X + (_FishPlate.BoundingShape.Bounds.Width / 2),
                            _FishPlate.Transform2D.Position.Y), 1.5f * _TimeMultiplier, false);
                    }
                    _MovingOut = true;
                }
                if (_MovingOut) {
                    if (_UseFish) {
                        // Clearing is held until the plate is offscreen so it is not removed
                        // mid-slide.
                        if (_FishPlate.TransformController2D.PositionReached) {
                            _ClearHalt = false;
                        }
                    }
                    else {
                        _ClearHalt = false;
                    }
                }

            }
        }
    }
}
