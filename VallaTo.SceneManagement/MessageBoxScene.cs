/*
 * Shows a centred message panel with one tappable button per option string, then reports which
 * button was tapped through EventManager.Instance.OnMessageBoxSceneEvent and exits. LoadContent
 * loads the font and UI resources, places the border plate, derives a message area and a button
 * area from the plate's bounds, and then builds the text and buttons into one UI layer. A tap in
 * HandleInput records the option index, plays a press animation and starts a half-second timer.
 * Update counts that timer down and calls ExecuteOption, which raises the event with this box's ID
 * and the chosen index.
 */
using System;
using System.Linq;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Audio;
using VallaTo.ResourceComponent;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A scene for dispaying an alert box like message with a number of options to choose from
    /// </summary>
    public class MessageBoxScene : Scene
    {
        #region Properties            

        /// <summary>
        /// Used only when no ResourceManager was passed in; the ResourceManager constructor sets it
        /// to an empty string and supplies _Res directly.
        /// </summary>
        private string _UIResFile;
        private ResourceManager _Res;
        private int _MessageBoxID;

        private int _FontID;
        private string _FontName;
        private int _Spacing;
        private string _Message;

        private bool _BulletPoints;

        private string[] _OptionText;
        private int _OptionCount;
        private PELRIVIKObject[] _Options;

        private Rectangle _MessageArea;
        private Rectangle _ButtonArea;
        /// <summary>
        /// CreateOptions reads this during LoadContent, which SceneManager.AddScene runs straight
        /// away, so the scale must be set before the scene is added.
        /// </summary>
        Vector2 _ButtonScale = Vector2.One;
        /// <summary>
        /// The scale to apply to button text.
        /// </summary>
        public Vector2 ButtonScale
        {
            set { _ButtonScale = value;  }
        }

        SceneLayer _Layer;

        MessageBoxSceneEventArgs _EventArgs;

        SpriteFont _Font;
        /// <summary>
        /// Null means no option is pending; it is set on a tap and cleared again once ExecuteOption
        /// has raised the event.
        /// </summary>
        int? _OptionSelected;
        /// <summary>
        /// Seconds left before a pending option executes, giving the 0.25 s press animation time to
        /// play.
        /// </summary>
        float _OptionTimer;
        Vector4 SelectedButtonColour = new Vector4(0.3f, 1, 0.4f, 1);

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates the MessageBoxScene
        /// </summary>
        /// <param name="manager">SceneManager</param>
        /// <param name="uiResFile">Local name (without file ext name) for the uires file, must not be nullL EG "UIRes"</param>
        /// <param name="messageBoxID">Message box identifier</param>
        /// <param name="fontID">Font type ID</param>
        /// <param name="fontName">Local file name of the SpriteFont to use, EG "MessageFont"</param>
        /// <param name="spacing">Font spacing</param>
        /// <param name="message">Message to display</param>
        /// <param name="bulletPoints">Include bullet points at the beggining of the message, '•'</param>
        /// <param name="optionsText">Available options</param>
        public MessageBoxScene(SceneManager manager, string uiResFile, int messageBoxID, int fontID, string fontName, int spacing, string message, bool bulletPoints, params string[] optionsText)
            : base(manager, 0, 0, TransitionStyle.Fade)
        {
            _UIResFile = uiResFile;
            _MessageBoxID = messageBoxID;
            _FontID = fontID;
            _FontName = fontName;
            _Spacing = spacing;
            _Message = message;
            _BulletPoints = bulletPoints;
            _OptionText = optionsText;
            // The array length fixes the button count; an empty array gives a box with no buttons
            // that can only be closed with Back or Esc.
            _OptionCount = optionsText.Length;

            _EventArgs = new MessageBoxSceneEventArgs();

            // SceneManager stops updating every scene below this one, so the game underneath
            // pauses while the box is up.
            ExclusiveUpdate = true;
        }

        /// <summary>
        /// Creates the MessageBoxScene
        /// </summary>
        /// <param name="manager">SceneManager</param>
        /// <param name="uiRes">ResourceManager on which to get UI resources</param>        
        /// <param name="messageBoxID">Message box identifier</param>
        /// <param name="fontID">Font type ID</param>
        /// <param name="fontName">Local file name of the SpriteFont to use, EG "MessageFont"</param>
        /// <param name="spacing">Font spacing</param>
        /// <param name="message">Message to display</param>
        /// <param name="bulletPoints">Include bullet points at the beggining of the message, '•'</param>
        /// <param name="optionsText">Available options</param>
        public MessageBoxScene(SceneManager manager, ResourceManager uiRes, int messageBoxID, int fontID, string fontName, int spacing, string message, bool bulletPoints, params string[] optionsText)
            : this(manager, string.Empty, messageBoxID, fontID, fontName, spacing, message, bulletPoints, optionsText)
        {
            // Because _Res is already set, LoadContent skips loading from _UIResFile.
            _Res = uiRes;
        }
        #endregion

        #region Private Methods

        private void CreateOptions()
        {
            TextureResource buttonBack = _Res.GetTextureResource("ButtonBack");
            _Options = new PELRIVIKObject[_OptionCount];

            // The division is done on ints before the cast, e.g. a 950-wide area with 2 options
            // gives 950 / 3 = 316, so the buttons sit at Left + 316 and Left + 632.
            float slice = _ButtonArea.Width / (_OptionCount + 1);

            float xOffset = 0;
            // Only a pair of buttons is spread apart; for any other count the offset stays 0.
            if (_OptionCount == 2) xOffset = -50;

            for (int i = 0; i < _OptionCount; i++)
            {
                Vector2 pos = new Vector2(_ButtonArea.Left + (slice * (i + 1)), _ButtonArea.Top);

                pos.X += xOffset;
                // With two options the offset goes from -50 to -50 + 100 = 50, so the first button
                // moves 50 px left and the second 50 px right.
                xOffset += Math.Abs(xOffset) * 2;

                _Options[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Menu_" + _OptionText[i], buttonBack,
                    "Button", pos, 0, _ButtonScale);

                TransformController2D controller = new TransformController2D(_Options[i]);
                controller.SetScaleTransform(_ButtonScale, _ButtonScale * 1.35f, 0.5f, true, true, false);

                // Each label is wrapped to the area width divided by the option count, which is
                // narrower than the slice spacing, so neighbouring labels cannot overlap.
                string buttonText = PELRIVIKStringHelper.ConstrainWidth(_Font, _OptionText[i], _ButtonArea.Width / _OptionCount, _ButtonScale);
                string[] lines = buttonText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                float lineHeight = _Font.MeasureString(lines[0]).Y * _ButtonScale.Y;
                // Starts the first line half the block's height above the button centre, e.g. 3
                // lines of height 20 sit at -20, 0 and 20.
                float lineOffsetY = -(lineHeight * (lines.Length - 1) * 0.5f);
                                

                for (int j = 0; j < lines.Length; j++)
                {
                    PELRIVIKObject optionText = PELRIVIKObjectFactory.CreateLinkedTextSprite("MenuText_" + _OptionText[i],
                        _Font, new Vector2(0, lineOffsetY), 0, new Vector2(0.5f, 0.5f), _ButtonScale, Vector4.One,
                        lines[j]);

                    // HandleInput later drives each line through its TransformController2D when
                    // the option is pressed.
                    controller = new TransformController2D(optionText);

                    optionText.SpriteText.ShadowOffset = new Vector2(-3, 3);
                    optionText.SpriteText.ShadowColor = new Vector4(0.04f, 0.04f, 0.04f, 0.5f);

                    lineOffsetY += lineHeight;
                    _Options[i].AddLinkedObject(optionText);
                }
                
                _Layer.AddObject(_Options[i]);
            }
        }

        private void CreateMessage()
        {
            Vector2 centerFactor = new Vector2(0.5f, 0.5f);

            Vector2 fontScale = new Vector2(0.7f, 0.7f);

            PELRIVIKObject container = PELRIVIKObjectFactory.CreateContainerObject("PanelContainer", Vector2.Zero, centerFactor, new Vector2(_MessageArea.Width, _MessageArea.Height));

            // Turns bare line feeds into Environment.NewLine so the Split below breaks the text on
            // them.
            _Message = _Message.Replace("\n", Environment.NewLine);

            string messageFinal = PELRIVIKStringHelper.ConstrainWidth(_Font, _Message, _MessageArea.Width, fontScale);
            string[] lines = messageFinal.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            float lineHeight = _Font.MeasureString(lines[0]).Y * fontScale.Y;
            float lineOffsetY = -(lineHeight * (lines.Length - 1) * 0.5f);

            for (int i = 0; i < lines.Length; i++)
            {
                PELRIVIKObject panelText = PELRIVIKObjectFactory.CreateLinkedTextSprite("PanelText", _Font, new Vector2(0, lineOffsetY), 0, centerFactor, fontScale, Vector4.One, lines[i]);

                // The bullet is put in front of every displayed line, wrapped continuations
                // included, after the width has been constrained.
                if (_BulletPoints) panelText.SpriteText.Text = '•' + panelText.SpriteText.Text;

                container.AddLinkedObject(panelText);

                lineOffsetY += lineHeight;
            }

            // The container's children are offset from its centre, so placing it at the area's
            // midpoint centres the whole text block there.
            container.Transform2D.Position = new Vector2(_MessageArea.Left + _MessageArea.Width * centerFactor.X, _MessageArea.Top + _MessageArea.Height * centerFactor.Y);

            _Layer.AddObject(container);
        }
        
        private void ExecuteOption()
        {
            _EventArgs.MessageBoxID = _MessageBoxID;
            // Safe only because Update calls this once the timer it started alongside
            // _OptionSelected runs out.
            _EventArgs.OptionSelected = (int)_OptionSelected;

            //Raise the scene event
            EventManager.Instance.OnMessageBoxSceneEvent(this._EventArgs);

            this.ExitScene();
            // Cleared after ExitScene so HandleInput no longer ignores taps while the scene fades
            // out.
            _OptionSelected = null;
        }
        #endregion

        #region Public Methods

        public override void UnhookEvents()
        {            
        }
        #endregion

        #region Scene Impl
        
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Back or Esc closes the box without raising the message box event, even while a
            // selection is pending.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                ExitScene();
            }

            // Once an option is chosen, further taps are ignored until it has executed.
            if (_OptionSelected.HasValue) return;

            if (input.TapSample != null)
            {
                Vector2 location = input.TapSample.Value.Position;

                for (int i = 0; i < _Options.Length; i++)
                {
                    // A hit on the button sprite or on its first text line counts; the first
                    // matching option wins because of the break below.
                    if(_Options[i].PositionOverlap(location) || _Options[i].LinkedObjects[0].PositionOverlap(location))
                    {
                        _OptionSelected = i;
                        _OptionTimer = 0.5f;

                        AudioManager.Instance.PlaySound(this, "MenuPress");

                        for (int j = 0; j < _Options[i].LinkedObjects.Count; j++)
			            {
                            _Options[i].LinkedObjects[j].TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), 0.25f, true);
                            _Options[i].LinkedObjects[j].TransformController2D.SetColourTransform(SelectedButtonColour, 0.25f, true, false, true);
                        }

                        break;
                    }
                }
            }
        }
        
        public override void LoadContent()
        {
            base.LoadContent();

            AddFont(_FontID, _FontName, _Spacing, -1);
            _Font = Fonts[_FontID];

            // Loads from content only when the ResourceManager constructor did not supply one.
            if (_Res == null) _Res = _Content.Load<ResourceManager>(_UIResFile);

            AudioManager.Instance.AddSoundResources(this, _Res);

            // Create the overlay layer
            _Layer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), null);
            
            _SceneLayers.Add(_Layer);

            TextureResource msgBack = _Res.GetTextureResource("MessageBorder");

            PELRIVIKObject msgPlate = PELRIVIKObjectFactory.Create2DSprite("MsgPlate", msgBack,
                "Border", new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), 0, Vector2.One);

            //Shove it on the UI layer
            _Layer.AddObject(msgPlate);

            Rectangle msgArea = msgPlate.BoundingShape.PositionBounds;


            // For a plate of 1000x500 at (0,0) the message area becomes (150, 25, 700, 300) and
            // the button area below becomes (25, 390, 950, 65).
            _MessageArea = new Rectangle(msgArea.Left + (int)(msgArea.Width * 0.15f), msgArea.Top + (int)(msgArea.Height * 0.05f),
                (int)(msgArea.Width * 0.7f), (int)(msgArea.Height * 0.6f));

            _ButtonArea = new Rectangle(msgArea.Left + (int)(msgArea.Width * 0.025f), msgArea.Top + (int)(msgArea.Height * 0.78f),
                (int)(msgArea.Width * 0.95f), (int)(msgArea.Height * 0.13f));


            // Both builders need _Font, _Layer and the two areas set above, so they must run last.
            CreateMessage();
            CreateOptions();                        
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // SceneManager caps dt at 0.1 s, so the 0.5 s timer always takes at least five
            // updates.
            if (_OptionTimer > 0)
            {
                _OptionTimer -= dt;
                if (_OptionTimer <= 0)
                    ExecuteOption();
            }
        }
        #endregion
    }
}
