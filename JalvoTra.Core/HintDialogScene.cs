/*
 * Shows a modal dialog of hint or stat pages read from data files, with Previous, OK and Next
 * buttons. Initialise creates a separate content manager for the data. LoadContent picks the
 * dialog list for the game type and level, builds a list of panels for each page inside a bordered
 * area, adds the buttons and shows page 0. HandleInput changes pages straight away but only queues
 * the OK action through _RunMenuFunction and _FunctionTimer; Draw counts the timer down and then
 * calls ExecuteFunction. SetupStatData fills placeholders on the first page and needs the panels
 * that LoadContent builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework.Content;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;
using VallaTo.Audio;
using VallaTo.Common;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace JalvoTra.Core
{
    public class HintDialogScene : Scene
    {
        // Data
        private ContentManager _DataContent;
        /// <summary>
        /// Set at construction and read in LoadContent to choose the data file and the dialogs.
        /// </summary>
        private GameType _GameType;
        private int _Level;
        /// <summary>
        /// True selects the StatData file and GetStatDialog instead of the hint dialogs, and moves
        /// the OK button to the centre.
        /// </summary>
        private bool _StatScreen;
        /// <summary>
        /// Pages to show, in order; the page index wraps over this list.
        /// </summary>
        private List<DialogDefinition> _Dialogs;
        /// <summary>
        /// Screen bounds of the border sprite; panels are built inside it and buttons are placed at
        /// fractions of its width and height.
        /// </summary>
        private Rectangle _DialogArea;
        /// <summary>
        /// One panel list per page, in the same order and with the same count as _Dialogs; only the
        /// list at _DialogIndex is enabled.
        /// </summary>
        private List<DialogPanel>[] _Panels;
        private int _DialogIndex;
        private PELRIVIKObject _PrevButton;
        private PELRIVIKObject _NextButton;
        private PELRIVIKObject _OKButton;
        private PELRIVIKObject _LeaderboardButton;
        /// <summary>
        /// Pending action chosen by a tap: 0 exits, 1 opens the leaderboard, and null means nothing
        /// is pending. Taps are ignored while it is set.
        /// </summary>
        private int? _RunMenuFunction;
        /// <summary>
        /// Delay before the pending action runs; it is decremented in Draw.
        /// </summary>
        private float _FunctionTimer;

        /// <summary>
        /// Base scale of every button sprite and the start of its scale animation.
        /// </summary>
        private Vector2 ButtonScale = new Vector2(0.8f, 0.8f);
        private Vector4 SelectedButtonColour = new Vector4(0.3f, 1.0f, 0.4f, 1f);

        // Constructor
        public HintDialogScene(SceneManager manager, GameType gameType, int level)
            :this(manager, gameType, level, false)
        { }
        public HintDialogScene(SceneManager manager, GameType gameType, int level, bool statScreen)
            : base(manager)
        {
            _GameType = gameType;
            _Level = level;
            _StatScreen = statScreen;

            ExclusiveUpdate = true;
        }

        /// <summary>
        /// Passed to GetDialogs in LoadContent, so it has to be set before the scene loads; stat
        /// screens do not use it.
        /// </summary>
        public bool SpecificLevelOnly { get; set; }


        private void CreateButtons(ResourceManager res)
        {
            TextureResource texBackButton = res.GetTextureResource("ButtonBack");

            SceneLayer layer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));
            // The three buttons sit at 15%, 50% and 85% of the dialog width: the first is 15% in
            // and each step is half of 70%, which is 35%. For a 1000-wide area with Left 100 that
            // gives x = 250, 600 and 950, all at 88% of the height.
            float widthTotal = _DialogArea.Width * 0.7f;
            float offset = widthTotal / 2;
            float x = _DialogArea.Left + _DialogArea.Width * 0.15f;
            float y = _DialogArea.Top + _DialogArea.Height * 0.88f;
            _PrevButton = CreateButton(texBackButton, new Vector2(x, y), Strings.Option_Previous);
            x += offset;
            _OKButton = CreateButton(texBackButton, new Vector2(x, y), Strings.Misc_OK, new Vector4(1.0f, 1.0f, 0.4f, 1f));
            x += offset;
            _NextButton = CreateButton(texBackButton, new Vector2(x, y), Strings.Option_Next);
            layer.AddObjects(_PrevButton, _OKButton, _NextButton);

            // On stat screens OK is set to Left plus half the width, the same x that the default
            // layout gives it.
            if (_StatScreen == true)
            {
                widthTotal = _DialogArea.Width;
                offset = widthTotal /2;
                _OKButton.Transform2D.Position = new Vector2(_DialogArea.Left + offset, y);
            }

            // This layer is added after the panel layer from LoadContent, so it comes later in
            // _SceneLayers.
            _SceneLayers.Add(layer);
        }
        private PELRIVIKObject CreateButton(TextureResource tex, Vector2 pos, string text)
        {
            return CreateButton(tex, pos, text, Vector4.One);
        }
        /// <summary>
        /// The text is also used as the object name, and the label is named Text_ plus the same
        /// text, so buttons with equal text get equal names.
        /// </summary>
        private PELRIVIKObject CreateButton(TextureResource tex, Vector2 pos, string text, Vector4 color)
        {
            PELRIVIKObject button = PELRIVIKObjectFactory.Create2DAnimatedSprite(
                text,
                tex,
                "Button",
                pos,
                0f,
                ButtonScale
            );
            TransformController2D transformController = new TransformController2D(button);
            transformController.SetScaleTransform(ButtonScale, Vector2.One, 0.5f, true, true, false);

            PELRIVIKObject linkedText = PELRIVIKObjectFactory.CreateLinkedTextSprite(
                "Text_" + text,
                Fonts[(int)FontIDS.MenuFont],
                Vector2.Zero,
                0f,
                new Vector2(0.5f, 0.5f),
                new Vector2(0.8f, 0.8f),
                color,
                text
            );
            linkedText.SpriteText.ShadowOffset = new Vector2(-3f, 3f);
            linkedText.SpriteText.ShadowColor = new Vector4(0.04f, 0.04f, 0.04f, 0.5f);
            // HandleInput animates LinkedObjects[0], so the label has to be the first linked
            // object.
            button.AddLinkedObject(linkedText);
            // Not read again here; HandleInput reaches this controller as
            // LinkedObjects[0].TransformController2D for the press animation.
            transformController = new TransformController2D(linkedText);

            return button;
        }

        private void DisplayHintDialog(int moveDirection)
        {
            // Hides the current page before the index changes, because SwitchPanelsState acts on
            // the page at _DialogIndex.
            SwitchPanelsState(false);
            _DialogIndex += moveDirection;

            // Wraps around: with 3 pages, moving +1 from index 2 gives 3, which becomes 0, and
            // moving -1 from 0 gives -1, which becomes 2.
            if (_DialogIndex >= _Dialogs.Count)
            {
                _DialogIndex = 0; // Start again if reach the end
            }
            else if (_DialogIndex < 0)
            {
                _DialogIndex = _Dialogs.Count - 1; // Go to end again if reach he start
            }

            // Prev and Next are disabled on the first and last page, and HandleInput only reacts
            // to enabled buttons, so taps do not wrap the index. With one page both buttons stay
            // disabled.
            _PrevButton.Enabled = (_DialogIndex > 0);
            _NextButton.Enabled = (_DialogIndex < _Dialogs.Count - 1);

            SwitchPanelsState(true);
        }
        private void SwitchPanelsState(bool enabled)
        {
            for (int i = 0; i < _Panels[_DialogIndex].Count; i++)
            {
                if (enabled == true)
                    _Panels[_DialogIndex][i].Enable();
                else
                    _Panels[_DialogIndex][i].Disable();
            }
        }
        /// <summary>
        /// Reads _RunMenuFunction.Value, so it may only run while an action is pending; Draw calls
        /// it only when the timer set together with the action runs out.
        /// </summary>
        private void ExecuteFunction()
        {
            if (_RunMenuFunction.Value == 0)
            {
                ExitScene();
            }
            else if (_RunMenuFunction.Value == 1)
            {
                MFLoadingScene.Load(Manager, true, null, null, true, 0.15f, new LeaderboardScene(Manager));
            }

            // Clearing the action lets HandleInput accept taps again.
            _RunMenuFunction = null;
        }
        public override void UnhookEvents()
        {
        }
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Back or Escape exits at once, before the pending-action check, so it works even
            // while an OK press is waiting.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed || input.EscPressed == true)
            {
                ExitScene();
            }

            // Once an action is pending, further taps are dropped until ExecuteFunction clears it.
            if (_RunMenuFunction != null)
                return;

            Vector2 pos;
            if (input.TapSample != null)
            {
                pos = input.TapSample.Value.Position;
                // Each button is tested on its own against the same tap; a press plays a sound and
                // animates the label's colour and scale over half the menu delay.
                if (_PrevButton.Enabled == true && _PrevButton.PositionOverlap(pos))
                {
                    AudioManager.Instance.PlaySound(this, "MenuPress");
                    _PrevButton.LinkedObjects[0].TransformController2D.SetColourTransform(SelectedButtonColour, Global.MenuDelayTime / 2, true, false, true);
                    _PrevButton.LinkedObjects[0].TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), Global.MenuDelayTime / 2, true);
                    // Page changes happen at once and do not go through the delayed-action path.
                    DisplayHintDialog(-1);
                }
                if (_NextButton.Enabled == true && _NextButton.PositionOverlap(pos))
                {
                    AudioManager.Instance.PlaySound(this, "MenuPress");
                    _NextButton.LinkedObjects[0].TransformController2D.SetColourTransform(SelectedButtonColour, Global.MenuDelayTime / 2, true, false, true);
                    _NextButton.LinkedObjects[0].TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), Global.MenuDelayTime / 2, true);
                    DisplayHintDialog(1);
                }
                if (_OKButton.PositionOverlap(pos))
                {
                    AudioManager.Instance.PlaySound(this, "MenuPress");
                    _OKButton.LinkedObjects[0].TransformController2D.SetColourTransform(SelectedButtonColour, Global.MenuDelayTime / 2, true, false, true);
                    _OKButton.LinkedObjects[0].TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), Global.MenuDelayTime / 2, true);
                    // OK only records the action; the exit runs when Draw has counted
                    // _FunctionTimer down from MenuDelayTime, after the press animation, which
                    // lasts half that time.
                    _RunMenuFunction = 0;
                    _FunctionTimer = Global.MenuDelayTime;
                }
                // Checked for null before use; a tap on it queues action 1, the leaderboard.
                if (_LeaderboardButton != null && _LeaderboardButton.PositionOverlap(pos))
                {
                    AudioManager.Instance.PlaySound(this, "MenuPress");
                    _LeaderboardButton.LinkedObjects[0].TransformController2D.SetColourTransform(SelectedButtonColour, Global.MenuDelayTime / 2, true, false, true);
                    _OKButton.LinkedObjects[0].TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), Global.MenuDelayTime / 2, true);
                    _RunMenuFunction = 1;
                    _FunctionTimer = Global.MenuDelayTime;
                }
            }
        }


        /// <summary>
        /// Replaces {0}, {1} and so on in every text object of the first page with the given
        /// strings, in order. For the replacements "12" and "3", the text "Score {0} of {1}"
        /// becomes "Score 12 of 3". Only page 0 is touched, and _Panels has to be built first.
        /// </summary>
        public void SetupStatData(params string[] replacements)
        {
            for (int i = 0; i < _Panels[0].Count; i++)
            { 
                // Panels without text objects are skipped.
                if (_Panels[0][i].TextObjects != null)
                {
                    for (int j = 0; j < _Panels[0][i].TextObjects.Length; j++)
                    {
                        for (int k = 0; k < replacements.Length; k++)
                            _Panels[0][i].TextObjects[j].SpriteText.Text = _Panels[0][i].TextObjects[j].SpriteText.Text.Replace("{" + k.ToString() +  "}", replacements[k]);
                    }
                }
            }
        }

        // Override methods
        public override void Initialise()
        {
            base.Initialise();

            // A separate content manager with its own root holds the dialog data, apart from the
            // scene's _Content, which loads the message box resources.
            _DataContent = new ContentManager(Manager.Game.Services);
            _DataContent.RootDirectory = "JalvoTraDataContent";
        }
        public override void LoadContent()
        {
            base.LoadContent();

            // Create each of the lines of the dialog
            string fileName = "DialogData_" + _GameType.ToString();

            if (_StatScreen == true)
            {
                fileName = "StatData_" + _GameType.ToString();
            }

            DialogData data = _DataContent.Load<DialogData>(fileName);

            if (_StatScreen == true)
            {
                _Dialogs = data.GetStatDialog(_GameType);
            }
            else
            {
                _Dialogs = data.GetDialogs(_GameType, _Level, SpecificLevelOnly);
            }

            // With no pages the scene exits and returns before any layer, panel or button is
            // built.
            if (_Dialogs.Count == 0)
            {
                ExitScene();
                return;
            }

            SceneHelper.AddFont(this, FontIDS.MenuFont);
            SceneLayer layer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));

            ResourceManager messageboxRes = _Content.Load<ResourceManager>("Res_MessageBoxLarge");
            AudioManager.Instance.AddSoundResources(this, messageboxRes);

            TextureResource borderTexture = messageboxRes.GetTextureResource("MessageBorder");

            PELRIVIKObject borderSprite = PELRIVIKObjectFactory.Create2DSprite(
                "HintScenePlate",
                borderTexture,
                "Border",
                new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2),
                0f,
                Vector2.One
            );
            layer.AddObject(borderSprite);
            // The PositionBounds of the centred border becomes the area that all panels and
            // buttons are laid out in.
            _DialogArea = borderSprite.BoundingShape.PositionBounds;

            _Panels = new List<DialogPanel>[_Dialogs.Count];

            for (int i = 0; i < _Dialogs.Count; i++)
            {
                _Panels[i] = new List<DialogPanel>();

                for (int j = 0; j < _Dialogs[i].Panels.Count; j++)
                {
                    DialogPanelDefinition panelDefinition = _Dialogs[i].Panels[j];
                    DialogPanel panel = new DialogPanel(
                        Manager.GraphicsDevice,
                        Fonts[(int)FontIDS.MenuFont],
                        _DialogArea,
                        panelDefinition,
                        messageboxRes,
                        layer
                    );
                    // Every panel starts hidden; DisplayHintDialog(0) later shows those of page 0.
                    panel.Disable();

                    _Panels[i].Add(panel);
                }
            }

            _SceneLayers.Add(layer);
            // The buttons need _DialogArea, so they are built after the border.
            CreateButtons(messageboxRes);
            // A move of 0 keeps index 0, shows its panels and sets the Prev and Next states.
            DisplayHintDialog(0);
        }
        public override void Draw(float dt)
        {
            base.Draw(dt);

            // The pending-action delay counts down here in Draw, so it advances with drawn frames.
            if (_FunctionTimer > 0.0f)
            {
                _FunctionTimer -= dt;
                if (_FunctionTimer <= 0.0f)
                {
                    ExecuteFunction();
                }
            }
        }
    }
}
