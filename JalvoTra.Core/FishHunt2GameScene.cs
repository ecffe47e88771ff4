/*
 * Runs one round of the fish hunt game and then moves on to the next round, a game-over stats
 * dialog, or the main menu. Initialise builds the camera, physics and bubble input and hooks the
 * restart and scene events that UnhookEvents later removes. LoadContent builds scenery, HUDs, the
 * bubble layer, the fish controller and the score display in that order, because later parts take
 * earlier ones. Update advances fish, physics and timers and starts a round-end countdown that
 * Draw finishes. Fish and bubble callbacks feed hit and miss totals in SaveData; these carry
 * across rounds and end up in the stats dialog.
 */
using System;
using System.Collections.Generic;
using VallaTo.Common;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Physics;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Audio;
using Microsoft.Xna.Framework.Media;
using System.Xml.Linq;



namespace JalvoTra.Core
{
    public class FishHunt2GameScene : VallaTo.SceneManagement.Scene, IGameScene
    {
        /// <summary>
        /// Seconds of doubled score granted by a score bonus bubble; see ActivateBonus and
        /// AddScore.
        /// </summary>
        private const float ScoreMultiplierTime = 7.0f;
        /// <summary>
        /// Seconds of play, 240, at which the Survivor achievement is awarded. The timer starts at
        /// zero in each new scene, so only play within one round counts.
        /// </summary>
        private const float AchievementTime = 120*2;
        public VallaTo.Physics.PhysicsManager2D Physics { get; private set; }
        public Bubble[] Bubbles { get { return _Bubbles.Bubbles; } }
		public InteractiveBubbles BubbleControl { get { return _Bubbles; }}
		public VallaTo.Common.Camera2D Camera { get { return _Camera2D; } }
		public bool LoadNextLevel { get; set; }
        private InteractiveBubbles _Bubbles;
        /// <summary>
        /// Set once by GameOver; it stops the countdown in Draw and lets the stats check there run.
        /// </summary>
        private bool _GameOver = false;
        private float _MultiplierTime = 0;
        private FishHunt2FishController _FishControl;
        private FishHunt2BubbleController _BubbleController;
        /// <summary>
        /// Round-end countdown in seconds: Update sets it to 3 when the fish controller reports the
        /// round complete, and Draw counts it down.
        /// </summary>
        private float _RoundCompleteTimer = 0.0f;
		private HUDInterface _HUD;
		private PollutionMeter _Meter;
		private PollutionComponent _Pollution;
		private HUDInterface _IconHUD;
        private FishHunt2HUD _HuntHUD;
		private GameScenery _Scenery;
		private ScoreDisplay _ScoreDisplay;
		private int _ComboScoreCount = 0;
		/// <summary>
		/// Becomes true when the stats dialog is removed after game over; Draw then loads the menu.
		/// </summary>
		private bool _StatsShown = false;
		private GravityComponent _GravityComponent;
		float _AchievementTimer = 0.0f;
        /// <summary>
        /// Once set, Draw requests no further scene load, so each ending triggers exactly one load.
        /// </summary>
        bool _LevelLoaded = false;
        private int _Round;
        /// <summary>
        /// Passing true for initialise clears the hunt totals and game time for a fresh game. Later
        /// rounds pass false, so totals carry over into the final stats.
        /// </summary>
        public FishHunt2GameScene(VallaTo.SceneManagement.SceneManager manager, int round, bool initialise)
            : base(manager, 0, 0, TransitionStyle.HorizontalSlide)
        {
            _Round = round;
            if (initialise)
            {
                SaveData.Instance.FishHunt2_TotalFishHit = 0;
                SaveData.Instance.FishHunt2_TotalFishMissed = 0;
                SaveData.Instance.FishHunt2_BonusFishHit = 0;
                SaveData.Instance.FishHunt2_TotalMisses = 0;
                SaveData.Instance.CurrentGameTime = 0;
            }
        }
        private void EventManager_RestartGame(object sender, EventArgs e)
        {
            SaveData.Instance.ResetGame(GameType.FishHunt);
            // The restarted scene is round 1 with initialise true, so its totals start from zero.
            MFLoadingScene.Load(Manager, true, "", string.Empty, new FishHunt2GameScene(Manager, 1, true));
        }
        private void EventManager_SceneEvent(object sender, SceneEventArgs e)
        {
            // Only the stats dialog closing after game over counts; dialogs closed during play
            // leave _StatsShown false.
            if (_GameOver && e.SceneType == typeof(HintDialogScene) && e.SceneEventType == SceneEventType.RemoveFromManager)
            {
                _StatsShown = true;
            }
        }
        /// <summary>
        /// Runs at most once per scene. Each bonus fish hit adds 1000 to the current score, so 3
        /// bonus fish add 3000. That total goes to AddScore and the leaderboard is updated before
        /// the stats dialog opens.
        /// </summary>
        private void GameOver()
        {
            if (_GameOver)
            {
                return;
            }
            _GameOver = true;
			int score = SaveData.Instance.GetScore();
            int finalBonus = 1000;
            int totalBonus = 0;
            totalBonus += finalBonus * SaveData.Instance.FishHunt2_BonusFishHit;
            score += totalBonus;
            SaveData.Instance.AddScore(score, true);
            SaveData.Instance.UpdateLeaderboard();

            HintDialogScene statsDialog = new HintDialogScene(Manager, GameType.FishHunt, 0, true);
            Manager.AddScene(statsDialog);
            // Fish seen counts hits, misses and any fish still on screen when the game ends.
            int fishSeen = SaveData.Instance.FishHunt2_TotalFishHit + SaveData.Instance.FishHunt2_TotalFishMissed + _FishControl.ActiveFish;
            // Stat order: round as two digits (round 3 shows "03"), fish hit, fish seen, bubble
            // misses, bonus fish, bonus per fish, and final score.
            statsDialog.SetupStatData(new string[] { _Round.ToString("00"),
                                           SaveData.Instance.FishHunt2_TotalFishHit.ToString(),
                                           fishSeen.ToString(),
                                           SaveData.Instance.FishHunt2_TotalMisses.ToString(),
                                           SaveData.Instance.FishHunt2_BonusFishHit.ToString(),
                                           finalBonus.ToString(),
                                           score.ToString() });
        }
        public override void UnhookEvents()
        {
            // Removes both handlers added in Initialise; otherwise this scene would go on
            // receiving restart and scene events after being replaced.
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
            Viewport vp = new Viewport(0, 0,
                VallaTo.Common.PELRIVIKGlobal.Resolution.X, VallaTo.Common.PELRIVIKGlobal.Resolution.Y);
            // Camera bounds start 12 pixels above the screen and are 12 taller than it. MaxZoom is
            // the level TargetBubbleHeld zooms to.
            _Camera2D = new Camera2D(vp, new Rectangle(0, -12,
                VallaTo.Common.PELRIVIKGlobal.Resolution.X,
                 VallaTo.Common.PELRIVIKGlobal.Resolution.Y + 12), Vector2.Zero);
            _Camera2D.MaxZoom = 1.5f;
            Physics = new PhysicsManager2D();
            DragComponent drag = new DragComponent(1.0f, 0.75f);
            Physics.AddComponent(drag);
            // Bubbles are created here but assembled in LoadContent, once their layer and
            // resources exist.
            _Bubbles = new InteractiveBubbles(this, BubbleInteraction.TapToExplode);
            EventManager.Instance.RestartGame += EventManager_RestartGame;
            EventManager.Instance.SceneEvent += EventManager_SceneEvent;
        }
        public override void LoadContent()
        {
            base.LoadContent();
            GameData.Instance.ShuffleScenery();
            string sceneryName = SaveData.Instance.CurrentSceneryName();
            string soundScenery;
            // The ambient track name drops the scenery name's last character, so a scenery named
            // "Sea3" plays "Ambient Effects\Ambience Sea".
            soundScenery = "Ambience " + sceneryName.Substring(0, sceneryName.Length - 1);
            AudioManager.Instance.PlaySong("Ambient Effects\\" + soundScenery, true, this);
			SceneHelper.AddFont(this, FontIDS.ScoreFont);
			SceneHelper.AddFont(this, FontIDS.MultiplierFont);
            SceneHelper.AddFont(this, FontIDS.SmallDisplayFont);
            string resString = "Res_GameObjects" + (SaveData.Instance.IsNight() ? "_Night" : "");
            ResourceManager gameRes = _Content.Load<ResourceManager>(resString);
            ResourceManager audioRes = _Content.Load<ResourceManager>("Res_GameAudio");
            AudioManager.Instance.AddSoundResources(this, audioRes);
            // Background positions are looked up by the day name before "Night" is appended, so
            // only the resource name changes at night.
            List<ObjectPositions> positions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
            sceneryName += SaveData.Instance.IsNight() ? "Night" : "";
            ResourceManager sceneryRes = _Content.Load<ResourceManager>("Scenery\\Res_" + sceneryName);
            _Scenery = new GameScenery(this, positions, sceneryRes, gameRes);
            AddSceneObject(_Scenery);

            // The main HUD hosts the bubble controller, and a second HUD built on the large
            // message box resources hosts the hunt HUD that tracks fish and misses.
            _HUD = new HUDInterface(this, _Bubbles, gameRes, Fonts[0]);
            _BubbleController = new FishHunt2BubbleController(_HUD);
            _HUD.AddComponent(_BubbleController);
            ResourceManager iconRes = _Content.Load<ResourceManager>("Res_MessageBoxLarge");
            _IconHUD = new HUDInterface(this, _Bubbles, iconRes, Fonts[0]);
            _HuntHUD = new FishHunt2HUD(_IconHUD, 10, 5);
            _IconHUD.AddComponent(_HuntHUD);
            SceneLayer bubbleMGLayer = SceneLayerFactory.Create2DBatchLayer(this, SamplerMode.PointClamp, null);
            _Bubbles.Assemble(bubbleMGLayer, gameRes, Global.MaxTimeAttackBubbles, 1.35f, true);
            AddSceneObject(_HUD);
            AddSceneObject(_IconHUD);

            // Fish swim on the scenery's MG layer, so the scenery must already exist here.
            _FishControl = new FishHunt2FishController(this, _Content, _Scenery.MGLayer, 10, _Round);
            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, VallaTo.Common.PELRIVIKGlobal.Resolution.X,
                VallaTo.Common.PELRIVIKGlobal.Resolution.Y), null);
            float centreX = VallaTo.Common.PELRIVIKGlobal.Resolution.X / 2;
            // Sub-text entries are used by index: 0 for the score bonus, 1 for cleaning pollution,
            // 2 and 3 for two- and three-fish combos, and 4 for a reaction gold fish hit.
            _ScoreDisplay = new ScoreDisplay(centreX, Fonts[0], Fonts[1], uiLayer, new Vector2(PELRIVIKGlobal.Resolution.X / 2,
                PELRIVIKGlobal.Resolution.Y / 2), new string[] { "x2 Score!", "Clean Pollution!", "x4 Score!", "x8 Score!!", "Reaction Bonus!!"});
            _SceneLayers.Add(uiLayer);
            _SceneLayers.Add(bubbleMGLayer);
        }
        public override void HandleInput(InputState input)
        {
            GamePadState gamepad = GamePad.GetState(PlayerIndex.One);
            // The Back button on the first game pad or Esc pushes a pause menu over this scene
            // before normal input handling runs.
            if (gamepad.Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                Manager.AddScene(new PauseMenuScene(Manager, false, true));
            }
            base.HandleInput(input);
        }
        public override void Update(float dt)
        {
            base.Update(dt);
            _FishControl.Update(dt);
            Physics.Update(dt);
			_ScoreDisplay.Update(dt);
            // Counts the score multiplier down; AddScore doubles scores while it is above zero.
            if (_MultiplierTime > 0)
            {
                _MultiplierTime -= dt;
            }
            float lastACTime = _AchievementTimer;
            _AchievementTimer+=dt;
            // Comparing the previous and new timer values awards Survivor only on the frame the
            // timer crosses 240, not on every frame after it.
            if (lastACTime < AchievementTime && _AchievementTimer >= AchievementTime)
            {
                SaveData.Instance.AwardAchievement(AchievementNames.Survivor);
            }
            SaveData.Instance.AddTime(dt);
            // Starts the 3-second countdown when the round completes. The <= 0 check stops a
            // running countdown from being reset each frame.
            if (_FishControl.RoundComplete && _RoundCompleteTimer <= 0)
            {
                _RoundCompleteTimer = 3.0f;
            }
        }
        public override void Draw(float dt)
        {
            base.Draw(dt);
            // The round-end countdown runs in Draw, not Update, so its timing follows draw calls.
            // Once the game is over it stops, so the menu check below can run.
            if (!_LevelLoaded && !_GameOver)
            {
                // While the countdown runs, or the round is complete before it starts, Draw
                // returns here. When the countdown expires, 7 or more fish hit moves to the next
                // round with totals kept (initialise false); fewer hits end the game.
                if (_RoundCompleteTimer > 0 || _FishControl.RoundComplete)
                {
                    if (_RoundCompleteTimer > 0.0f)
                    {
                        _RoundCompleteTimer -= dt;
                        if (_RoundCompleteTimer <= 0)
                        {
                            if (_FishControl.FishHit >= 7)
                            {
                                _Round++;
                                _LevelLoaded = true;

                                    MFLoadingScene.Load(Manager, true, "Round " + _Round.ToString(), "NewLevel", new FishHunt2GameScene(Manager, _Round, false));
                            }
                            else
                            {
                                GameOver();
                            }
                        }
                    }
                    return;
                }
            }
            // After game over, waits for the stats dialog to close and then loads the menu once.
            if (!_LevelLoaded && _GameOver && _StatsShown)
            {
                _LevelLoaded = true;
                    MFLoadingScene.Load(Manager, true, "", "", true, 0.15f, new MenuScene(Manager));
			}
        }
        public void PlaySound(string sound)
        {
            PlaySound(sound, -1, -2);
        }
        public void PlaySound(string sound, float volume, float pitch)
        {
            AudioManager.Instance.PlaySound(this, sound, volume, pitch);
        }
		public void FishActivated(int count)
		{
            _HuntHUD.FishActivated(count);
		}
		public void FishDeactivated(bool hit)
		{
            _HuntHUD.FishDeactivated(hit);
            // A fish leaving without being hit adds to the missed total, which becomes part of
            // fish seen in the stats.
            if (!hit)
            {
                SaveData.Instance.FishHunt2_TotalFishMissed++;
            }
		}
        public void BubbleMissed()
        {
            // Misses count only while fish remain in the round or on screen. The game ends once
            // the hunt HUD reports that every allowed miss is used.
            if ((_FishControl.FishLeftInRound > 0 || _FishControl.ActiveFish > 0))
            {
                SaveData.Instance.FishHunt2_TotalMisses++;
                _HuntHUD.BubbleMissed();
                if (_HuntHUD.MissesUsed)
                {
                    GameOver();
                }
            }
        }
        public void TargetBubbleHeld()
        {
            // Zooms in to the scene's MaxZoom while the target is held; TargetBubbleReleased
            // cancels this and snaps back.
            Camera.SetZoomTarget(Camera.MaxZoom, 0.5f);
        }
        public void TargetBubbleReleased()
        {
            Camera.ResetZoom();
        }
		public void PollutionMeterPopped()
		{
		}
		public void PollutionMeterFull()
		{
		}
		public void AddScore(int score, Vector2 scorePosition)
		{
			AddScore(score, scorePosition, true);
		}
		public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
		{
			// Scores are doubled during a multiplier and then scaled by 10, so a base of 5 gives
			// 100 with the multiplier and 50 without.
			if (_MultiplierTime > 0)
			{
				score *= 2;
			}
			score *= 10;
            _ScoreDisplay.AddScore(score, scorePosition, showFloatingScore, 2);
		}
        public void HitGoldfish(int score, Vector2 position, bool reaction)
        {
            // Every gold fish hit counts toward the 1000-point bonus in GameOver, but only a
            // reaction hit scores now. It scores 4 times the base, so 5 becomes 200 after
            // AddScore, shown with the "Reaction Bonus!!" text.
            SaveData.Instance.FishHunt2_BonusFishHit++;
            if (reaction)
            {
                AddScore(score * 4, position, true);
                PlaySound("Combo");
                _ScoreDisplay.ActivateSubText(4);
            }
        }
		public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale)
        {
            // Only fishCount matters: one fish adds nothing, two add the score times 4 with the x4
            // text, and three or more add it times 8 with the x8 text, all scaled through
            // AddScore. A base of 3 with two fish gives 120, or 240 under a multiplier.
            // _ComboScoreCount records whether the last hit was a combo.
            int subTextType = -1;
            int multiple = 0;
				if (fishCount > 1)
				{
					subTextType = 2;
                    multiple = 4;
					if (fishCount > 2)
					{
						subTextType = 3;
                        multiple = 8;
					}
					_ComboScoreCount = 1;
				}
				else
				{
					_ComboScoreCount = 0;
				}
            if (subTextType > -1)
            {
				AddScore(score * multiple, Vector2.Zero);
                if (subTextType > 1)
                {
                    PlaySound("Combo");
                }
                _ScoreDisplay.ActivateSubText(subTextType);
            }
		}
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            return _FishControl.CheckFishHit(bub, ref fishCount);
        }
		public void ChangePollutionLevel(float pollution, float timeMultiplier)
		{
			// Fish Hunt builds no pollution meter or pollution puffs, so these calls do nothing here.
			_Meter?.ChangePollutionLevel(pollution, timeMultiplier);
		}
		public void SetPollutionLevel(float pollutionLevel)
		{
			_Meter?.SetPollutionLevel(pollutionLevel);
		}
		public void ActivatePollution(Vector2 position, Vector2 scale)
		{
			_Pollution?.ActivatePollution(position, scale);
		}
		public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse)
		{
			_Pollution?.ActivatePollution(position, scale, impulse);
		}
        public void ActivateBonus(FloatingBubble floatingBubble)
        {
            // A score bubble starts seven seconds of doubled score, a clean-pollution bubble
            // lowers pollution by 0.1, and a bomb bubble does nothing in this mode.
            switch (floatingBubble.BubbleObjectType)
            {
                case FloatingBubbleObjects.BubbleFishScore:
                    PlaySound("Combo");
                    _ScoreDisplay.ActivateSubText(0);
                    _MultiplierTime = ScoreMultiplierTime;
                    break;
                case FloatingBubbleObjects.BubbleFishCleanPollution:
                    _ScoreDisplay.ActivateSubText(1);
                    ChangePollutionLevel(-0.1f, 1f);
                    break;
                case FloatingBubbleObjects.BubbleFishBomb:
                    break;
            }
        }
        /// <summary>
        /// Explicit implementations pass the base scene's Manager and TimeScaling through to
        /// IGameScene.
        /// </summary>
        SceneManager IGameScene.Manager { get { return  Manager; } }
        float IGameScene.TimeScaling
        {
            get { return TimeScaling; }
            set { TimeScaling = value; }
        }
    }
}
