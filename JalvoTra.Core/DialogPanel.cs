using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using System.Collections.Generic;

namespace JalvoTra.Core
{
    /// <summary>
    /// Defines a dialog panel positoned within a dialog area.
    /// </summary>
    public struct DialogPanelDefinition
    {
        /// <summary>
        /// Alignment to apply to the panel.
        /// </summary>
        public PanelAlignment Alignment;

        /// <summary>
        /// Text justification applied to text inside the panel.
        /// </summary>
        public PanelJustification Justification;

        /// <summary>
        /// Text to be displayed within the panel.
        /// </summary>
        public string TextID;

        /// <summary>
        /// String containing symbols between '+' characters. The symbols are referenced from an Icons texture resource compiled at runtime.
        /// </summary>
        public string SymbolString;

        /// <summary>
        /// Defines the upper left corner of the panel within the dialog area.
        /// </summary>
        /// <remarks>
        /// Values are normalised and range from 0.0 - 1.0.
        /// </remarks>
        public Vector2 UnitPosition;

        /// <summary>
        /// Defines the size of the panel.
        /// </summary>
        /// <remarks>
        /// Values are normalised and range from 0.0 - 1.0.
        /// </remarks>
        public Vector2 UnitSize;

        /// <summary>
        /// Builds a definition from its parts. All six fields must be assigned before the struct
        /// constructor returns.
        /// </summary>
        public DialogPanelDefinition(PanelAlignment alignment, PanelJustification justification, string textID, string symbolString, Vector2 unitPosition, Vector2 unitSize)
        {
            Alignment = alignment;
            Justification = justification;
            TextID = textID;
            SymbolString = symbolString;
            UnitPosition = unitPosition;
            UnitSize = unitSize;
        }
    }

    /// <summary>
    /// Represents a dialog panel that holds text or a set of symbols.
    /// </summary>
    public class DialogPanel
    {
        /// <summary>
        /// Pixels of space between symbols.
        /// </summary>
        private const float SymbolPadding = 10;

        /// <summary>
        /// Graphics device.
        /// </summary>
        private GraphicsDevice _Device;

        /// <summary>
        /// Font to display text with.
        /// </summary>
        private SpriteFont _Font;

        /// <summary>
        /// Area in which the panel appears.
        /// </summary>
        private Rectangle _DialogArea;

        /// <summary>
        /// Definition of how to display the panel.
        /// </summary>
        private DialogPanelDefinition _Definition;

        /// <summary>
        /// Calculated panel area.
        /// </summary>
        private Rectangle _PanelArea;

        /// <summary>
        /// Contains resources for creating PELRIVIKObjects.
        /// </summary>
        private ResourceManager _DialogResource;

        /// <summary>
        /// Scene layer to add objects to.
        /// </summary>
        private SceneLayer _Layer;

        /// <summary>
        /// Container for panel objects.
        /// </summary>
        private PELRIVIKObject _Container;

        /// <summary>
        /// List of objects that comprise the displayed text.
        /// </summary>
        private PELRIVIKObject[] _TextObjects;

        /// <summary>
        /// Initialise a new instance of DialogPanel.
        /// </summary>
        /// <param name="device">GraphicsDevice to display the dialog panel on.</param>
        /// <param name="font">Font the dialog text is displayed with.</param>
        /// <param name="dialogArea">Area in which the panel appears.</param>
        /// <param name="definition">Settings for how to display the panel.</param>
        /// <param name="dialogResource">Resource used to create dialog PELRIVIKObjects.</param>
        /// <param name="layer">The layer to add the objects to.</param>
        public DialogPanel(GraphicsDevice device, SpriteFont font, Rectangle dialogArea, DialogPanelDefinition definition, ResourceManager dialogResource, SceneLayer layer)
        {
            _Device = device;
            _Font = font;
            _DialogArea = dialogArea;
            _Definition = definition;
            _DialogResource = dialogResource;
            _Layer = layer;

            // Assemble works out the panel area from the stored dialog area and definition, so
            // every field above has to be set before this call.
            Assemble();
        }

        public PELRIVIKObject[] TextObjects
        {
            get { return _TextObjects; }
        }

        /// <summary>
        /// Builds the panel container and fills it either with wrapped text lines or with a row of
        /// icons. Text takes priority, so a definition with a non-empty TextID never shows its
        /// symbols.
        /// </summary>
        private void CreatePELRIVIKFromText()
        {
            // Lines are measured and wrapped at 70% scale, which must match the scale the sprites
            // are drawn at or the wrapping will not fit the panel.
            Vector2 textScale = new Vector2(0.7f, 0.7f);

            Vector2 origin = Vector2.Zero;

            // Justification sets the horizontal origin: 0 for left, 0.5 for centre, 1 for right.
            // Anything else falls through to 0.
            if (_Definition.Justification == PanelJustification.Centre)
            {
                origin.X = 0.5f;
            }
            else if (_Definition.Justification == PanelJustification.Right)
            {
                origin.X = 1.0f;
            }

            // Alignment sets the vertical origin the same way: 0 for top, 0.5 for centre, 1 for
            // bottom.
            if (_Definition.Alignment == PanelAlignment.Centre)
            {
                origin.Y = 0.5f;
            }
            else if (_Definition.Alignment == PanelAlignment.Bottom)
            {
                origin.Y = 1.0f;
            }

            _Container = PELRIVIKObjectFactory.CreateContainerObject("PanelContainer", Vector2.Zero, origin, new Vector2(_PanelArea.Width, _PanelArea.Height));

            // TextID and SymbolString are both trimmed before the check, so either one being null
            // throws here.
            if (!string.IsNullOrEmpty(_Definition.TextID.Trim()))
            {
                #region Text Definition

                // Iterate through the string, find any localised strings.
                string[] localisedStrings = _Definition.TextID.Split('+');
                for (int i = 0; i < localisedStrings.Length; i++)
                {
                    // Only segments that contain an underscore are treated as resource keys and
                    // looked up; all other segments are kept as literal text.
                    if (localisedStrings[i].Contains("_"))
                    {
                        // Replace swaps every occurrence of the segment across the whole string,
                        // not only the current segment.
                        _Definition.TextID = _Definition.TextID.Replace(localisedStrings[i], Strings.ResourceManager.GetString(localisedStrings[i], System.Globalization.CultureInfo.CurrentCulture));
                    }
                }

                // Once lookup is done, the '+' delimiters are removed, so "A+Key_1+B" turns into
                // "A" + lookup + "B".
                _Definition.TextID = _Definition.TextID.Replace("+", "");

                // Break up supplied text ID paragraph into lines.
                string refinedString = _Definition.TextID.Replace("\n", Environment.NewLine);
                // Wraps the text to the panel's pixel width at the given scale. The result is then
                // split on newline to get one sprite per line.
                string splitString = PELRIVIKStringHelper.ConstrainWidth(_Font, refinedString, _PanelArea.Width, textScale);
                string[] splitStrings = splitString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                // Every line is assumed to have the same height as the first line after scaling.
                float lineHeight = _Font.MeasureString(splitStrings[0]).Y * textScale.Y;
                // Starts above zero by half the block height so the block is centred vertically.
                // For example, three lines of 20 px give a start of -20, then 0, then 20.
                float yOffset = -((lineHeight * (splitStrings.Length - 1)) * 0.5f);

                _TextObjects = new PELRIVIKObject[splitStrings.Length];

                int wobbleRate = 180;
                float wobbleOffset = 0;

                for (int i = 0; i < splitStrings.Length; i++)
                {
                    _TextObjects[i] = PELRIVIKObjectFactory.CreateLinkedTextSprite("PanelText", _Font,
                        new Vector2(0, yOffset), 0, origin, textScale, Vector4.One, splitStrings[i]);

                    // Create a transform controller for each text.
                    _TextObjects[i].TransformController2D = new TransformController2D(_TextObjects[i]);

                    // Generate random (but not too random) values.
                    float startScale = RandomHelper.NextFloat(0.35f, 0.75f);
                    // Each line bobs with its own random scale and rate so the lines do not move
                    // in lockstep.
                    float bobbingRate = RandomHelper.NextFloat(8, 12);

                    _TextObjects[i].TransformController2D.SetBobbingMotion(0, startScale, bobbingRate, true);

                    // wobbleOffset is accumulated but never read in this method. The division is
                    // integer division, so with 7 lines 180 / 7 gives 25.
                    wobbleOffset += (wobbleRate / splitStrings.Length) * RandomHelper.NextFloat(0.75f, 1.25f);

                    _Container.AddLinkedObject(_TextObjects[i]);

                    // Moves the next line down by one line height.
                    yOffset += lineHeight;
                }

                #endregion
            }
            else if (!string.IsNullOrEmpty(_Definition.SymbolString.Trim()))
            {
                #region Symbol Definition

                // Assumes the resource contains an "Icons" texture with a region for every symbol
                // ID. An unknown ID throws at the Regions lookup.
                TextureResource iconRes = _DialogResource.GetTextureResource("Icons");

                // Extract all symbol IDs from symbol string.
                string[] symbolStrings = _Definition.SymbolString.Split('+');

                // Calculate the required size of the symbols.
                float totalSymbolWidths = 0;
                // totalPadding skips the first symbol, so it adds up the widths and padding of
                // symbols 2 to N. totalSymbolWidths is not used below.
                float totalPadding = 0;

                for (int i = 0; i < symbolStrings.Length; i++)
                {
                    // Each symbol counts as its region width plus 10 px of padding.
                    totalSymbolWidths += iconRes.Regions[symbolStrings[i]].Region.Width + SymbolPadding;

                    // N - 1 paddings in total so always count for the first sprite but not for the first padding.
                    if (i > 0)
                    {
                        totalPadding += iconRes.Regions[symbolStrings[i]].Region.Width + SymbolPadding;
                    }
                }

                // Calculate left position of objects (symbols are left aligned).
                float xOffset = -(totalPadding * 0.5f);

                // Create objects that form the symbols.
                for (int i = 0; i < symbolStrings.Length; i++)
                {
                    // Create a symbol and attach it to the panel as a child.
                    PELRIVIKObject symbol = PELRIVIKObjectFactory.Create2DLinkedSprite(_Container, "Symbol",
                                                                                iconRes, symbolStrings[i],
                                                                                new Vector2(xOffset, 0),
                                                                                0, Vector2.One, Vector4.One);

                    // Each symbol gets its own controller so it can run the scale-in transform
                    // below on its own.
                    symbol.TransformController2D = new TransformController2D(symbol);

                    // Scale and fade the symbols in.
                    symbol.TransformController2D.SetScaleTransform(null, new Vector2(1.15f, 1.15f), 0.75f, true, true, false);

                    // Moves the next symbol to the right by this symbol's width plus padding,
                    // which matches the spacing used in the sum above.
                    xOffset += iconRes.Regions[symbolStrings[i]].Region.Width + SymbolPadding;
                }

                #endregion
            }

            // Position container.
            _Container.Transform2D.Position = new Vector2(_PanelArea.Left + _PanelArea.Width * origin.X, _PanelArea.Top + _PanelArea.Height * origin.Y);

            // Content is positioned relative to the container, so the container goes at the origin
            // point within the panel, for example the panel centre when both origins are 0.5.
            _Layer.AddObject(_Container);
        }

        /// <summary>
        /// Converts the unit position and size into pixels inside the dialog area. For example, a
        /// 0.5 x 0.25 unit position in an 800x480 area gives an offset of 400, 120. The casts
        /// truncate toward zero.
        /// </summary>
        private void Assemble()
        {
            int absoluteX = (int)(_DialogArea.Width * _Definition.UnitPosition.X);
            int absoluteY = (int)(_DialogArea.Height * _Definition.UnitPosition.Y);

            int panelWidth = (int)(_DialogArea.Width * _Definition.UnitSize.X);
            int panelHeight = (int)(_DialogArea.Height * _Definition.UnitSize.Y);

            _PanelArea = new Rectangle(_DialogArea.Left + absoluteX, _DialogArea.Top + absoluteY, panelWidth, panelHeight);

            CreatePELRIVIKFromText();
        }

        /// <summary>
        /// Hides the whole panel through its container. Assemble must already have run.
        /// </summary>
        public void Disable()
        {
            _Container.Disable();
        }

        public void Enable()
        {
            _Container.Enable();
        }
    }
}
