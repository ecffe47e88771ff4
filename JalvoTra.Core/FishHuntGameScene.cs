/*
 * Runs one fish-hunt round. Initialise builds the camera, physics with gravity and the tappable
 * bubbles, and subscribes to game events. LoadContent then picks scenery, loads resources and
 * builds the HUD, pollution parts, fish, floating bonus bubbles and score display. Each Update
 * advances these parts, counts down the score multiplier and the survival achievement, and adds
 * play time. Other game objects call back into the scene to add score, show combos, change
 * pollution and trigger bonuses. When the pollution meter fills, the score is saved and a stats
 * dialog opens; once that dialog reports it has loaded, the next Update returns to the menu.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.Physics;
using VallaTo.Common;
using VallaTo.Audio;

namespace JalvoTra.Core
{
    public class FishHuntGameScene : Scene, IGameScene
    {
        /// <summary>
        /// Seconds of doubled scoring granted by a fish-score bonus bubble; AddScore checks whether
        /// any of this time remains.
        /// </summary>
        const float ScoreMultiplierSpan = 7f;
        /// <summary>
        /// Play seconds after which Update awards the Survivor achievement, once per scene.
        /// </summary>
        const float AchievementTime = 60f;

        public FishHuntGameScene(SceneManager manager)
            : base(manager, 0f, 0f, TransitionStyle.None)
        {
        }

        public PhysicsManager2D Physics { get; private set; }

        public GravityComponent GravityComponent
        {
            get { return _GravityComponent; }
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

        /// <summary>
        /// Clears the saved fish-hunt progress before loading a fresh scene, so the new round
        /// starts from a reset score and state.
        /// </summary>
        private void EventManager_RestartGame(object sender, EventArgs e)
        {
            SaveData.Instance.ResetGame(GameType.FishHunt);
            MFLoadingScene.Load(Manager, true, "", string.Empty, new FishHuntGameScene(Manager));
        }

        /// <summary>
        /// Only a HintDialogScene finishing its load after game over counts; it marks the stats as
        /// shown so Update can leave for the menu on its next run.
        /// </summary>
        void EventManager_SceneEvent(object sender, SceneEventArgs e)
        {
            if (_GameOver && e.SceneType == typeof(HintDialogScene) &&
                e.SceneEventType == SceneEventType.LoadComplete)
            {
                _StatsShown = true;
            }
        }

        /// <summary>
        /// Removes the two handlers added in Initialise; without this the singleton EventManager
        /// keeps calling into this scene after it has been left.
        /// </summary>
        public override void UnhookEvents()
        {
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

            SaveData.Instance.CurrentGameType = GameType.FishHunt;

            // The camera bounds start 12 pixels above the screen top and are 12 pixels taller, so
            // the bottom edge stays at the screen bottom.
            Viewport viewport = new Viewport(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
            _Camera2D = new Camera2D(viewport,
                new Rectangle(0, -12, PELRIVIKGlobal.Resolution.X,
                    PELRIVIKGlobal.Resolution.Y + 12), Vector2.Zero);

            Physics = new PhysicsManager2D(null);
            // Gravity points toward positive Y, which is downward in screen coordinates.
            _GravityComponent = new GravityComponent(new Vector2(0f, 102.4f));
            Physics.AddComponent(_GravityComponent);
            _Bubbles = new InteractiveBubbles(this, BubbleInteraction.TapToExplode);
            // These subscriptions are paired with the removals in UnhookEvents.
            EventManager.Instance.RestartGame += new EventHandler<EventArgs>(EventManager_RestartGame);
            EventManager.Instance.SceneEvent += new EventHandler<SceneEventArgs>(EventManager_SceneEvent);
        }

        public override void HandleInput(InputState input)
        {
            // Back or Escape pushes a pause menu over the scene.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
                Manager.AddScene(new PauseMenuScene(Manager, false, true));

            // A tap that lands on a floating bonus bubble is used up there and is not passed to
            // the base handler, so it triggers no other input handling.
            bool bubbleHit = false;
            if (input.TapSample != null)
            {
                Vector2 tap = input.TapSample.Value.Position;

                if (_FloatingBubbles.CheckBubbleHit(tap))
                    bubbleHit = true;
            }

            if (!bubbleHit)
                base.HandleInput(input);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Scenery is shuffled before its name is read.
            GameData.Instance.ShuffleScenery();

            string sceneryName = SaveData.Instance.CurrentSceneryName();
            // The ambience track drops the last character of the scenery name; for a scenery named
            // "Reef2" the song path is "Ambient Effects\Ambience Reef".
            string songName = "Ambience " + sceneryName.Substring(0, sceneryName.Length - 1);
            AudioManager.Instance.PlaySong("Ambient Effects\\" + songName, true, this);

            // The order of these two calls sets Fonts[0] and Fonts[1], which the HUD and
            // ScoreDisplay use below.
            SceneHelper.AddFont(this, FontIDS.ScoreFont);
            SceneHelper.AddFont(this, FontIDS.MultiplierFont);

            // Night mode picks the "_Night" variant of the game-object resources.
            string resourceGroup = "Res_GameObjects" + (SaveData.Instance.IsNight() ? "_Night" : "");

            ResourceManager gameObjectRes = _Content.Load<ResourceManager>(resourceGroup);
            ResourceManager audioRes = _Content.Load<ResourceManager>("Res_GameAudio");
            AudioManager.Instance.AddSoundResources(this, audioRes);

            // Background positions are looked up by the plain scenery name, so this lookup must
            // come before "Night" is appended for the scenery resource name.
            List<ObjectPositions> bgObjectPositions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
            sceneryName += (SaveData.Instance.IsNight() ? "Night" : "");
            ResourceManager sceneryRes = _Content.Load<ResourceManager>("Scenery\\Res_" + sceneryName);

            _Scenery = new GameScenery(this, bgObjectPositions, sceneryRes, gameObjectRes);
            AddSceneObject(_Scenery);

            // The bubble controller, pollution meter and pollution component are all attached to
            // the HUD as components.
            _HUD = new HUDInterface(this, _Bubbles, gameObjectRes, Fonts[0]);
            _BubbleController = new FishHuntBubbleController(_HUD);
            _HUD.AddComponent(_BubbleController);

            _Meter = new PollutionMeter(_HUD, _Scenery);
            _HUD.AddComponent(_Meter);

            _Pollution = new PollutionComponent(_HUD);
            _HUD.AddComponent(_Pollution);

            // The bubble layer is created early because the interactive bubbles and, at the end,
            // the floating bonus bubbles are assembled into it. It is added to the scene's layers
            // after the fish and UI layers.
            SceneLayer bubbleLayer =
                SceneLayerFactory.Create2DBatchLayer(this, SamplerMode.Default, null);
            _Bubbles.Assemble(bubbleLayer, gameObjectRes, Global.MaxTimeAttackBubbles, 1.35f, true);

            AddSceneObject(_HUD);

            SceneLayer fishLayer = SceneLayerFactory.Create2DBatchLayer(this, SamplerMode.Default, null);
            _SceneLayers.Add(fishLayer);
            _FishControl = new FishHuntFishController(this, _Content, fishLayer, 3, 4.5f);

            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this,
                new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), null);

            // Integer division halves the width before it becomes a float.
            float viewCenterWidth = PELRIVIKGlobal.Resolution.X / 2;
            // The four strings are the sub-texts chosen by index in ActivateBonus and
            // ShowMultiplier: 0 for the x2 bonus, 1 for cleaning, 2 for x4 and 3 for x8.
            _ScoreDisplay =
                new ScoreDisplay(viewCenterWidth, Fonts[0], Fonts[1], uiLayer,
                    new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2),
                    "x2 Score!", "Clean Pollution!", "x4 Score!", "x8 Score!!");
            _SceneLayers.Add(uiLayer);

            // Resets the round's play time, which PollutionMeterFull reads for the stats dialog.
            SaveData.Instance.CurrentGameTime = 0f;

            _SceneLayers.Add(bubbleLayer);

            _FloatingBubbles = new FloatingBubblesController(this, 1, 30f, 1f, 2f);
            _FloatingBubbles.Assemble(gameObjectRes, bubbleLayer);
        }

        public void PlaySound(string sound)
        {
            PlaySound(sound, -1f, -2f);
        }

        public void PlaySound(string sound, float volume, float pitch)
        {
            AudioManager.Instance.PlaySound(this, sound, volume, pitch);
        }

        /// <summary>
        /// The _GameOver guard makes this run only once per round, even if the meter reports full
        /// again. Each collected bonus bubble adds 1000 to the saved score, so 3 bonuses on a score
        /// of 5200 give 8200. The dialog's load event later sets _StatsShown, which Update uses to
        /// return to the menu.
        /// </summary>
        public void PollutionMeterFull()
        {
            if (_GameOver)
                return;

            _GameOver = true;

            int score = SaveData.Instance.GetScore();

            float playTime = SaveData.Instance.CurrentGameTime;

            int fishScore = 1000;
            int fishBonus = fishScore * _FloatingBubbles.TotalBonusesCollected;
            score += fishBonus;

            SaveData.Instance.AddScore(score, true);
            SaveData.Instance.UpdateLeaderboard();

            HintDialogScene statsDialog =
                new HintDialogScene(Manager, GameType.TimeAttack, 0, true);
            Manager.AddScene(statsDialog);

            // Fish that appeared is the sum of those missed and those destroyed.
            int fishAppeared =
                _FishControl.TotalFishMissed + _FishControl.TotalFishDestroyed;
            statsDialog.SetupStatData(
                    PELRIVIKStringHelper.GetShortTimeString(playTime),
                    _FishControl.TotalFishDestroyed.ToString(),
                    fishAppeared.ToString(),
                    _BubbleController.TotalBubblesUsed.ToString(),
                    _FloatingBubbles.TotalBonusesCollected.ToString(),
                    fishScore.ToString(),
                    score.ToString());
        }

        public void PollutionMeterPopped()
        {
        }

        public void AddScore(int score, Vector2 scorePosition)
        {
            AddScore(score, scorePosition, false);
        }

        /// <summary>
        /// Scores are doubled while the multiplier timer is positive, and then every score is
        /// scaled by ten: 5 points become 100 during a multiplier and 50 otherwise.
        /// </summary>
        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
        {
            if (_MultiplierTime > 0)
                score = score * 2;

            score = score * 10;

            _ScoreDisplay.AddScore(score, scorePosition, showFloatingScore, 2f);
        }

        /// <summary>
        /// Only a hit on more than one fish earns a bonus. The first such hit adds four times the
        /// score. If the previous call was also a multi-fish hit, it adds eight times the score and
        /// awards PointBreak. A hit on one fish or none clears the streak. The bonus goes through
        /// AddScore, so a score of 30 at x4 becomes 120 and then 1200, or 2400 during a multiplier.
        /// </summary>
        public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale)
        {
            int subTextIndex = -1;
            int bonusMultiplier = 0;

            if (fishCount > 1)
            {
                subTextIndex = 2; //x4 that multiplier badboy!
                bonusMultiplier = 4;

                //If the last multiplier bubble is the current one and multiplier is greater than 1 enable achievement
                if (_ComboScoreCount == 1) 
                {
                    SaveData.Instance.AwardAchievement(AchievementNames.PointBreak);

                    subTextIndex = 3; //WOW x8!!
                    bonusMultiplier = 8;
                }

                // Marks this call as a multi-fish hit for the next call to test.
                _ComboScoreCount = 1;
            }
            else
            {
                _ComboScoreCount = 0;
            }

            if (subTextIndex > -1)
            {
                AddScore(score * bonusMultiplier, Vector2.Zero);
                if (subTextIndex > 1)
                    PlaySound("Combo");
                _ScoreDisplay.ActivateSubText(subTextIndex);
            }
        }

        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            return _FishControl.CheckFishHit(bub, ref fishCount);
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

        /// <summary>
        /// A fish-score bubble starts ScoreMultiplierSpan seconds of doubled scoring, and a
        /// clean-pollution bubble lowers the pollution level by 0.1. Other bubble types do nothing
        /// here.
        /// </summary>
        public void ActivateBonus(FloatingBubble floatingBubble)
        {
            switch (floatingBubble.BubbleObjectType)
            {
                case FloatingBubbleObjects.BubbleFishScore:
                    PlaySound("Combo");
                    _ScoreDisplay.ActivateSubText(0);
                    _MultiplierTime = ScoreMultiplierSpan;                    
                    break;
                case FloatingBubbleObjects.BubbleFishCleanPollution:
                    _ScoreDisplay.ActivateSubText(1);
                    ChangePollutionLevel(-0.1f, 1f);                    
                    break;
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // After game over the scene waits for the stats dialog's load event. It then loads the
            // menu and returns, so no game parts update during the switch.
            if (_GameOver && _StatsShown)
            {
                MFLoadingScene.Load(Manager, true, "", "", true, 0.15f, new MenuScene(Manager));
                return;
            }

            _Bubbles.Update(dt);
            _FloatingBubbles.Update(dt);
            _FishControl.Update(dt);
            // Bubble tracking is refreshed from the fish array after the fish have moved this
            // frame.
            _BubbleController.SetTracking(_FishControl.Fishes);

            Physics.Update(dt);
            _ScoreDisplay.Update(dt);

            // The timer can end slightly below zero; AddScore only tests for a positive value.
            if (_MultiplierTime > 0)
                _MultiplierTime -= dt;

            // Comparing the old and new timer catches the one frame that crosses 60 seconds. Going
            // from 59.98 to 60.01 awards the achievement, and the next frame starts at 60.01,
            // which is not below 60, so it is not awarded again.
            float lastTime = _AchievementTimer;
            _AchievementTimer += dt;

            if (lastTime < AchievementTime && _AchievementTimer >= AchievementTime)
                SaveData.Instance.AwardAchievement(AchievementNames.Survivor);

            SaveData.Instance.AddTime(dt);
        }

        #region Private Members

        /// <summary>
        /// These explicit IGameScene members expose the base scene's manager and time scaling.
        /// </summary>
        SceneManager IGameScene.Manager
        {
            get { return base.Manager; }
        }

        float IGameScene.TimeScaling
        {
            get { return base.TimeScaling; }
            set { base.TimeScaling = value; }
        }

        GravityComponent _GravityComponent;
        GameScenery _Scenery;
        InteractiveBubbles _Bubbles;

        HUDInterface _HUD;
        PollutionMeter _Meter;
        PollutionComponent _Pollution;

        FishHuntBubbleController _BubbleController;
        FishHuntFishController _FishControl;
        FloatingBubblesController _FloatingBubbles;
        ScoreDisplay _ScoreDisplay;
        /// <summary>
        /// Seconds left of doubled scoring; any positive value means the multiplier is active.
        /// </summary>
        float _MultiplierTime;

        bool _GameOver;
        /// <summary>
        /// Set by the stats dialog's load event after game over; together with _GameOver it
        /// triggers the return to the menu.
        /// </summary>
        bool _StatsShown;

        float _AchievementTimer;

        /// <summary>
        /// 1 when the previous ShowMultiplier call hit more than one fish, otherwise 0.
        /// </summary>
        int _ComboScoreCount;

        #endregion
    }
}
