/*
 * Shows the pause overlay: a top row of Resume, optional Restart and Exit, and a bottom row of
 * effects mute, music mute and optional Calibrate, all drawn as icon menu items on one UI layer.
 * LoadContent builds the items, and HandleInput hit-tests each tap against them. Resume and the
 * Back/Esc key close the scene, the mute items toggle and save audio settings at once, and Restart
 * and Exit open a Yes/No message box. The answer to that box comes back later through the shared
 * EventManager, whose handler is subscribed in Initialise and removed in UnhookEvents.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using VallaTo.Audio;

namespace JalvoTra.Core
{
    /// <summary>
    /// PauseMenuScene.
    /// </summary>
    public class PauseMenuScene : Scene
    {
        /// <summary>
        /// Set by the constructor and read only in LoadContent, so changing them after content is
        /// loaded does not add or remove items.
        /// </summary>
        private bool _IncludeCalibrate;
        private bool _IncludeRestart;

        /// <summary>
        /// Holds every item in creation order; HandleInput tests taps against all of them.
        /// </summary>
        MenuItem[] _Menus;

        public PauseMenuScene(SceneManager manager, bool includeCalibrate, bool includeRestart)
            : base(manager, 0, 0, TransitionStyle.None)
        {
            _IncludeCalibrate = includeCalibrate;
            _IncludeRestart = includeRestart;

            // Base-scene settings: the 0.4 darken amount is handed to the base class together with
            // both flags.
            base.ExclusiveUpdate = true;
            base.DarkenLowerScenes = true;
            base.DarkenLowerScenesAmount = 0.4f;
        }

        #region Events

        /// <summary>
        /// Gets every message box event raised through the EventManager singleton, so it acts only
        /// on the two IDs this scene uses. Option 0 is the first option passed to the box,
        /// Strings.Option_Yes, so only a Yes answer takes effect.
        /// </summary>
        private void EventManager_MessageBoxSceneEvent(object sender, MessageBoxSceneEventArgs e)
        {
            // Exit game
            if (e.MessageBoxID == (int)MessageBoxIDS.QuitAndLoseProgress)
            {
                if (e.OptionSelected == 0)
                {
                    // Confirmed quit: a loading scene is started with a new MenuScene.
                    MFLoadingScene.Load(this.Manager, true, "", "", new MenuScene(this.Manager));
                }
            }

            if (e.MessageBoxID == (int)MessageBoxIDS.RestartAndLoseProgress)
            {
                if (e.OptionSelected == 0)
                {
                    // Confirmed restart: the scene raises the restart event and leaves the restart
                    // itself to whatever handles OnRestartGame.
                    EventManager.Instance.OnRestartGame(EventArgs.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes the subscription added in Initialise; until this runs, the singleton's event
        /// keeps a reference to this scene and keeps calling its handler.
        /// </summary>
        public override void UnhookEvents()
        {
            EventManager.Instance.MessageBoxSceneEvent -= new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
        }

        public override void Initialise()
        {
            base.Initialise();

            // Subscribed here so that answers from the message boxes opened in HandleInput reach
            // this scene.
            EventManager.Instance.MessageBoxSceneEvent += new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            SceneHelper.AddFont(this, FontIDS.MenuFont);

            #region Create Components

            // The icon regions and the sounds both come from the Res_PauseMenu resource.
            // Registering its sounds with the AudioManager lets HandleInput play "MenuPress" for
            // this scene.
            ResourceManager components = _Content.Load<ResourceManager>("Res_PauseMenu");
            TextureResource iconRes = components.GetTextureResource("PauseIcons");

            AudioManager.Instance.AddSoundResources(this, components);

            #endregion

            #region Calculate Menu Positions

            // The Resume icon's height sets the row offset: the top row is centred one icon height
            // above the middle of the screen and the bottom row one icon height below it.
            float menuLineHeight = iconRes.Regions["Resume"].Region.Height;

            float menuSpacingAbove = PELRIVIKGlobal.Resolution.Y / 2 - menuLineHeight;
            float menuSpacingBelow = PELRIVIKGlobal.Resolution.Y / 2 + menuLineHeight;
            
            // The top row has at most three items, but the count starts at 4 so that items sit at
            // multiples of X / 4. With Restart, Resume, Restart and Exit land at 1/4, 2/4 and 3/4
            // of the width. Without it the divisor is 3, and Resume and Exit land at 1/3 and 2/3.
            int numMenusAbove = 4; // resume, exit, efx mute, music mute
            if (!_IncludeRestart)
                numMenusAbove -= 1;

            // The bottom row count also starts at 4 and drops to 3 without calibrate. The spacing
            // is then X / 3, placing effects and music at 1/3 and 2/3 of the width; with calibrate
            // it is X / 4, placing effects, music and calibrate at 1/4, 2/4 and 3/4.
            int numMenusBelow = 4; // calibrate
            if (!_IncludeCalibrate)
                numMenusBelow -= 1;

            float xSpacingAbove = PELRIVIKGlobal.Resolution.X / numMenusAbove;
            float xSpacingBelow = PELRIVIKGlobal.Resolution.X / numMenusBelow;

            Vector2 textScale = new Vector2(0.8f, 0.8f);

            float textBoundaryScale = 1.5f;

            #endregion

            // Create a single batch layer.
            SceneLayer uiLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));

            #region Create Main Screen Menu Items

            // Each row count is one more than the items in that row, so subtracting 2 gives the
            // array size. With both options: 4 + 4 - 2 = 6. With neither: 3 + 3 - 2 = 4, for
            // Resume, Exit, effects and music.
            int menuCount = numMenusAbove + numMenusBelow - 2;

            _Menus = new MenuItem[menuCount];

            int menuIndex = 0;

            // Resume
            _Menus[menuIndex] = new MenuItem(uiLayer, Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.Resume, new Vector2(xSpacingAbove, menuSpacingAbove), textScale, Vector4.One, true, Strings.Menu_Resume, textBoundaryScale);
            // Every item gets the same three setup calls after construction: the text scale, the
            // menu object's scale reset to one, and bottom-aligned text.
            _Menus[menuIndex].SetTextScale(textScale);
            _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
            _Menus[menuIndex].AlignTextBottom();
            menuIndex++;

            // xPos carries the top-row slot forward, so Exit takes slot 2 when Restart is left out
            // and slot 3 when it is included.
            float xPos = xSpacingAbove * 2;

            if (_IncludeRestart)
            {
                // Restart level
                _Menus[menuIndex] = new MenuItem(uiLayer, Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.Restart, new Vector2(xPos, menuSpacingAbove), textScale, Vector4.One, true, Strings.Menu_Restart, textBoundaryScale);
                _Menus[menuIndex].SetTextScale(textScale);
                _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
                _Menus[menuIndex].AlignTextBottom();

                xPos += xSpacingAbove;
                menuIndex++;
            }

            // Exit
            _Menus[menuIndex] = new MenuItem(uiLayer, Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.Exit, new Vector2(xPos, menuSpacingAbove), textScale, Vector4.One, true, Strings.Menu_Exit, textBoundaryScale);
            _Menus[menuIndex].SetTextScale(textScale);
            _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
            _Menus[menuIndex].AlignTextBottom();
            menuIndex++;

            // Effects mute
            _Menus[menuIndex] = new MenuItem(uiLayer, Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.EffectsMute,
                                                                new Vector2(xSpacingBelow, menuSpacingBelow),
                                                                textScale,
                                                                Vector4.One, true, Strings.Menu_Effects, SaveData.Instance.MuteEffects, textBoundaryScale);

            _Menus[menuIndex].SetTextScale(textScale);
            _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
            _Menus[menuIndex].AlignTextBottom();
            menuIndex++;

            // Music mute
            _Menus[menuIndex] = new MenuItem(uiLayer,
                                                                Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.MusicMute,
                                                                new Vector2(xSpacingBelow * 2, menuSpacingBelow),
                                                                textScale,
                                                                Vector4.One, true, Strings.Menu_Music, SaveData.Instance.MuteMusic, textBoundaryScale);

            _Menus[menuIndex].SetTextScale(textScale);
            _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
            _Menus[menuIndex].AlignTextBottom();
            menuIndex++;

            // Calibrate Phone
            if (_IncludeCalibrate)
            {
                // Calibrate fills the last array slot, so menuIndex is not advanced afterwards.
                _Menus[menuIndex] = new MenuItem(uiLayer, Fonts[(int)FontIDS.MenuFont], iconRes, MenuFunction.Calibrate, new Vector2(xSpacingBelow * 3, menuSpacingBelow), textScale, Vector4.One, true, Strings.Menu_Calibrate, textBoundaryScale);
                _Menus[menuIndex].SetTextScale(textScale);
                _Menus[menuIndex].PELRIVIKMenu.Transform2D.Scale = Vector2.One;
                _Menus[menuIndex].AlignTextBottom();
            }

            #endregion           

            // The layer joins the scene only after all items have been added to it.
            _SceneLayers.Add(uiLayer);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // The Back button and Esc behave like the Resume item.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                ExitScene();
            }

            if (input.TapSample != null)
            {
                Vector2 tapPosition = input.TapSample.Value.Position;

                // Every item under the tap is handled. The press sound plays before the switch, so
                // it plays for every function.
                for (int i = 0; i < _Menus.Length; i++)
                {
                    if (_Menus[i].PELRIVIKMenu.PositionOverlap(tapPosition))
                    {
                        MessageBoxScene messageBox = null;
                       
                        AudioManager.Instance.PlaySound(this, "MenuPress");

                        switch (_Menus[i].Function)
                        {
                            case MenuFunction.Resume:
                                ExitScene();
                                break;
                            case MenuFunction.Restart:
                                // The box is created with RestartAndLoseProgress as its ID, Yes
                                // first and No second, which is what the event handler checks for.
                                messageBox = new MessageBoxScene(this.Manager,
                                                                             "Res_MessageBoxSmall",
                                                                             (int)MessageBoxIDS.RestartAndLoseProgress,
                                                                             3,
                                                                             "MenuFont", -1,
                                                                             Strings.Misc_ConfirmRestart,
                                                                             false,
                                                                             Strings.Option_Yes,
                                                                             Strings.Option_No);

                                messageBox.ButtonScale = new Vector2(0.65f, 0.65f);

                                base.Manager.AddScene(messageBox);
                                break;
                            case MenuFunction.Exit:
                                string exitString = Strings.Misc_ConfirmExit;

                                // The FishTank game type gets its own confirmation text; the rest
                                // of the exit flow is the same.
                                if (SaveData.Instance.CurrentGameType == GameType.FishTank)
                                {
                                    exitString = Strings.Misc_ConfirmExitFishTank;
                                }

                                messageBox = new MessageBoxScene(Manager,
                                                                "Res_MessageBoxSmall", 
                                                                (int)MessageBoxIDS.QuitAndLoseProgress, 
                                                                3,
                                                                "MenuFont", -1, 
                                                                exitString, 
                                                                false,
                                                                Strings.Option_Yes, 
                                                                Strings.Option_No);

                                 messageBox.ButtonScale = new Vector2(0.65f, 0.65f);

                                base.Manager.AddScene(messageBox);
                                break;  
                            case MenuFunction.MusicMute:
                                // ChangeState flips the item's switch. Its new SwitchState is then
                                // written to SaveData and passed to the AudioManager, so the icon,
                                // the saved setting and the playing audio match.
                                _Menus[i].ChangeState();
                                SaveData.Instance.MuteMusic = _Menus[i].SwitchState;
                                AudioManager.Instance.MuteMusic(SaveData.Instance.MuteMusic);
                                break;
                            case MenuFunction.EffectsMute:
                                _Menus[i].ChangeState();
                                SaveData.Instance.MuteEffects = _Menus[i].SwitchState;
                                AudioManager.Instance.MuteEffects(SaveData.Instance.MuteEffects);
                                break;
                            case MenuFunction.Calibrate:
                                // Calibration opens as a new scene on top, and this pause scene
                                // stays open under it.
                                base.Manager.AddScene(new CalibratePhoneScene(Manager));
                                break;
                        }
                    }
                }
            }
        }
    }
}
