/*
 * Runs a timed round in which taps pop bubbles to catch fish. Initialise fixes the mode to
 * TimeAttack, builds the camera and physics, and hooks events. LoadContent builds the day or night
 * scenery, the HUD with its launcher and pollution parts, the fish controller, the displays and
 * the bonus bubbles. Each Update advances timers and, while the round is live, moves bubbles and
 * fish. When SaveData's CurrentGameTime reaches zero it awards end achievements, queues pollution
 * bonus scores and freezes play. Once the score display has drained, PollutionMeterFull finalises
 * the score, updates the leaderboard and shows the stats dialog. Closing that dialog makes the
 * next Update load the menu.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.Physics;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    public class TimeAttackGameScene : Scene, IGameScene
    {
        // Private Members
        private PhysicsManager2D _Physics;
        private InteractiveBubbles _Bubbles;
        private TimeAttackFishController _FishControl;
        private GameScenery _Scenery;
        private FloatingBubblesController _FloatingBubbles;
        private GameTimeDisplay _TimeDisplay;
        private ScoreDisplay _ScoreDisplay;
        private HUDInterface _HUD;
        private TapBubbleLauncher _Launcher;
        private BombRing _BombRing;
        private PollutionMeter _Meter;
        private PollutionComponent _Pollution;
        /// <summary>
        /// Number of back-to-back catches of three or more fish; ShowMultiplier resets it on any
        /// smaller catch.
        /// </summary>
        private int _ComboScoreCount;
        /// <summary>
        /// Seconds of slow motion left; Update restores normal TimeScaling when it runs out.
        /// </summary>
        private float _SlowTimeTimer;
        /// <summary>
        /// Seconds left of the x2 score bonus that AddScore applies.
        /// </summary>
        private float _MultiplierTime;
        /// <summary>
        /// Set by any activated bonus; if still false at time-out, the Loner achievement is
        /// awarded.
        /// </summary>
        private bool _BonusUsed;
        /// <summary>
        /// Fish caught across consecutive bubbles; a bubble that catches nothing resets it.
        /// </summary>
        private int _ConsecutiveFishCount;
        /// <summary>
        /// Set once by PollutionMeterFull, so the final tally runs only once.
        /// </summary>
        private bool _GameOver;
        /// <summary>
        /// Set when the stats dialog exits after game over; Update then leaves for the menu.
        /// </summary>
        private bool _StatsShown;
        /// <summary>
        /// Marks the end of play. It stops bubble, fish and timer updates, and CheckFishHit then
        /// returns 0.
        /// </summary>
        private bool _PollutionScoresAdded;

        // Constants
        private const float GameLength = 180f;
        /// <summary>
        /// Consecutive fish needed for the Sharpshooter achievement.
        /// </summary>
        private const int AchievementFishCount = 50;


        // Constructor
        public TimeAttackGameScene(SceneManager manager)
            : base(manager)
        {
        }

        #region Public Properties

        public PhysicsManager2D Physics
        {
            get { return _Physics; }
        }

        public InteractiveBubbles BubbleControl
        {
            get { return _Bubbles; }
        }

        public Bubble[] Bubbles
        {
            get { return _Bubbles.Bubbles; }
        }

        public Camera2D Camera
        {
            get { return _Camera2D; }
        }

        public bool LoadNextLevel { get; set; }

        #endregion

        #region Private Methods        
        /// <summary>
        /// Turns the clean part of the pollution meter into five falling score pops. For example,
        /// meter 0.2 gives clean 0.8 and a first value of 2000, then 1500, 1125, 843 and 632.
        /// </summary>
        private void AddPollutionLeftScore()
        {
            float cleanFraction = (1f - _Meter.UnitPollution);
            // between 0 and 2500
            const int maxPollutionScore = 2500;
            int scoreAdded = (int)(maxPollutionScore * cleanFraction);
            const int divisions = 5;
            // Splits the width into six parts, so the five pops sit at one to five sixths across
            // the bottom edge.
            float xInc = PELRIVIKGlobal.Resolution.X / (divisions + 1);
            Vector2 showPos = new Vector2(xInc, PELRIVIKGlobal.Resolution.Y);
            for(int i = 0; i < divisions; ++i)
            {
                this._HUD.GameScene.AddScore(scoreAdded, showPos, true);
                showPos.X += xInc;
                scoreAdded = (int)(scoreAdded * .75f);
            }
        }
        #endregion

        #region Scene Methods
        /// <summary>
        /// Removes exactly the three handlers hooked in Initialise.
        /// </summary>
        public override void UnhookEvents()
        {
            EventManager.Instance.AnimationFinishedEvent -= EventManager_AnimationFinishedEvent;
            EventManager.Instance.RestartGame -= EventManager_RestartGame;
            EventManager.Instance.SceneEvent -= EventManager_SceneEvent;
        }

        public override void ExitScene()
        {
            base.ExitScene();
            AudioManager.Instance.FadeCurrentSong();            
        }

        public override void Initialise()
        {
            base.Initialise();
            // Set first, because LoadContent's IsNight and CurrentSceneryName read the current
            // mode.
            SaveData.Instance.CurrentGameType = GameType.TimeAttack;
            // SyncCamera
            Viewport viewport = new Viewport();
            viewport.X = 0;
            viewport.Y = 0;
            viewport.Width = PELRIVIKGlobal.Resolution.X;
            viewport.Height = PELRIVIKGlobal.Resolution.Y;
            // The camera bounds start 12 units above the screen and are 12 units taller than it.
            _Camera2D = new Camera2D(viewport
                          , new Rectangle(0, -12, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y + 12)
                          , Vector2.Zero);

            // Setup Physics
            _Physics = new PhysicsManager2D(null);
            DragComponent drag = new DragComponent(0.9f, 0.95f);
            _Physics.AddComponent(drag);

            // Bubbles
            _Bubbles = new InteractiveBubbles(this, BubbleInteraction.TapToExplode);

            // Paired with UnhookEvents, which removes these handlers.
            EventManager.Instance.AnimationFinishedEvent += EventManager_AnimationFinishedEvent;
            EventManager.Instance.RestartGame += EventManager_RestartGame;
            EventManager.Instance.SceneEvent += EventManager_SceneEvent;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Shuffled before the name is read, so each round may get a different scenery.
            GameData.Instance.ShuffleScenery();
            string sceneryName = SaveData.Instance.CurrentSceneryName();
            // The ambience track name is the scenery name without its last character.
            AudioManager.Instance.PlaySong("Ambient Effects\\Ambience " + sceneryName.Substring(0, (sceneryName.Length - 1)) , true, this);
            // Sounds and Scenery                        
            SceneHelper.AddFont(this, FontIDS.ScoreFont);
            SceneHelper.AddFont(this, FontIDS.MultiplierFont);
            // gameObject
            ResourceManager gameObjectsResourceM = _Content.Load<ResourceManager>("Res_GameObjects" + (SaveData.Instance.IsNight() ? "_Night" : ""));
            // gameAudio
            ResourceManager gameAudioResourceM = _Content.Load<ResourceManager>("Res_GameAudio");
            AudioManager.Instance.AddSoundResources(this, gameAudioResourceM);
            // Scenery                        
            List<ObjectPositions> sceneryTiles = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
            sceneryName = sceneryName + (SaveData.Instance.IsNight() ? "Night" : "");
            ResourceManager sceneryResource = _Content.Load<ResourceManager>("Scenery\\Res_" + sceneryName);
            _Scenery = new GameScenery(this, sceneryTiles, new ResourceManager[]{sceneryResource, gameObjectsResourceM});
            AddSceneObject(_Scenery);
            // Start in/out HUD
            // HUD also contains the actual gameplay elements. Score, BackGround, etc.
            _HUD = new HUDInterface(this, _Bubbles, gameObjectsResourceM, Fonts[0]);
            // launcher
            _Launcher = new TapBubbleLauncher(_HUD, Global.MaxTimeAttackBubbles);
            _HUD.AddComponent(_Launcher);
            // pollution meter
            _Meter = new PollutionMeter(_HUD, _Scenery);
            _HUD.AddComponent(_Meter);
            // pollution
            _Pollution = new PollutionComponent(_HUD);
            _HUD.AddComponent(_Pollution);
            AddSceneObject(_HUD);
            
            // Finish adding layers for tiles
            SceneLayer physicsLayer = SceneLayerFactory.Create2DBatchLayer(this);
            _SceneLayers.Add(physicsLayer);
            // The bomb ring and the fish controller share the physics layer.
            _BombRing = new BombRing(gameObjectsResourceM, physicsLayer);
            // bubble layer
            _FishControl = new TimeAttackFishController(this, _Content, physicsLayer);

            // ui
            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));
            
            // Cleared before the time display is built.
            SaveData.Instance.CurrentGameTime = 0f;

            float xThird = (PELRIVIKGlobal.Resolution.X / 3);
            // The sub-texts are indexed from 0: bonuses use 0–3, and combos use 4–6 for x4, x8 and
            // x16.
            _ScoreDisplay = new ScoreDisplay(xThird, Fonts[0],Fonts[1], uiLayer, new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2)
                , "x2 Score!", "Clean Pollution!", "Slow Time!", "Da Bomb!", "x4 Score!", "x8 Score!", "x16 Score");
            // The timer is placed at two thirds of the width, with the score at one third.
            _TimeDisplay = new GameTimeDisplay(xThird * 2, uiLayer, Fonts[0], GameLength);
            _SceneLayers.Add(uiLayer);
            
            // Layer for mode specific objects
            SceneLayer bubbleLayer = SceneLayerFactory.Create2DBatchLayer(this);
            _SceneLayers.Add(bubbleLayer);
            _FloatingBubbles = new FloatingBubblesController(this, 1, 0f, 1f, 2f);
            _FloatingBubbles.Assemble(gameObjectsResourceM, bubbleLayer);
            // Uses the same bubble limit as the launcher.
            _Bubbles.Assemble(bubbleLayer, gameObjectsResourceM, Global.MaxTimeAttackBubbles, 1f, true);

        }
        
        private void EventManager_AnimationFinishedEvent(object sender, AnimationEventArgs e)
        {
            _HUD.AnimationFinished(e);
            _FloatingBubbles.AnimationFinished(e);
        }

        private void EventManager_RestartGame(object sender, EventArgs e)
        {
            // Clears the TimeAttack score, then loads a brand new scene through the loading scene.
            SaveData.Instance.ResetGame(GameType.TimeAttack);
            MFLoadingScene.Load(base.Manager, true, "", "", new TimeAttackGameScene(base.Manager));
        }

        private void EventManager_SceneEvent(object sender, SceneEventArgs e)
        {
            if(this._GameOver)
            {
                // Only the stats dialog closing after game over counts; other scene events are
                // ignored.
                if(e.SceneType == typeof(HintDialogScene) && e.SceneEventType == SceneEventType.ExittingScene)
                {
                    this._StatsShown = true;
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // Back on player one's pad or Escape opens the pause menu; input handling then
            // continues.
            if(GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                 || input.EscPressed)
            {
                Manager.AddScene(new PauseMenuScene(Manager, false, true));
                
            }

            bool tapHitBubble = false;
            if(input.TapSample != null)
            {
                Vector2 pos = input.TapSample.Value.Position;
                // A tap that hits a floating bonus bubble is used up here and not passed to
                // base.HandleInput.
                tapHitBubble = _FloatingBubbles.CheckBubbleHit(pos);
            }
            if(!tapHitBubble)
            {
                base.HandleInput(input);
            }
        }

        public void ActivateBonus(FloatingBubble floatingBubble)
        {
            switch(floatingBubble.BubbleObjectType)
            {
                case FloatingBubbleObjects.BubbleFishScore:
                    PlaySound("Combo");
                    _ScoreDisplay.ActivateSubText(0);
                    // Doubles scores in AddScore until Update counts this down.
                    _MultiplierTime = Global.ScoreMultiplierSpan;
                    break;
                case FloatingBubbleObjects.BubbleFishCleanPollution:
                    _ScoreDisplay.ActivateSubText(1);
                    // Lowers pollution by 0.1 with a time multiplier of 1.
                    ChangePollutionLevel(-0.1f, 1f);
                    break;
                case FloatingBubbleObjects.BubbleFishSlowTime:
                    _ScoreDisplay.ActivateSubText(2);
                    PlaySound("SlowTime");
                    // Runs the scene at quarter speed until _SlowTimeTimer expires in Update.
                    TimeScaling = 0.25f;
                    _SlowTimeTimer = Global.SlowTimeSpan;
                    break;
                case FloatingBubbleObjects.BubbleFishBomb:
                    _ScoreDisplay.ActivateSubText(3);
                    Vector2 pos = floatingBubble.PELRIVIKBubble.Transform2D.Position;
                    // Clears every fish around the bubble's position and plays the ring effect
                    // there.
                    _FishControl.DestroyAllFish(pos);
                    _BombRing.Activate(pos);
                    break;
            }
            // Any bonus type, known or not, counts as used.
            _BonusUsed = true;
        }
        
        #endregion

        #region IGameScene Methods
        public void PlaySound(string sound)
        {
            // Forwards with fixed default volume and pitch arguments.
            PlaySound(sound, -1f, -2f);
        }
        public void PlaySound(string sound, float volume, float pitch)
        {
            AudioManager.Instance.PlaySound(this, sound, volume, pitch);
        }
        public void PollutionMeterFull()
        {
            #region Stats/Score
            int score = SaveData.Instance.GetScore();
            #region Time Left Score
            // Elapsed play time shown in the stats: GameLength minus the remaining time.
            float playTime = GameLength - SaveData.Instance.CurrentGameTime;
            const int achievementBonusScore = 1000;
            #endregion
            #region Achievement Bonuses
            // Each bonus bubble collected adds 1000. For example, 3 bonuses with a score of 40000
            // give 43000.
            int totalAchBonus = achievementBonusScore * _FloatingBubbles.TotalBonusesCollected;
            #endregion
            // final score add
            score += totalAchBonus;
            // Replaces the mode's score rather than adding to it, and does so before the
            // leaderboard is written.
            SaveData.Instance.AddScore(score, true);
            // add leaderboards
            SaveData.Instance.UpdateLeaderboard();

            #endregion
            #region Background Stats
            HintDialogScene hintDialog = new HintDialogScene(Manager, GameType.TimeAttack, 0, true);
            Manager.AddScene(hintDialog);      
            // Spawned fish are counted as missed plus destroyed.
            int totalFishSpawned = _FishControl.TotalFishMissed + _FishControl.TotalFishDestroyed;
            hintDialog.SetupStatData(PELRIVIKStringHelper.GetShortTimeString(playTime)
                , _FishControl.TotalFishDestroyed.ToString()
                , totalFishSpawned.ToString()
                , this._Launcher.TotalBubblesUsed.ToString()
                , _FloatingBubbles.TotalBonusesCollected.ToString()
                , achievementBonusScore.ToString()
                , score.ToString());

            
            
            // Stops Update from calling this again; the menu loads once the dialog closes.
            this._GameOver = true;
            #endregion
        }
        #region Not Used
        public void PollutionMeterPopped()
        {
            
        }
        #endregion
        public void AddScore(int score, Vector2 scorePosition)
        {
            AddScore(score, scorePosition, false);
        }
        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
        {
            if(_MultiplierTime > 0f)
            {
                // The x2 bonus is applied before the x10 scale. For example, 15 becomes 300 with
                // the bonus active and 150 without it.
                score *= 2;
            }
            score *= 10;
            _ScoreDisplay.AddScore(score, scorePosition, showFloatingScore);
        }
        public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale)
        {

            int index = -1;
            int multiplier = 0;
            // Three or more fish from one bubble build a combo chain; any smaller catch resets it.
            // The first combo gives index 4 and x4, the next x8, and from then on index 6 and
            // x16. The index also selects the matching sub-text shown in ScoreDisplay.
            if(fishCount >= 3)
            {
                _ComboScoreCount++;
                
                index = Math.Min(3 + _ComboScoreCount, 6);
                multiplier = (int)Math.Pow(2.0, index - 2);
            }
            else
            {
                _ComboScoreCount = 0;
            }
            if(index > -1)
            {
                // For example, a score of 5 on the second combo becomes 40 here, then 400 after
                // AddScore's scaling.
                AddScore(score * multiplier, Vector2.Zero);
                PlaySound("Combo");
                _ScoreDisplay.ActivateSubText(index);
            }

        }
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            // After time-out, hits score nothing and no fish are counted.
            if(_PollutionScoresAdded)
            {
                return 0; // no fish allowed
            }
            int scoreCount = _FishControl.CheckFishHit(bub, ref fishCount);
            if(fishCount == 0)
            {
                _ConsecutiveFishCount = 0;
            }
            else
            {
                _ConsecutiveFishCount = _ConsecutiveFishCount + fishCount;
                // Fires at 50 or more; repeats are ignored by AwardAchievement.
                if(_ConsecutiveFishCount >= AchievementFishCount)
                {
                    SaveData.Instance.AwardAchievement(AchievementNames.Sharpshooter);
                }
            }
            return scoreCount;
            
        }
        public void ChangePollutionLevel(float pollution, float timeMultiplier)
        {
            _Meter.ChangePollutionLevel(pollution, timeMultiplier);
        }
        public void SetPollutionLevel(float pollutionLevel)
        {
            _Meter.SetPollutionLevel(pollutionLevel);
        }
        public void ActivatePollution(Vector2 position, Vector2 scale)
        {
            _Pollution.ActivatePollution(position, scale);
        }

        public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse)
        {
            _Pollution.ActivatePollution(position, scale, impulse);
        }
        #endregion
        #region Scene Overridden
        public override void Update(float dt)
        {
            base.Update(dt);
            // Leaves for the menu only after both game over and the dialog closing.
            if(_GameOver && _StatsShown)
            {
                MFLoadingScene.Load(base.Manager, true, "", "", true, 0.15f, new MenuScene(base.Manager));
                return;
            }
            if(_SlowTimeTimer > 0f)
            {
                _SlowTimeTimer -= dt;
                if(_SlowTimeTimer <= 0f)
                {
                    // The slow-time bonus ends here.
                    TimeScaling = 1f;
                }
            }
            if(_MultiplierTime > 0f)
            {
                _MultiplierTime -= dt;
            }
            if(!_PollutionScoresAdded)
            {
                // Bubbles, bonus bubbles and fish freeze once time is up, while the bomb ring,
                // physics and score display keep running.
                _Bubbles.Update(dt);
                _FloatingBubbles.Update(dt);
                _FishControl.Update(dt);
            }
            _BombRing.Update(dt);
            _Physics.Update(dt);

            if(!_PollutionScoresAdded)
            {
                // Counts the displayed time down by each frame's dt.
                _TimeDisplay.AddTime(-dt);
            }

            _ScoreDisplay.Update(dt);

            // Check game over conditions
            if(!_PollutionScoresAdded && SaveData.Instance.CurrentGameTime <= 0f)
            {
                // Time-out is judged from SaveData's CurrentGameTime, and the
                // _PollutionScoresAdded guard makes this block run once.
                SaveData.Instance.AwardAchievement(AchievementNames.Terminator);
                if(!_BonusUsed)
                {
                    SaveData.Instance.AwardAchievement(AchievementNames.Loner);
                }
                // Queues the pollution bonus pops before play is frozen.
                AddPollutionLeftScore();
                _PollutionScoresAdded = true;                
            }
            if(_PollutionScoresAdded && !_GameOver && _ScoreDisplay.NoScoresLeftToAdd())
            {
                // Waits until the score display has no pending scores, so the final score includes
                // the pollution bonus.
                PollutionMeterFull();
            }
            
        }

        #endregion
        #region Hide
        /// <summary>
        /// Explicit interface members forward to the base scene's Manager and TimeScaling.
        /// </summary>
        SceneManager IGameScene.Manager
        {
            get { return base.Manager; }
        }

        float IGameScene.TimeScaling
        {
            get
            {
                return base.TimeScaling;
            }
            set
            {
                base.TimeScaling = value;
            }
        }
        #endregion
    }
}
