namespace JalvoTra.Core
{
    using System;
    using VallaTo.Common;
    using VallaTo.ObjectModel;
    using VallaTo.ResourceComponent;
    using VallaTo.SceneManagement;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Definition of a MenuItem.
    /// </summary>
    public class MenuItem
    {
        /// <summary>
        /// Text Colour.
        /// </summary>
        private Vector4 _TextColor;

        /// <summary>
        /// Menu Function.
        /// </summary>
        private MenuFunction _Function;

        /// <summary>
        /// Active.
        /// </summary>
        private bool _Active;

        /// <summary>
        /// Switch State.
        /// </summary>
        private bool _SwitchState;

        /// <summary>
        /// PELRIVIK Menu.
        /// </summary>
        private PELRIVIKObject _PELRIVIKMenu;

        /// <summary>
        /// Text PELRIVIK Objects.
        /// </summary>
        private PELRIVIKObject[] _PELRIVIKText;

        /// <summary>
        /// Switch State.
        /// </summary>
        private PELRIVIKObject _PELRIVIKSwitch;

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class.
        /// </summary>
        /// <param name="layer">Layer to add Controls to.</param>
        /// <param name="font">Current active font.</param>
        /// <param name="function">Menu Function.</param>
        /// <param name="position">Position of Menu.</param>
        /// <param name="scale">Initial Scale of Menu.</param>
        /// <param name="color">Menu Color.</param>
        /// <param name="active">Whether the control is active or not.</param>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, bool active, string text, float boundaryScale)
            : this(layer, font, texture, function, position, scale, color, Vector4.One, active, text, true, boundaryScale)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class.
        /// </summary>
        /// <param name="layer">Layer to add Controls to.</param>
        /// <param name="font">Current active font.</param>
        /// <param name="function">Menu Function.</param>
        /// <param name="position">Position of Menu.</param>
        /// <param name="scale">Initial Scale of Menu.</param>
        /// <param name="color">Menu Color.</param>
        /// <param name="active">Whether the control is active or not.</param>
        /// <param name="text">Associated Menu Text.</param>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, bool active, string text)
            : this(layer, font, texture, function, position, scale, color, Vector4.One, active, text, true, 1f)
        {

        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class.
        /// </summary>
        /// <param name="layer">Layer to add Controls to.</param>
        /// <param name="font">Current active font.</param>
        /// <param name="function">Menu Function.</param>
        /// <param name="position">Position of Menu.</param>
        /// <param name="scale">Initial Scale of Menu.</param>
        /// <param name="color">Menu Color.</param>
        /// <param name="textColor">Text Color.</param>
        /// <param name="active">Whether the control is active or not.</param>
        /// <param name="text">Associated Menu Text.</param>
        /// <param name="useTextSplit">Whether to split text into constrained lists.</param>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, Vector4 textColor, bool active, string text, bool useTextSplit)
            : this(layer, font, texture, function, position, scale, color, textColor, active, text, useTextSplit, 1f)
        {

        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class, with its text split to
        /// fit the plate.
        /// </summary>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, Vector4 textColor, bool active, string text)
            : this(layer, font, texture, function, position, scale, color, textColor, active, text, true, 1f)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class.
        /// </summary>
        /// <param name="layer">Layer to add Controls to.</param>
        /// <param name="font">Current active font.</param>
        /// <param name="function">Menu Function.</param>
        /// <param name="position">Position of Menu.</param>
        /// <param name="scale">Initial Scale of Menu.</param>
        /// <param name="color">Menu Color.</param>
        /// <param name="textColor">Text Color.</param>
        /// <param name="active">Whether the control is active or not.</param>
        /// <param name="text">Associated Menu Text.</param>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, Vector4 textColor, bool active, string text, bool useTextSplit, float boundaryScale)
        {
            // The sprite name and the texture frame are both derived from the function name.
            this._PELRIVIKMenu = PELRIVIKObjectFactory.Create2DSprite("MenuPlate_" + function.ToString(), texture, function.ToString(), position, 0f, scale, color);
            new TransformController2D(this._PELRIVIKMenu);
            this._Function = function;
            layer.AddObject(this._PELRIVIKMenu);
            this.IconWidth = this._PELRIVIKMenu.BoundingShape.Bounds.Width;
            this._TextColor = textColor;
            
            string propText = text;
            if (useTextSplit)
            {
                // Text is wrapped to 1.25 times the plate width times boundaryScale. The lines are
                // then split on Environment.NewLine, which the wrapping is expected to insert.
                propText = PELRIVIKStringHelper.ConstrainWidth(font, text, (int)(this._PELRIVIKMenu.BoundingShape.Bounds.Width * 1.25f * boundaryScale), scale);
            }
            string[] strings = propText.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // All lines are spaced by the first line's height at 90%. Empty text leaves no lines,
            // and indexing the first entry then throws.
            float height = font.MeasureString(strings[0]).Y * 0.9f;
            // The starting offset centres the block of lines vertically around the plate; for
            // example, 3 lines at height 20 start at -20.
            float ypos = -(height * (strings.Length - 1) * 0.5f);
            
            this._PELRIVIKText = new PELRIVIKObject[strings.Length];
            for (int actText = 0; actText < strings.Length; actText++)
            {
                this._PELRIVIKText[actText] = PELRIVIKObjectFactory.CreateLinkedTextSprite("MenuText_" + function.ToString(), font, new Vector2(0f, ypos), 0f, new Vector2(0.5f, 0.5f), Vector2.One, textColor, strings[actText]);
                this._PELRIVIKText[actText].SpriteText.ShadowOffset = new Vector2(-3f, 3f);
                this._PELRIVIKText[actText].SpriteText.ShadowColor = new Vector4(.05f, .05f, .05f, .8f);
                new TransformController2D(this._PELRIVIKText[actText]);
                this._PELRIVIKMenu.AddLinkedObject(this._PELRIVIKText[actText]);
                ypos += height;
            }
            this._Active = active;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class.
        /// </summary>
        /// <param name="layer">Layer to add Controls to.</param>
        /// <param name="font">Current active font.</param>
        /// <param name="texture">Texture to use.</param>
        /// <param name="function">Menu Function.</param>
        /// <param name="position">Position of Menu.</param>
        /// <param name="scale">Initial Scale of Menu.</param>
        /// <param name="color">Menu Color.</param>
        /// <param name="active">Whether the control is active or not.</param>
        /// <param name="text">Associated Menu Text.</param>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, bool active, string text, bool? switchState, float boundaryScale) :
            this(layer, font, texture, function, position, scale, color, active, text, boundaryScale)
        {
            // The switch sprite is linked under the plate and shown or hidden to display an on or
            // off state. Without a value, the item has no switch and SwitchState only stores the
            // flag.
            if (switchState.HasValue)
            {
                this._PELRIVIKSwitch = PELRIVIKObjectFactory.Create2DSprite("Switch_" + function.ToString(), texture, "SwitchState", position, 0f, scale);
                this._PELRIVIKMenu.AddLinkedObject(this._PELRIVIKSwitch);
                this.SwitchState = switchState.Value;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuItem"/> class, with an on/off switch.
        /// </summary>
        public MenuItem(SceneLayer layer, SpriteFont font, TextureResource texture, MenuFunction function, Vector2 position, Vector2 scale, Vector4 color, bool active, string text, bool switchState)
            : this(layer, font, texture, function, position, scale, color, active, text, switchState, 1f)
        {
        }

        #region Properties
        /// <summary>
        /// Gets the Function.
        /// </summary>
        public MenuFunction Function
        {
            get { return this._Function; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MenuItem"/> is active.
        /// </summary>
        public bool Active
        {
            get { return this._Active; }
            set
            {
                var preActive = this._Active;
                this._Active = value;
                // The fades run only on a real change, so setting the same value again does not
                // restart them.
                if (preActive != this._Active)
                {
                    if (this._Active)
                    {
                        for (int actText = 0; actText < this._PELRIVIKText.Length; actText++)
                        {
                            // Text is enabled before fading in. Fading out leaves it enabled and
                            // only drives colour to zero.
                            this._PELRIVIKText[actText].Enable();
                            this._PELRIVIKText[actText].TransformController2D.SetColourTransform(this._TextColor, 0.4f, false, true);
                        }
                    }
                    else
                    {
                        for (int actText = 0; actText < this._PELRIVIKText.Length; actText++)
                        {
                            this._PELRIVIKText[actText].TransformController2D.SetColourTransform(Vector4.Zero, 0.4f, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the switch state.
        /// </summary>
        public bool SwitchState
        {
            get { return this._SwitchState; }
            private set
            {
                this._SwitchState = value;
                if (this._PELRIVIKSwitch != null)
                {
                    if (this._SwitchState)
                    {
                        this._PELRIVIKSwitch.Enable();
                    }
                    else
                    {
                        this._PELRIVIKSwitch.Disable();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the PELRIVIK Menu.
        /// </summary>
        public PELRIVIKObject PELRIVIKMenu
        {
            get { return this._PELRIVIKMenu; }
        }

        /// <summary>
        /// Gets the width of the icon.
        /// </summary>
        public int IconWidth { get; private set; }
        #endregion

        /// <summary>
        /// Changes the state of the switch.
        /// </summary>
        public void ChangeState()
        {
            this.SwitchState = !this._SwitchState;
        }

        /// <summary>
        /// Aligns the text vertically bottom.
        /// </summary>
        public void AlignTextBottom()
        {
            float bottom = this._PELRIVIKMenu.BoundingShape.Bounds.Height + this._PELRIVIKMenu.BoundingShape.Bounds.Y;
			// The first line sits 1.3 plate extents below the origin, and each next line is one
			// extent times its scale further down.
			float textOffset = bottom * 1.3f;
            for (int actText = 0; actText < this._PELRIVIKText.Length; actText++)
            {
                this._PELRIVIKText[actText].Transform2D.RelativeOffset = new Vector2(0f, textOffset);
                textOffset += bottom * this._PELRIVIKText[actText].Transform2D.Scale.Y;
            }
        }

        /// <summary>
        /// Pulses the menu.
        /// </summary>
        /// <param name="maxScale">Maximum Scale Change.</param>
        /// <param name="color">Color to Change.</param>
        /// <param name="time">Time to Change.</param>
        public void PulseMenu(float maxScale, Vector4 color, float time)
        {
            this._PELRIVIKMenu.TransformController2D.SetScaleTransform(null, new Vector2(maxScale, maxScale), time, true, true, false);
        }

        /// <summary>
        /// Sets the text scale.
        /// </summary>
        /// <param name="scale">Scale.</param>
        public void SetTextScale(Vector2 scale)
        {
            for (int actText = 0; actText < this._PELRIVIKText.Length; actText++)
            {
                this._PELRIVIKText[actText].Transform2D.Scale = scale;
            }
        }
    }
}
