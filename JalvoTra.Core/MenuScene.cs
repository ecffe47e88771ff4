/*
 * Main menu scene. It shows scenery chosen from save data and the hour, a wheel of game-mode
 * items, and fixed buttons for audio, options, hints, info, window mode, back and exit. The camera
 * area is twice the resolution height, and the options page is reached by tracking the camera to y
 * 768. _Mode switches only when the camera reports the track finished. A tapped wheel item is
 * stored and timed; Update then runs ExecuteMenuFunction, which opens achievements or leaderboard
 * or goes through CheckContinueGame to LoadGame. Message box and camera handlers are hooked in
 * Initialise and removed in UnhookEvents.
 */
using System;
using System.Collections.Generic;
using VallaTo.Common;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using VallaTo.Audio;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Physics;

namespace JalvoTra.Core
{
    public class MenuScene : VallaTo.SceneManagement.Scene
    {
        #region Member Variables
        /// <summary>
        /// Slots 0–3 are the wheel's first four game items, slot 4 is never filled, and slots 5–12
        /// are the fixed buttons that the tap loop tests by position.
        /// </summary>
        private MenuItem[] _Menus;
        private MenuWheel _Wheel;
        /// <summary>
        /// Index where the tap loop over _Menus starts. It is set to 5 in LoadContent, even though
        /// the wheel itself gets seven items.
        /// </summary>
        private int _WheelMenusCount;

        private GameScenery _Scenery;
        private ResourceManager _UIRes;

        private GameType _GameType;

        /// <summary>
        /// _Mode is the page now shown, and _NextMode is the page the camera is moving to. Input
        /// keyed on _Mode keeps acting as the old page until the camera reports TrackFinished.
        /// </summary>
        private MenuMode _Mode;
        private MenuMode _NextMode;

        /// <summary>
        /// Non-null while a tapped wheel function waits for _FunctionTimer to run out. HandleInput
        /// skips flicks and taps in that time, so a second choice can't replace it.
        /// </summary>
        private MenuFunction? _RunMenuFunction;
        private float _FunctionTimer;
        #endregion

        #region Constructor
        public MenuScene(SceneManager manager)
            : base(manager)
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Update calls this once, when the delay ends. The pending function is cleared first, so
        /// input resumes even when the choice only opens a dialog. In trial mode, achievements and
        /// leaderboard show the purchase prompt instead; every other wheel function goes to
        /// CheckContinueGame.
        /// </summary>
        private void ExecuteMenuFunction()
        {
            MenuFunction menu = _RunMenuFunction.Value;
            _RunMenuFunction = null;

            if (menu == MenuFunction.Achievements || menu == MenuFunction.Leaderboard)
            {
                if (Global.IsTrialMode)
                {
                    FeatureNotAvailable();
                    return;
                }

                //Display Achievements / Leaderboard
                if (menu == MenuFunction.Achievements)
                {
                    MFLoadingScene.Load(Manager, true, "", "", new AchievementScene(Manager));
                }
                else if (menu == MenuFunction.Leaderboard)
                {
                    MFLoadingScene.Load(Manager, true, "", "", new LeaderboardScene(Manager));
                }
            }
            else
            {
                CheckContinueGame(menu);
            }
        }

        /// <summary>
        /// Starts a new game
        /// </summary>
        private void LoadGame()
        {
            AudioManager.Instance.FadeCurrentSong();

            string loadingMsg = "Loading...";

            Scene nextScene = null;
            // Callers run ResetGame or SetContinueVars before this, so the level read here already
            // reflects the new-game or continue choice. Only Endurance and FishHook put it in the
            // loading text.
            int level = SaveData.Instance.GetLevel(_GameType);
            switch (_GameType)
            {
                case GameType.Endurance:
                    nextScene = new EnduranceGameScene(Manager);
                    loadingMsg = "Level " + level;
                    break;

                case GameType.FishHook:
                    nextScene = new FishHookGameScene(Manager);
                    loadingMsg = "Level " + level;
                    break;

                case GameType.FishHunt:
                    nextScene = new FishHunt2GameScene(Manager, 1, true);
                    break;

                case GameType.TimeAttack:                    
                    nextScene = new TimeAttackGameScene(Manager);
                    break;

                case GameType.FishTank:
                    nextScene = new FishTankGameScene(Manager);
                    break;
            }

            // Any type without a case, including None, leaves nextScene null and is treated as an
            // error.
            if (nextScene == null)
                throw new Exception("Unrecognised game type");

            // With hints on, a hint dialog for the current type and level is passed to the loader
            // as an extra scene after the game scene.
            if (!SaveData.Instance.DontShowHints)
            {
                HintDialogScene hDialog = new HintDialogScene(Manager, _GameType, SaveData.Instance.GetLevel(_GameType));

                MFLoadingScene.Load(Manager, true, loadingMsg, string.Empty, false, 0.8f, nextScene, hDialog);
            }
            else
            {
                MFLoadingScene.Load(Manager, true, loadingMsg, string.Empty, false, 0.8f, nextScene);
            }
        }

        /// <summary>
        /// Sets _GameType, which the dialog handler and LoadGame read later, so it has to be set
        /// before the continue dialog opens. In trial mode FishHunt, TimeAttack and FishTank stop
        /// here with the purchase prompt; Endurance and FishHook stay open.
        /// </summary>
        private void CheckContinueGame(MenuFunction function)
        {
            _GameType = GameType.None;

            switch (function)
            {
                case MenuFunction.Endurance:
                    _GameType = GameType.Endurance;
                    break;

                case MenuFunction.FishHook:
                    _GameType = GameType.FishHook;
                    break;

                case MenuFunction.FishHunt:
                    if (Global.IsTrialMode)
                    {
                        FeatureNotAvailable();
                        return;
                    }
                    _GameType = GameType.FishHunt;
                    break;

                case MenuFunction.TimeAttack:
                    if (Global.IsTrialMode)
                    {
                        FeatureNotAvailable();
                        return;
                    }
                    _GameType = GameType.TimeAttack;
                    break;

                case MenuFunction.FishTank:
                    if (Global.IsTrialMode)
                    {
                        FeatureNotAvailable();
                        return;
                    }
                    _GameType = GameType.FishTank;
                    break;
            }

            // None remains only for a function with no case above.
            if (_GameType == GameType.None)
                throw new Exception("Unrecognised game type");

            MessageBoxScene continueDialog;
            bool showContinueDialog = false;

            // Continue is offered only for the level-based modes, and only when the saved level is
            // above 1. For example, a saved level of 1 skips the dialog and goes straight to reset
            // and load.
            if (_GameType == GameType.Endurance || _GameType == GameType.FishHook)
            {
                if (SaveData.Instance.GetLevel(_GameType) > 1)
                    showContinueDialog = true;
            }

            // Trial mode overrides the check above, so a trial player always starts a new game.
            if (Global.IsTrialMode)
                showContinueDialog = false;

            if (showContinueDialog)
            {
                // The ContinueGame ID routes the answer to EventManager_MessageBoxSceneEvent.
                // Option 0 there is Continue and option 1 is New Game, in the order the option
                // strings are passed.
                continueDialog = new MessageBoxScene(Manager, "Res_MessageBoxLarge", (int)MessageBoxIDS.ContinueGame, 3, "MenuFont", 0, Strings.Menu_ContinueGame, false,
                    Strings.Option_Continue, Strings.Option_NewGame);
                continueDialog.ButtonScale = new Vector2(0.8f, 0.8f);
                Manager.AddScene(continueDialog);
            }
            else
            {
                // With no dialog, the chosen type's save is reset and the game loads at once.
                SaveData.Instance.ResetGame(_GameType);
                LoadGame();
            }
        }

        /// <summary>
        /// ID 11 here is the raw value the message box handler checks for this prompt. Option 0 is
        /// Yes.
        /// </summary>
        private void FeatureNotAvailable()
        {            
            MessageBoxScene buyDialog;
            buyDialog = new MessageBoxScene(Manager, "Res_MessageBoxLarge", 11, 3, "MenuFont", 0, Strings.Misc_FeatureNotAvailable, false,
                Strings.Option_Yes, Strings.Option_No);
            Manager.AddScene(buyDialog);
        }

        private void BuyGame()
        {
        }

        /// <summary>
        /// EventManager raises this for every message box, so the ID decides which dialog answered.
        /// For ContinueGame, option 0 keeps saved progress through SetContinueVars, and any other
        /// option resets before loading.
        /// </summary>
        private void EventManager_MessageBoxSceneEvent(object sender, MessageBoxSceneEventArgs e)
        {
            if (e.MessageBoxID == (int)MessageBoxIDS.ContinueGame)
            {
                if (e.OptionSelected == 0)
                {
                    SaveData.Instance.SetContinueVars(_GameType);
                    LoadGame();
                }
                else
                {
                    SaveData.Instance.ResetGame(_GameType);
                    LoadGame();
                }
            }
            else if (e.MessageBoxID == 11)
            {
                if (e.OptionSelected == 0)
                {
                    BuyGame();
                }
            }
        }

        /// <summary>
        /// Any finished camera track commits the pending page and clears _NextMode to None.
        /// </summary>
        private void EventManager_CameraEvent(object sender, Camera2DEventArgs e)
        {
            if (e.EventType == CameraEventType.TrackFinished)
            {
                _Mode = _NextMode;
                _NextMode = MenuMode.None;
            }
        }
        #endregion

        #region SceneBase Methods

        /// <summary>
        /// Removes the same handlers Initialise adds. Otherwise the EventManager singleton would
        /// keep calling into this scene and keep it referenced.
        /// </summary>
        public override void UnhookEvents()
        {
            EventManager.Instance.MessageBoxSceneEvent -= new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
            EventManager.Instance.CameraEvent -= new EventHandler<Camera2DEventArgs>(EventManager_CameraEvent);
        }

        public override void Initialise()
        {
            base.Initialise();

            SaveData.Instance.AwardStoredAchievements();

            SaveData.Instance.CurrentGameType = GameType.None;

            Viewport viewport = new Viewport(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
            // The camera bounds span two screens vertically: the main page starts at y 0 and the
            // options page lies one screen below.
            _Camera2D = new Camera2D(viewport,
                new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y * 2), Vector2.Zero);

            EventManager.Instance.MessageBoxSceneEvent += new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
            EventManager.Instance.CameraEvent += new EventHandler<Camera2DEventArgs>(EventManager_CameraEvent);
            _Mode = MenuMode.Main;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            SceneHelper.AddFont(this, FontIDS.MenuFont, -1);

            string bgName = SaveData.Instance.CurrentSceneryName();
            DateTime now = DateTime.Now;
            int hour = now.Hour;

            // Night resources are used only from hour 18 up to midnight. Early hours count as day,
            // for example hour 5 gives the day set.
            bool isNightTime = hour >= 18;
            string gameObjectName = "Res_GameObjects" + (isNightTime ? "_Night" : "");
            ResourceManager resMan = _Content.Load<ResourceManager>(gameObjectName);

            // Positions are looked up by the base scenery name before any Night suffix is added,
            // so day and night share one layout. A name missing from the dictionary throws
            // KeyNotFoundException.
            List<ObjectPositions> positions = SceneryObjectData.Instance.LevelBGObjectPositions[bgName];

            // The suffixes differ: the object resource takes "_Night", while the scenery name
            // takes "Night" with no underscore. For example, base name X loads
            // "Scenery\\Res_XNight".
            bgName = bgName + (isNightTime ? "Night" : "");
            ResourceManager gameRes = _Content.Load<ResourceManager>("Scenery\\Res_" + bgName);

            _Scenery = new GameScenery(this, positions, gameRes, resMan);
            AddSceneObject(_Scenery);

            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this,
                new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y * 2), null);
            uiLayer.ClampCameraY = false;
            _SceneLayers.Add(uiLayer);            

            _Menus = new MenuItem[13];

            ResourceManager uiResource = _Content.Load<ResourceManager>("Res_Menu");
            TextureResource icons = uiResource.GetTextureResource("MenuIcons");

            AudioManager.Instance.AddSoundResources(this, uiResource);

            SpriteFont spriteFont = Fonts[(int)FontIDS.MenuFont];
            Vector4 scaleUpColor = new Vector4(0.8f, 1, 0.8f, 1);
            _Menus[0] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Endurance, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_Endurance);
            _Menus[1] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.FishHook, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_FishHook);
            _Menus[2] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.FishHunt, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_FishHunt);
            _Menus[3] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.TimeAttack, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_TimeAttack);

            // These four buttons sit at fixed corner positions, at y 80 on top and y 672 at the
            // bottom. The mute items start from the saved mute flags, and the Hints item below
            // starts from DontShowHints.
            _Menus[5] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.EffectsMute, new Vector2(924, 80), Vector2.One, Vector4.One, true, Strings.Menu_Effects, SaveData.Instance.MuteEffects);
            _Menus[6] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.MusicMute, new Vector2(100, 80), Vector2.One, Vector4.One, true, Strings.Menu_Music, SaveData.Instance.MuteMusic);
            _Menus[7] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Options, new Vector2(924, 672), Vector2.One, Vector4.One, true, Strings.Menu_Options);
            _Menus[8] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Exit, new Vector2(100, 672), Vector2.One, Vector4.One, true, Strings.Menu_Exit, 1.3f);
            _Menus[9] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Hints, Vector2.Zero, Vector2.One, Vector4.One, true, Strings.Menu_Hints, SaveData.Instance.DontShowHints);
            _Menus[10] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Info, Vector2.Zero, Vector2.One, Vector4.One, true, Strings.Menu_Info);
            _Menus[11] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.WindowedFullScreen, Vector2.Zero, Vector2.One, Vector4.One, true, Strings.Menu_WindowedFullScreen);
            _Menus[12] = new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Back, Vector2.Zero, Vector2.One, Vector4.One, true, Strings.Menu_Back);

            _WheelMenusCount = 5;
            // The first four wheel items are the same objects as _Menus[0..3]. FishTank,
            // Achievements and Leaderboard exist only in the wheel.
            MenuItem[] wheelMenus = new MenuItem[]{_Menus[0], _Menus[1], _Menus[2], _Menus[3],
                new MenuItem(uiLayer, spriteFont, icons, MenuFunction.FishTank, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_FishTank),
                new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Achievements, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_Achievements),
                new MenuItem(uiLayer, spriteFont, icons, MenuFunction.Leaderboard, Vector2.Zero, Vector2.One, Vector4.One, scaleUpColor, true, Strings.Menu_Leaderboards)};
            _Wheel = new MenuWheel(new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), 512, wheelMenus);

            _UIRes = _Content.Load<ResourceManager>("Res_MessageBoxLarge");            
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Escape or the pad Back button saves and exits on the main page, or sends the camera
            // back up from options. It is checked before the pending-function guard, so it still
            // works during the menu delay.
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            if (state.Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {                
                if (_Mode == MenuMode.Main)
                {
                    SaveData.Instance.SaveToFile();
                    Manager.ExitGame();
                }
                else if (_Mode == MenuMode.Options)
                {
                    _Camera2D.TrackObject(Vector2.Zero, Vector2.Zero, true);
                    _NextMode = MenuMode.Main;
                }
            }

            if (_RunMenuFunction != null)
                return;

            // Flicks turn the wheel only outside the options page, and only the sign of the
            // horizontal motion is used. For example, X = -340 gives -1. The sweep sound plays
            // only when ScrollWheel reports a move.
            if(input.FlickDelta != null && _Mode != MenuMode.Options)
            {
                int sign = Math.Sign(input.FlickDelta.Value.X);
                if (_Wheel.ScrollWheel(sign))
                {
                    AudioManager.Instance.PlaySound(this, "MenuSweep");                    
                }
            }

            if (input.TapSample != null)
            {
                Vector2 localPosition = input.TapSample.Value.Position;

                // Taps come in screen coordinates, and adding the camera position converts them to
                // layer space. For example, a tap at (100,100) with the camera at (0,768) tests
                // (100,868).
                localPosition += _Camera2D.Position;

                // A wheel hit only schedules its function; the function runs from Update after
                // Global.MenuDelayTime.
                MenuItem menu = _Wheel.MenuTapped(localPosition);
                if (menu != null)
                {
                    AudioManager.Instance.PlaySound(this, "MenuPress");
                    _RunMenuFunction = menu.Function;
                    _FunctionTimer = Global.MenuDelayTime;
                }

                // Starting at _WheelMenusCount (5) skips slots 0–3, which the wheel handles, and
                // the unfilled slot 4.
                for (int i = _WheelMenusCount; i < _Menus.Length; i++)
                {
                    if (_Menus[i].PELRIVIKMenu.PositionOverlap(localPosition))
                    {
                        AudioManager.Instance.PlaySound(this, "MenuPress");
                        switch (_Menus[i].Function)
                        {
                            case MenuFunction.MusicMute:
                                // ChangeState flips the item first. Its new SwitchState is then
                                // saved as the mute flag and applied to audio right away.
                                _Menus[i].ChangeState();
                                SaveData.Instance.MuteMusic = _Menus[i].SwitchState;
                                AudioManager.Instance.MuteMusic(SaveData.Instance.MuteMusic);
                                break;

                            case MenuFunction.EffectsMute:
                                _Menus[i].ChangeState();
                                SaveData.Instance.MuteEffects = _Menus[i].SwitchState;
                                AudioManager.Instance.MuteEffects(SaveData.Instance.MuteEffects);
                                break;

                            case MenuFunction.Options:
                                // Moves the camera one screen down. _Mode stays Main until the
                                // camera event reports the track finished.
                                _Camera2D.TrackObject(new Vector2(0, 768), Vector2.Zero, true);
                                _NextMode = MenuMode.Options;                                
                                break;

                            case MenuFunction.Hints:
                                _Menus[i].ChangeState();
                                SaveData.Instance.DontShowHints = _Menus[i].SwitchState;
                                break;

                            case MenuFunction.Calibrate:
                                Manager.AddScene(new CalibratePhoneScene(Manager));
                                break;

                            case MenuFunction.Info:
                                Manager.AddScene(new CreditScene2(Manager));
                                break;

                            case MenuFunction.WindowedFullScreen:
                                Manager.GraphicsManager.ToggleFullScreen();
                                break;

                            case MenuFunction.BuyFullGame:
                                BuyGame();
                                break;

                            // Back acts only on the options page, and Exit below acts only on the
                            // main page, so the same tap does nothing on the other page.
                            case MenuFunction.Back:
                                if (_Mode == MenuMode.Options)
                                {
                                    _Camera2D.TrackObject(Vector2.Zero, Vector2.Zero, true);
                                    _NextMode = MenuMode.Main;
                                }
                                break;

                            case MenuFunction.Exit:
                                if (_Mode == MenuMode.Main)
                                {
                                    SaveData.Instance.SaveToFile();
                                    Manager.ExitGame();
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override void Update(float dt)
	    {
		    base.Update(dt);

            _Wheel.Update(dt);
            // The timer is above zero only after a wheel tap. It is not refilled until the next
            // tap, so the function runs once. For example, a delay of 0.5 with dt 0.25 reaches 0
            // and runs on the second Update.
            if (_FunctionTimer > 0)
            {
                _FunctionTimer -= dt;
                if (_FunctionTimer <= 0)
                    ExecuteMenuFunction();

            }
	    }
        #endregion
    }
}
