/*
 * Runs the fish hook mode as a scene. Initialise saves the continue state, sets up the camera and
 * a collision matrix, and subscribes to three EventManager events; LoadContent then builds the
 * scenery, the fish controller on its own layer, the HUD with the rope, hook bubbles and pollution
 * meter, and a UI layer with the score and hook displays. Update moves the fish, then runs
 * physics, then the score display. Collisions between hook bubbles and fish or cans reach the rope
 * through the collision handler. Draw watches LoadNextLevel: it pays the perfect-round bonus once,
 * waits for the score display to finish counting, and then loads a fresh scene for the next level.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Physics;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    /// <summary>
    /// Game scene for the fish hook mode: the hook is steered through lanes of fish to bring the
    /// level's bubbles up to the boat before the collection timer fills the pollution meter.
    /// </summary>
    public class FishHookGameScene : Scene, IGameScene
    {
        #region Constants

        /// <summary>
        /// The bonus that Strings.Misc_PerfectRoundBonus announces.
        /// </summary>
        private const int PerfectRoundBonus = 10000;

        #endregion

        #region Variables

        private PhysicsManager2D _Physics;
        private GameScenery _Scenery;
        private HUDInterface _HUD;
        private PollutionMeter _Meter;
        private FishHookRopeAndBubbles _RopeAndBubbles;
        private FishHookFishController _FishControl;
        private FishHookDisplay _Display;
        private ScoreDisplay _ScoreDisplay;

        /// <summary>
        /// _LevelLoaded stops Draw from starting a second next-level load on later frames, and
        /// _PerfectRoundChecked stops the bonus from being paid more than once while the score
        /// counts up.
        /// </summary>
        private bool _LevelLoaded;
        private bool _PerfectRoundChecked;

        public PhysicsManager2D Physics
        {
            get { return _Physics; }
        }

        public Camera2D Camera
        {
            get { return _Camera2D; }
        }

        SceneManager IGameScene.Manager
        {
            get { return Manager; }
        }

        /// <summary>
        /// This mode has no interactive bubbles.
        /// </summary>
        public InteractiveBubbles BubbleControl
        {
            // Bubbles returns null as well, because this scene keeps no pool of interactive
            // bubbles.
            get { return null; }
        }

        public Bubble[] Bubbles
        {
            get { return null; }
        }

        /// <summary>
        /// The explicit interface member passes reads and writes straight through to the Scene's
        /// own TimeScaling.
        /// </summary>
        float IGameScene.TimeScaling
        {
            get { return TimeScaling; }
            set { TimeScaling = value; }
        }

        /// <summary>
        /// Draw reads this on every frame. The constructor sets it to false, and Draw clears it
        /// again once the next level starts loading.
        /// </summary>
        public bool LoadNextLevel { get; set; }

        public FishHookDisplay Display
        {
            get { return _Display; }
        }

        public ScoreDisplay ScoreDisplay
        {
            get { return _ScoreDisplay; }
        }

        public PollutionMeter Meter
        {
            get { return _Meter; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Game manager for scene</param>
        public FishHookGameScene(SceneManager manager)
            : base(manager, 0f, 0f, TransitionStyle.None)
        {
            LoadNextLevel = false;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The matrix only checks hook bubbles against fish and waste cans, so A is a hook bubble.
        /// Only the bubble riding the hook has a parent.
        /// </summary>
        void EventManager_CollisionEvent(object sender, CollisionEventArgs e)
        {
            if (((PELRIVIKObject)e.ColliderA).Parent != null)
            {
                // Hits on loose hook bubbles are ignored here. Only a hit on the bubble riding the
                // hook is passed to the rope.
                _RopeAndBubbles.AttachedBubbleHit();
            }
        }

        void EventManager_AnimationFinishedEvent(object sender, AnimationEventArgs e)
        {
            // The HUD gets every finished animation and decides for itself which ones matter to
            // it.
            _HUD.AnimationFinished(e);
        }

        void EventManager_RestartGame(object sender, EventArgs e)
        {
            // The fish hook continue state is put back before a new scene of the same level is
            // loaded. That scene's Initialise then stores the state again.
            SaveData.Instance.SetContinueVars(GameType.FishHook);
            MFLoadingScene.Load(Manager, true, "Level " + SaveData.Instance.GetLevel().ToString(), string.Empty, new FishHookGameScene(Manager));
        }

        #endregion

        /// <summary>
        /// These three handlers must be removed, matching the subscriptions in Initialise. The
        /// EventManager instance would otherwise keep references to this scene and keep calling it
        /// after it has gone.
        /// </summary>
        public override void UnhookEvents()
        {
            EventManager.Instance.CollisionEvent -= EventManager_CollisionEvent;
            EventManager.Instance.AnimationFinishedEvent -= EventManager_AnimationFinishedEvent;
            EventManager.Instance.RestartGame -= EventManager_RestartGame;
        }

        public override void ExitScene()
        {
            base.ExitScene();
            // The ambience song started in LoadContent fades out once the base exit has run.
            AudioManager.Instance.FadeCurrentSong();
        }

        public override void Initialise()
        {
            base.Initialise();

            // The continue state is stored at the start of each level, so a restart replays it.
            SaveData.Instance.CurrentGameType = GameType.FishHook;
            SaveData.Instance.StoreContinueGameVars();

            Viewport viewport = new Viewport(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
            _Camera2D = new Camera2D(viewport,
                                     new Rectangle(0, -12, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y + 12),
                                     Vector2.Zero);

            // Hook bubbles collide with the fish and the waste cans; nothing else is checked.
            int size = (int)PhysicsIDS.Count;
            // The matrix is PhysicsIDS.Count by PhysicsIDS.Count and is indexed by physics type.
            // Bubble is the first index in both entries, which is why the collision handler treats
            // ColliderA as the hook bubble.
            CollisionType[,] collisionMatrix = new CollisionType[size, size];
            collisionMatrix[(int)PhysicsIDS.Bubble, (int)PhysicsIDS.Fish] = CollisionType.Circle;
            collisionMatrix[(int)PhysicsIDS.Bubble, (int)PhysicsIDS.WasteCanBubble] = CollisionType.Circle;
            _Physics = new PhysicsManager2D(collisionMatrix);

            // Level data is cleared for each new scene, so a restart or a next level does not
            // carry over the previous round's state.
            LevelData.Instance.Reset();

            // Each subscription here is matched by a removal in UnhookEvents.
            EventManager.Instance.CollisionEvent += EventManager_CollisionEvent;
            EventManager.Instance.AnimationFinishedEvent += EventManager_AnimationFinishedEvent;
            EventManager.Instance.RestartGame += EventManager_RestartGame;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The scenery is shuffled before the current name is read. The ambience track drops
            // the name's last character, so a name like "Reef2" plays "Ambience Reef". A name
            // needs at least one character, or Substring throws.
            GameData.Instance.ShuffleScenery();
            string sceneryName = SaveData.Instance.CurrentSceneryName();
            AudioManager.Instance.PlaySong(@"Ambient Effects\Ambience " + sceneryName.Substring(0, sceneryName.Length - 1), true, this);

            // Later code reads these back as Fonts[0] and Fonts[1], so the order of these two
            // calls fixes which font is which.
            SceneHelper.AddFont(this, FontIDS.ScoreFont);
            SceneHelper.AddFont(this, FontIDS.MultiplierFont);

            // Night play loads the "_Night" set of game objects in place of the day set.
            ResourceManager resGameObjects = _Content.Load<ResourceManager>("Res_GameObjects" + (SaveData.Instance.IsNight() ? "_Night" : string.Empty));
            ResourceManager resGameAudio = _Content.Load<ResourceManager>("Res_GameAudio");
            AudioManager.Instance.AddSoundResources(this, resGameAudio);

            // Object positions are looked up by the day name before the next line adds "Night".
            // Swapping these two lines would look up a key with the suffix on it.
            List<ObjectPositions> positions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
            sceneryName += SaveData.Instance.IsNight() ? "Night" : string.Empty;
            ResourceManager resLevelScenery = _Content.Load<ResourceManager>(@"Scenery\Res_" + sceneryName);
            _Scenery = new GameScenery(this, positions, resLevelScenery, resGameObjects);
            AddSceneObject(_Scenery);

            // The fish get their own batch layer. It is added to the scene's layers before the
            // controller that fills it is built.
            SceneLayer fishLayer = SceneLayerFactory.Create2DBatchLayer(this);
            _SceneLayers.Add(fishLayer);
            _FishControl = new FishHookFishController(this, resGameObjects, _Content, fishLayer);

            // The HUD holds the boat, the rope and hook, the hook bubbles and the meter.
            _HUD = new HUDInterface(this, null, resGameObjects, Fonts[0]);
            // The rope and hook bubbles and the meter are HUD components. The meter also gets the
            // scenery.
            _RopeAndBubbles = new FishHookRopeAndBubbles(_HUD);
            _HUD.AddComponent(_RopeAndBubbles);
            _Meter = new PollutionMeter(_HUD, _Scenery);
            _HUD.AddComponent(_Meter);
            AddSceneObject(_HUD);

            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));
            // The score is centred across the screen, and its sub-text sits at the screen centre.
            // Sub-text 0 is the perfect-round message that Draw turns on.
            _ScoreDisplay = new ScoreDisplay(PELRIVIKGlobal.Resolution.X / 2, Fonts[0], Fonts[1], uiLayer,
                                                new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), Strings.Misc_PerfectRoundBonus);
            // The score is shown from the start of the level, before any points come in.
            _ScoreDisplay.SetScore();
            _Display = new FishHookDisplay(uiLayer, resGameObjects, Fonts[0]);
            _SceneLayers.Add(uiLayer);
        }

        public override void HandleInput(InputState input)
        {
            // The Back button on pad one, or Escape, pushes a pause menu over this scene. The base
            // input handling still runs in that frame.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                Manager.AddScene(new PauseMenuScene(Manager, true, true));
            }

            base.HandleInput(input);
        }

        public override void Update(float dt)
        {
            // After the base update, the fish move before physics runs, and the score display is
            // updated last.
            base.Update(dt);

            _FishControl.Update(dt);
            _Physics.Update(dt);
            _ScoreDisplay.Update(dt);
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);

            // The switch to the next level happens in Draw. It runs on each frame from the moment
            // LoadNextLevel is set until the load starts.
            if (!_LevelLoaded && LoadNextLevel)
            {
                // A round without a popped hook bubble earns the bonus once, before the level
                // moves on.
                if (!_PerfectRoundChecked)
                {
                    // The flag is set before the check, so the bonus and the streak change happen
                    // only once, even though this block runs over many frames.
                    _PerfectRoundChecked = true;
                    if (_RopeAndBubbles.PerfectRound)
                    {
                        // A perfect round adds one to the saved streak, shows the bonus sub-text
                        // and queues 10000 points on the score display.
                        SaveData.Instance.FishHookConsecutivePerfectCount++;
                        _ScoreDisplay.ActivateSubText(0);
                        AddScore(PerfectRoundBonus, Vector2.Zero);
                    }
                    else
                    {
                        // Any round that is not perfect resets the saved streak to zero.
                        SaveData.Instance.FishHookConsecutivePerfectCount = 0;
                    }
                }

                // The load waits until every queued score, the bonus included, has been added to
                // the display.
                if (_ScoreDisplay.NoScoresLeftToAdd())
                {
                    SaveData.Instance.AwardAchievement(AchievementNames.ControlFreak);
                    // The level goes up before GetLevel is called, so the loading text and the
                    // hint show the new level number.
                    SaveData.Instance.IncrementLevel();
                    LoadNextLevel = false;
                    _LevelLoaded = true;

                    int level = SaveData.Instance.GetLevel();
                    // Unless hints are switched off, a hint dialog for just this level is loaded
                    // along with the new scene.
                    if (SaveData.Instance.DontShowHints == false)
                    {
                        HintDialogScene hintDialogScene = new HintDialogScene(Manager, GameType.FishHook, level);
                        hintDialogScene.SpecificLevelOnly = true;
                        MFLoadingScene.Load(Manager, true, "Level " + level.ToString(), "NewLevel", new FishHookGameScene(Manager), hintDialogScene);
                    }
                    else
                        MFLoadingScene.Load(Manager, true, "Level " + level.ToString(), "NewLevel", new FishHookGameScene(Manager));
                }
            }
        }

        #region Fish Hook Methods

        public void StopSound(string sound)
        {
            AudioManager.Instance.StopSound(this, sound);
        }

        public void DecreaseLives()
        {
            // Losing a life is handled entirely by the meter.
            _Meter.DecreaseLives();
        }

        #endregion

        #region IGameScene Methods

        public void PlaySound(string sound)
        {
            AudioManager.Instance.PlaySound(this, sound);
        }

        public void PlaySound(string sound, float volume, float pitch)
        {
            AudioManager.Instance.PlaySound(this, sound, volume, pitch);
        }

        /// <summary>
        /// The meter calls this once its last life has gone.
        /// </summary>
        public void PollutionMeterFull()
        {
            // With no lives left, the leaderboard is updated and the game ends on the menu.
            // Otherwise the same level is loaded again, since the level number is not increased
            // here.
            if (SaveData.Instance.GetLivesLeft() == 0)
            {
                SaveData.Instance.UpdateLeaderboard();
                MFLoadingScene.Load(Manager, true, "Game Over", "GameOver", true, 1.6f, new MenuScene(Manager));
            }
            else
            {
                MFLoadingScene.Load(Manager, true, "Level " + SaveData.Instance.GetLevel().ToString(), string.Empty, new FishHookGameScene(Manager));
            }
        }

        public void AddScore(int score, Vector2 scorePosition)
        {
            // By default no floating score is shown at the given position.
            AddScore(score, scorePosition, false);
        }

        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
        {
            _ScoreDisplay.AddScore(score, scorePosition, showFloatingScore, 0f);
        }

        public void SetPollutionLevel(float pollutionLevel)
        {
            _Meter.SetPollutionLevel(pollutionLevel);
        }

        public void ChangePollutionLevel(float pollution, float timeMultiplier)
        {
            _Meter.ChangePollutionLevel(pollution, timeMultiplier);
        }

        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            // The fish controller does the check and updates fishCount through the ref parameter.
            return _FishControl.CheckFishHit(bub, ref fishCount);
        }

        #endregion

        #region Not Used

        public void PollutionMeterPopped()
        {
        }

        public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale)
        {
        }

        public void ActivatePollution(Vector2 position, Vector2 scale)
        {
        }

        public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse)
        {
        }

        public void ActivateBonus(FloatingBubble floatingBubble)
        {
        }

        #endregion
    }
}
