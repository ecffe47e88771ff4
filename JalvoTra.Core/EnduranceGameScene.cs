/*
 * Runs one level of the endurance mode: Initialise builds the camera and a physics manager with
 * drag and attract/repel components, hooks global events and awards level-milestone achievements,
 * and LoadContent then loads scenery, audio, HUD, fish, floating bubbles and the score display
 * into scene layers. Initialise must run before LoadContent, because the bubble controller it
 * creates is assembled there. Each frame, Update counts down the slow-time and double-score timers
 * and steps every controller before physics. Draw waits until LevelComplete has asked for the next
 * level and every queued score has been added, then loads a fresh scene. The same level is
 * reloaded by restart or a full pollution meter, and the game ends when no lives are left.
 */
using System;
using System.Collections.Generic;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;

namespace JalvoTra.Core
{
    /// <summary>
    /// Game scene for the endurance mode
    /// </summary>
    public class EnduranceGameScene : Scene, IGameScene
    {
        #region Constants

        /// <summary>
        /// Number of Mega results in one scene needed for the MonstaSkills achievement; the counter
        /// lives in this scene, so it starts again at zero on every level load.
        /// </summary>
        private const int MegaBubbleAchievement = 3;

        #endregion

        #region Variables

        private PhysicsManager2D _Physics;
        private GameScenery      _Scenery;

        private HUDInterface        _HUD;
        private PollutionMeter      _PollutionMeter;
        private PollutionComponent  _Pollution;
        private InteractiveBubbles  _Bubbles;
        /// <summary>
        /// Text shown by the score display's sub-text feature; ShowMultiplier and ActivateBonus
        /// choose entries through the ScoreDisplay.SubText constants.
        /// </summary>
        string[] MultiplierStrings = new string[] { "Super Bubble!", "Mega Bubble!", "Hyper Bubble!", "Epic Combo Bubble!!", "x2 Score!", 
                                                    "Clean Pollution!", "Slow Time!", "Da Bomb!"};
        
        private EnduranceFishController _FishControl;

        private FloatingBubblesController _FloatingBubbles;

        private ScoreDisplay _ScoreDisplay;

        GameState  _State;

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

        public InteractiveBubbles BubbleControl
        {
            get { return _Bubbles; }
        }

        public Bubble[] Bubbles
        {
            get { return _Bubbles.Bubbles; }
        }

        /// <summary>
        /// Gets or sets a time scaling factor to slow down time
        /// </summary>
        float IGameScene.TimeScaling
        {
            get { return TimeScaling; }
            // Forwards to the base scene's TimeScaling, so the slow-time bonus and anything using
            // IGameScene act on the same value.
            set { TimeScaling = value; }
        }

        public bool LoadNextLevel { get; set; }

        private SceneLayer _FishLayer;
        private BombRing _BombRing;

        /// <summary>
        /// Set once Draw has started the next-level load, so the later Draw calls made during the
        /// transition do not increment the level again.
        /// </summary>
        private bool _LevelLoaded;
        /// <summary>
        /// Once set by the meter bursting, Update stops after base.Update, freezing timers,
        /// controllers and physics for the rest of this scene.
        /// </summary>
        private bool _PollutionPopped;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Game manager for scene</param>
        public EnduranceGameScene(SceneManager manager)            
            : base(manager, 0f, 0f, TransitionStyle.None)
        {
            LoadNextLevel = false;
        }

        #endregion

        #region Implentation

        /// <summary>
        /// Builds a square table indexed by PhysicsIDS with -1 for three ordered pairs and 0
        /// everywhere else; each pair is set in one direction only, for example (Fish, FeederFish)
        /// but not (FeederFish, Fish).
        /// </summary>
        private int[,] CreateForceMatrix()
        {
            int[,] forceMatrix = new int[(int)PhysicsIDS.Count, (int)PhysicsIDS.Count];
            forceMatrix[(int)PhysicsIDS.Bubble, (int)PhysicsIDS.Bubble] = -1;
            forceMatrix[(int)PhysicsIDS.Fish, (int)PhysicsIDS.FeederFish] = -1;
            forceMatrix[(int)PhysicsIDS.Meter, (int)PhysicsIDS.Goldfish] = -1;

            return forceMatrix;
        }

        private void EndOfDemo()
        {
            // Message box ID 2 is the one EventManager_MessageBoxSceneEvent reacts to: any option
            // other than index 0 updates the leaderboard and goes to the game over menu.
            MessageBoxScene message = new MessageBoxScene(Manager, "Res_MessageBoxLarge",
                                                2, 3, "MenuFont", 0, Strings.Misc_EndOfTrial + System.Environment.NewLine + System.Environment.NewLine + Strings.Misc_LikeToPurchase,
                                                false, Strings.Option_Yes, Strings.Option_No);


            Manager.AddScene(message);
        }

        private void AwardAchievement(AchievementNames achievement)
        {
            // The achievement is recorded in save data in every mode; in trial mode a message box
            // with ID 12 is shown as well, and this scene's handler does not act on that ID.
            SaveData.Instance.AwardAchievement(achievement);
            
            if(Global.IsTrialMode)
            {
                MessageBoxScene message = new MessageBoxScene(Manager, "Res_MessageBoxLarge",
                                                12, 3, "MenuFont", 0, Strings.XBI_AchievementEarned,
                                                false, Strings.Option_Yes, Strings.Option_No);

                Manager.AddScene(message);
            }               
        }
        #endregion

        #region Event Handlers

        void EventManager_ObjectsJoined(object sender, CollisionEventArgs e)
        {
            // Both colliders are cast with "as", so a collider of any other type reaches
            // JoinBubbles as null.
            _Bubbles.JoinBubbles(e.ColliderA as VallaTo.ObjectModel.PELRIVIKObject, e.ColliderB as VallaTo.ObjectModel.PELRIVIKObject);
        }

        

        /// <summary>
        /// Event that is trigged when an animation completes
        /// </summary>
        void EventManager_AnimationFinishedEvent(object sender, AnimationEventArgs e)
        {
            _HUD.AnimationFinished(e);                
        }

        void EventManager_RestartGame(object sender, EventArgs e)
        {
           // Resets the save data's continue values before building a new scene for the current
           // level number.
           SaveData.Instance.SetContinueVars(GameType.Endurance);
           MFLoadingScene.Load(Manager, true, "Level " + SaveData.Instance.GetLevel().ToString(), string.Empty, new EnduranceGameScene(Manager));
        }
        
        void EventManager_MessageBoxSceneEvent(object sender, MessageBoxSceneEventArgs e)
        {
            // Only replies to box 2 are handled here; every scene hooked to this global event
            // receives replies from all boxes.
            if (e.MessageBoxID == 2)
            {
                if (e.OptionSelected != 0)
                {
                    SaveData.Instance.UpdateLeaderboard();
                    MFLoadingScene.Load(Manager, true, "Game Over", "GameOver", true, 1.5f, new MenuScene(Manager));
                }
            }
        }

        #endregion

        /// <summary>
        /// Unhook events
        /// </summary>
        public override void UnhookEvents()
        {
            // Removing a freshly created delegate works because C# delegates compare equal by
            // target and method; these four must match the subscriptions in Initialise, or a
            // finished scene keeps receiving global events.
            EventManager.Instance.ObjectsJoined         -= new EventHandler<CollisionEventArgs>(EventManager_ObjectsJoined);
            EventManager.Instance.AnimationFinishedEvent -= new EventHandler<AnimationEventArgs>(EventManager_AnimationFinishedEvent);
            EventManager.Instance.RestartGame            -= new EventHandler<EventArgs>(EventManager_RestartGame);
            EventManager.Instance.MessageBoxSceneEvent   -= new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
        }

        public override void ExitScene() 
        {
            base.ExitScene();
            AudioManager.Instance.FadeCurrentSong();
        }

        /// <summary>
        /// Initialise the scene
        /// </summary>             
        public override void Initialise()
        {
            base.Initialise();

            SaveData.Instance.CurrentGameType = GameType.Endurance;
            // Stores the continue values at the start of each level; the restart handler later
            // uses them through SetContinueVars.
            SaveData.Instance.StoreContinueGameVars();
            
            Viewport viewport = new Viewport(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
            // The camera bounds start 12 pixels above the screen and are 12 pixels taller, so the
            // view can show a strip above the top edge.
            _Camera2D = new Camera2D(viewport,
                                     new Rectangle(0, -12, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y + 12),
                                     Vector2.Zero);

            //Create physics manager
            _Bubbles = new InteractiveBubbles(this, BubbleInteraction.TapToExplode);            
            _Physics = new PhysicsManager2D(null);
            DragComponent dragComp = new DragComponent(0.9f, 0.95f);
            _Physics.AddComponent(dragComp);

            AttractRepelComponent attractRepel = new AttractRepelComponent(150f, 75f * 75f, CreateForceMatrix());
            _Physics.AddComponent(attractRepel);

            LevelData.Instance.Reset();

            //add event handlers
            EventManager.Instance.ObjectsJoined          += new EventHandler<CollisionEventArgs>(EventManager_ObjectsJoined);
            EventManager.Instance.AnimationFinishedEvent += new EventHandler<AnimationEventArgs>(EventManager_AnimationFinishedEvent);
            EventManager.Instance.RestartGame            += new EventHandler<EventArgs>(EventManager_RestartGame);
            EventManager.Instance.MessageBoxSceneEvent        += new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
            
            int level = SaveData.Instance.GetLevel();


            // Both checks use the level reached when the scene starts, so a level-5 or level-20
            // scene that is reloaded awards the achievement again through save data.
            if(level == 5)
                AwardAchievement(AchievementNames.AbsoluteBeginner);
            else if(level == 20)
                AwardAchievement(AchievementNames.Committed);
        }

        /// <summary>
        /// Load the contente for this scene
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            GameData.Instance.ShuffleScenery();
            
            string sceneryName = SaveData.Instance.CurrentSceneryName();

            // Drops the last character of the scenery name, so sceneries that differ only in that
            // character share one ambient song; an empty name would make Substring throw.
            string songName = "Ambience " + sceneryName.Substring(0, sceneryName.Length - 1);
            AudioManager.Instance.PlaySong(@"Ambient Effects\" + songName, true, this);

            SceneHelper.AddFont(this, FontIDS.ScoreFont);            
            
            string resName = "Res_GameObjects" + (SaveData.Instance.IsNight() ? "_Night" : string.Empty);
            ResourceManager resGameObjects = _Content.Load<ResourceManager>(resName);

            ResourceManager resGameAudio = _Content.Load<ResourceManager>("Res_GameAudio");
            AudioManager.Instance.AddSoundResources(this, resGameAudio);

            // Object positions are looked up with the plain scenery name before the night suffix
            // is added, so day and night versions share one layout while loading different
            // resources.
            List<ObjectPositions> positions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
            sceneryName += SaveData.Instance.IsNight() ? "Night" : string.Empty;
            
            ResourceManager resLevelScenery = _Content.Load<ResourceManager>(@"Scenery\Res_" + sceneryName);

            
            _Scenery = new GameScenery(this, positions, resLevelScenery, resGameObjects);
            AddSceneObject(_Scenery);

            SceneLayer gameObjectLayer = SceneLayerFactory.Create2DBatchLayer(this);
            // The bubbles are assembled into gameObjectLayer now, but the layer joins _SceneLayers
            // only at the end of the method, after the floating bubbles have been assembled into
            // it too.
            _Bubbles.Assemble(gameObjectLayer, resGameObjects, Global.MaxEnduranceBubbles, 1.7f, false);
            
            // Add the HUD              
            _HUD = new HUDInterface(this, _Bubbles, resGameObjects, Fonts[0]);

            Octopus2 iconOctopus = new Octopus2(_HUD);
            _HUD.AddComponent(iconOctopus);

            _PollutionMeter = new PollutionMeter(_HUD, _Scenery);
            _HUD.AddComponent(_PollutionMeter);

            _Pollution = new PollutionComponent(_HUD);
            _HUD.AddComponent(_Pollution);

            AddSceneObject(_HUD);

            _FishLayer = SceneLayerFactory.Create2DBatchLayer(this);
            _SceneLayers.Add(_FishLayer);

            // The bomb ring shares the fish layer, so ActivateBonus can place it where the fish
            // are destroyed.
            _BombRing = new BombRing(resGameObjects, _FishLayer);

            _FishControl = new EnduranceFishController(this, _Content, _FishLayer);

            SceneHelper.AddFont(this, FontIDS.ScoreFont, -7);
            SceneHelper.AddFont(this, FontIDS.MultiplierFont, -9);
            
            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));
            _ScoreDisplay = new ScoreDisplay(PELRIVIKGlobal.Resolution.X / 2, Fonts[0], Fonts[1], uiLayer, 
                                                new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), MultiplierStrings);
            // Called right after construction so the display shows the current saved score before
            // any points come in.
            _ScoreDisplay.SetScore();

            _SceneLayers.Add(uiLayer);

            _FloatingBubbles = new FloatingBubblesController(this, 3, 30f, 8f, 16f);
            _FloatingBubbles.Assemble(resGameObjects, gameObjectLayer);

            _SceneLayers.Add(gameObjectLayer);
        }


        /// <summary>
        /// Handle any input
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // Back on the first gamepad or Escape pushes a pause scene on top, and the rest of
            // this method still runs in the same frame.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                Manager.AddScene(new PauseMenuScene(Manager, false, true));
            }

            _Bubbles.HandleInput(input);

            bool hitBubble = false;
            // A tap that hits a floating bubble is consumed there and skips the base scene's input
            // handling, while the interactive bubbles above see every tap either way.
            if (input.TapSample.HasValue)
                hitBubble = _FloatingBubbles.CheckBubbleHit(input.TapSample.Value.Position);

            if (!hitBubble)
                base.HandleInput(input);
        }

        public void ActivateBonus(FloatingBubble floatingBubble)
        {
            switch (floatingBubble.BubbleObjectType)
            {
                case FloatingBubbleObjects.BubbleFishScore:
                    PlaySound("Combo");
                    _ScoreDisplay.ActivateSubText(ScoreDisplay.SubTextMultiplier);
                    // Starts or restarts the double-score window; AddScore doubles points while it
                    // is above zero, and Update counts it down.
                    _MultiplierTime = Global.ScoreMultiplierSpan;
                    break;

                case FloatingBubbleObjects.BubbleFishCleanPollution:
                    _ScoreDisplay.ActivateSubText(ScoreDisplay.SubTextCleanPollution);
                    // Lowers pollution by 0.05 with a time multiplier of 1, passed straight to the
                    // pollution meter.
                    ChangePollutionLevel(-0.05f, 1f);
                    break;

                case FloatingBubbleObjects.BubbleFishSlowTime:
                    _ScoreDisplay.ActivateSubText(ScoreDisplay.SubTextSlowTime);
                    PlaySound("SlowTime");
                    // Time runs at a quarter of normal speed until Update counts _SlowTimeTimer
                    // down to zero and resets the scaling to 1.
                    TimeScaling = 0.25f;
                    _SlowTimeTimer = Global.SlowTimeSpan;
                    break;

                case FloatingBubbleObjects.BubbleFishBomb:
                    _ScoreDisplay.ActivateSubText(ScoreDisplay.SubTextBomb);
                    // Fish are cleared and the ring is started at the burst floating bubble's
                    // position.
                    Vector2 position = floatingBubble.PELRIVIKBubble.Transform2D.Position;
                    _FishControl.DestroyAllFish(position);
                    _BombRing.Activate(position);
                    break;
            }
        }

        public void AddScore(int score, Vector2 scorePosition)
        {
            AddScore(score, scorePosition, false);
        }

        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
        {
            // For example, 150 points scored during the double-score window are sent to the
            // display as 300.
            if (_MultiplierTime > 0f)
            {
                score *= 2;
            }

            _ScoreDisplay.AddScore(score, scorePosition, showFloatingScore, 0f);
        }

        private float _SlowTimeTimer = 0f;
        private float _MultiplierTime = 0f;

        private int _MegaBubbleCount = 0;

        public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale)
        {
            int multiplierText = -1;
            // The rank comes from counts. One bubble that started at scale 0.625 or more with 3
            // fish gives Super, and with 4 or more gives Mega. Two or more bubbles with 3 or more
            // fish give Hyper. Three or more bubbles with 4 or more fish give Epic, which replaces
            // Hyper. Anything else, including zero bubbles, shows nothing.
            if (bubbleCount == 1 && initialBubbleScale >= 0.625f && fishCount > 2)
            {                
                multiplierText = ScoreDisplay.SubTextSuper;
                if(fishCount > 3)
                {
                    multiplierText = ScoreDisplay.SubTextMega;
                }
            }
            else if(bubbleCount > 1)
            {
                if (fishCount > 2)
                {
                    multiplierText = ScoreDisplay.SubTextHyper;
                }

                if(bubbleCount > 2 && fishCount > 3)
                {
                    multiplierText = ScoreDisplay.SubTextEpic;
                }
            }

            if (multiplierText > -1)
            {
                if (multiplierText == ScoreDisplay.SubTextMega)
                {
                    _MegaBubbleCount++;
                    // Each Mega from the third one onward calls AwardAchievement again, and in
                    // trial mode each call also shows the message box.
                    if (_MegaBubbleCount >= MegaBubbleAchievement)
                    {
                        AwardAchievement(AchievementNames.MonstaSkills);
                    }
                }
                else if (multiplierText == ScoreDisplay.SubTextHyper)
                {
                    AwardAchievement(AchievementNames.RockTheSeaFloor);
                }

                // The points are the base score times twice the rank index plus one, so index 1
                // gives 4 times the score; AddScore then doubles this again if the double-score
                // bonus is active.
                AddScore(score * ((multiplierText + 1) * 2), Vector2.Zero);
                // Relies on the order of the sub-text constants, so only ranks with an index above
                // Mega play the combo sound.
                if(multiplierText > ScoreDisplay.SubTextMega)
                    PlaySound("Combo");
                
                _ScoreDisplay.ActivateSubText(multiplierText);
            }
        }

        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            return _FishControl.CheckFishHit(bub, ref fishCount);
        }


        public void PlaySound(string sound, float volume, float pitch)
        {
            AudioManager.Instance.PlaySound(this, sound, volume, pitch);
        }

        public void PlaySound(string sound)
        {
            AudioManager.Instance.PlaySound(this, sound);
        }

        public void PollutionMeterFull()
        {            

            int lives = SaveData.Instance.GetLivesLeft();
            // Lives are only read here; with none left the game ends, otherwise the current level
            // is loaded again in a new scene.
            if (lives == 0)
            {
                SaveData.Instance.UpdateLeaderboard();
                MFLoadingScene.Load(Manager, true, "Game Over", "GameOver", true, 1.6f, new MenuScene(Manager));
            }
            else
            {
                
                MFLoadingScene.Load(Manager, true, "Level " + SaveData.Instance.GetLevel().ToString(), string.Empty, new EnduranceGameScene(Manager));
            }
        }

        public void PollutionMeterPopped()
        {
            _PollutionPopped = true;
        }

        public void ChangePollutionLevel(float pollution, float timeMultiplier)
        {
            _PollutionMeter.ChangePollutionLevel(pollution, timeMultiplier);
        }

        public void SetPollutionLevel(float pollutionLevel)
        {
            _PollutionMeter.SetPollutionLevel(pollutionLevel);
        }

        public void ActivatePollution(Vector2 position, Vector2 scale)
        {
            _Pollution.ActivatePollution(position, scale, Vector2.Zero);
        }

        public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse)
        {
            _Pollution.ActivatePollution(position, scale, impulse);
        }

        public void LevelComplete()
        {            
            int level = SaveData.Instance.GetLevel();

            // Worked example: at level 4 the base is 1000 + 250 × 4 = 2000, and with unit
            // pollution 0.25 the first award is 1500.
            int baseScore = 1000 + (250 * level);
            int pollutionScore = (int)(baseScore * (1.0f - _PollutionMeter.UnitPollution));

            float x = PELRIVIKGlobal.Resolution.X / 5;

            Vector2 scorePosition = new Vector2(x, PELRIVIKGlobal.Resolution.Y);
            
            // Four floating awards are placed along the bottom edge at one, two, three and four
            // fifths of the screen width, each three quarters of the one before, so 1500 becomes
            // 1125, 843 and 632.
            for (int i = 0; i < 4; i++)
            {
                _ScoreDisplay.AddScore(pollutionScore, scorePosition, true, 0f);
                scorePosition.X += x;
                // Later awards never fall below 1, but the first can be 0 or less when unit
                // pollution is 1 or above.
                pollutionScore = Math.Max(1, (int)(pollutionScore * 0.75f));
            }

            // Only flags the change; Draw performs the level increment and load once the score
            // display has added every queued score.
            LoadNextLevel = true;
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            if (_PollutionPopped) //burst pollution meter take no physics calcs
                return;

            // Timers are decremented before the controllers run, so a bonus that ends this frame
            // has already restored normal time scaling for the updates below.
            if (_SlowTimeTimer > 0f)
            {
                _SlowTimeTimer -= dt;
                if (_SlowTimeTimer <= 0f)
                    TimeScaling = 1f;
            }

            if (_MultiplierTime > 0f)
                _MultiplierTime -= dt;
        
            _Bubbles.Update(dt);
            _FishControl.Update(dt);
            _FloatingBubbles.Update(dt);
            _BombRing.Update(dt);

            // Physics steps after all controllers have updated their objects in this frame.
            _Physics.Update(dt);

            // Called every frame while pollution stays above the threshold, not only when it first
            // crosses it.
            if (_PollutionMeter.UnitPollution > Global.GoldFishPollutionLevel)
                _FishControl.ActivateGoldFish();

            _ScoreDisplay.Update(dt);

        }

        public override void Draw(float dt)
        {
            base.Draw(dt);

            // All three conditions are needed: LevelComplete has been called, every queued
            // level-complete score has been added, and no load has started yet.
            if (!_LevelLoaded && LoadNextLevel && _ScoreDisplay.NoScoresLeftToAdd())
            {
                SaveData.Instance.GetLevel();

                SaveData.Instance.IncrementLevel();
                LoadNextLevel = false;
                _LevelLoaded = true;
                
                // When hints are enabled, a hint dialog limited to the new level is passed to the
                // loading scene along with the new game scene.
                if (SaveData.Instance.DontShowHints == false)
                {
                    HintDialogScene hintDialogScene = new HintDialogScene(this.Manager, GameType.Endurance, SaveData.Instance.GetLevel(GameType.Endurance));
                    hintDialogScene.SpecificLevelOnly = true;
                    MFLoadingScene.Load(Manager, true, "Level " + (SaveData.Instance.GetLevel()).ToString(), "NewLevel", new EnduranceGameScene(Manager), hintDialogScene);
                }
                else
                    MFLoadingScene.Load(Manager, true, "Level " + SaveData.Instance.GetLevel().ToString(), "NewLevel", new EnduranceGameScene(Manager));
            }
        }
    }
}
