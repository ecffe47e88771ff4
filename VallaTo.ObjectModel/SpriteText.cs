/*
 * Holds the string, font, handle and colours used to draw text for a parent object. Setting Text
 * hands the new string to an attached SpriteTextTransform if there is one, and that transform
 * decides when SetText runs; otherwise SetText runs at once. Update forwards the frame time to the
 * same transform, and PositionBounds moves the handle-relative rectangle to the parent's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.ObjectModel
{
    /// <summary>
    /// Text drawn for a parent PELRIVIKObject; the handle and bounding rectangle are recomputed from the
    /// font each time the text is set.
    /// </summary>
    public class SpriteText
    {
        private PELRIVIKObject mPELRIVIKObject;
        private SpriteFont mFont;
        /// <summary>
        /// Set by the SpriteTextTransform constructor, which registers itself here; while non-null,
        /// it owns how text changes are applied.
        /// </summary>
        private SpriteTextTransform _TextTransform;
        private string mText;
        /// <summary>
        /// Fraction of the measured text size used as the handle, so (0.5, 0.5) centres the text on
        /// the parent's position.
        /// </summary>
        private Vector2 mUnitHandle;
        private Vector2 mHandle;
        private Rectangle mBoundingRectangle;
        private Vector4 mComponentColor = Vector4.One;
        private float _MaxColourValue = 1.0f;

        public SpriteText(PELRIVIKObject parent, SpriteFont font, Vector2 unitHandle, Vector4 componentColor)
        {
            mPELRIVIKObject = parent;
            mFont = font;
            mUnitHandle = unitHandle;
            mComponentColor = componentColor;
            // The constructor colour is kept separately so SpriteTextTransform.Reset can restore
            // it after ComponentColor has been changed.
            BaseComponentColor = componentColor;
        }

        internal PELRIVIKObject PELRIVIKObject
        {
            get { return mPELRIVIKObject; }
        }

        public SpriteFont Font
        {
            get { return mFont; }
        }

        public SpriteTextTransform TextTransform
        {
            get { return _TextTransform; }
            set { _TextTransform = value; }
        }

        public string Text
        {
            get { return mText; }
            set
            {
                // With a transform attached, mText is not set here; the transform may apply the
                // string later or only after an animation.
                if (_TextTransform != null)
                {
                    _TextTransform.TextChanged(value);
                }
                else
                {
                    SetText(value);
                }
            }
        }

        public Vector2 UnitHandle
        {
            get { return mUnitHandle; }
        }

        public Vector2 ShadowOffset { get; set; }

        public Vector4 ShadowColor { get; set; }

        public Vector2 Handle
        {
            get { return mHandle; }
        }

        public Rectangle BoundingRectangle
        {
            get { return mBoundingRectangle; }
        }

        public Vector4 ComponentColor
        {
            get { return mComponentColor; }
            set { mComponentColor = value; }
        }

        public Vector4 BaseComponentColor { get; private set; }

        public float MaxColorValue
        {
            get { return _MaxColourValue; }
            set { _MaxColourValue = value; }
        }

        public Rectangle PositionBounds
        {
            get
            {
                // The parent position is truncated to whole pixels before the handle-relative
                // offsets are added.
                return new Rectangle((int)mPELRIVIKObject.Transform2D.Position.X + mBoundingRectangle.Left,
                    (int)mPELRIVIKObject.Transform2D.Position.Y + mBoundingRectangle.Top,
                    mBoundingRectangle.Width,
                    mBoundingRectangle.Height);
            }
        }

        public void SetText(string text)
        {
            mText = text;

            Vector2 size = mFont.MeasureString(mText);
            // A 100x20 measurement with unit handle (0.5, 1) gives handle (50, 20) and rectangle
            // (-50, -20, 100, 20), which puts the handle point at the local origin.
            mHandle = size * mUnitHandle;
            mBoundingRectangle = new Rectangle(-(int)mHandle.X,
                -(int)mHandle.Y,
                (int)size.X,
                (int)size.Y);
        }

        public void Update(float dt)
        {
            if (_TextTransform != null)
            {
                _TextTransform.Update(dt);
            }
        }
    }
}
