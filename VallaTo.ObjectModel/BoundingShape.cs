/*
 * Holds a local bounding rectangle and radius for a PELRIVIKObject. Recalculate rebuilds them from
 * a size, a handle fraction and a scale. A world-space rectangle is derived on demand from the
 * object's World matrix. A positive constructor radius locks the shape to a square of that
 * diameter instead of the given size.
 */
namespace VallaTo.ObjectModel
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using VallaTo.Common;
    #endregion // Using Statements

    public class BoundingShape
    {
        private PELRIVIKObject mPELRIVIKObject;
        private BoundingShapeType mShapeType;

        private Rectangle mBounds;
        private Vector2 mRightBottom;
        private float mRadius;
        private bool mRadiusLocked;
        private Vector2 mSize;

        #region Public Properties

        public BoundingShape(PELRIVIKObject pelrivikObject, BoundingShapeType shapeType)
            : this(pelrivikObject, shapeType, 0)
        { }

        public BoundingShape(PELRIVIKObject pelrivikObject, BoundingShapeType shapeType, float radius)
        {
            mPELRIVIKObject = pelrivikObject;
            mShapeType = shapeType;

            // A radius of zero or less leaves the radius unlocked, so Recalculate derives it from
            // half the scaled width.
            if (radius > 0)
            {
                mRadius = radius;
                mRadiusLocked = true;
            }
        }

        public BoundingShapeType ShapeType
        {
            get { return mShapeType; }
        }

        public Rectangle Bounds
        {
            get { return mBounds; }
        }

        public Rectangle PositionBounds 
        { 
            get 
            {
                // Uses the unscaled stored size because the World matrix already applies origin,
                // scale, rotation and position. Before the first Recalculate the size is zero.
                return PELRIVIKMathHelper.CalculateBoundingRectangle(
                    new Rectangle(0, 0, (int)mSize.X, (int)mSize.Y), 
                    mPELRIVIKObject.Transform2D.World
                );
            } 
        }

        public Vector2 RightBottom
        {
            get { return mRightBottom; }
        }

        public float Radius
        {
            get { return mRadius; }
        }

        #endregion // Public Properties

        #region Public Methods

        public void Recalculate(Vector2 size, Vector2 handle)
        {
            Recalculate(size, handle, Vector2.One);
        }

        /// <summary>
        /// Bounds are placed so the handle point sits at the local origin. Size 64x32, handle (0.5,
        /// 0.5) and scale 1 give Bounds (-32, -16, 64, 32), RightBottom (32, 16) and radius 32.
        /// With a locked radius of 10 the same call gives (-10, -10, 20, 20). mSize is stored
        /// unscaled for PositionBounds.
        /// </summary>
        public void Recalculate(Vector2 size, Vector2 handle, Vector2 scale)
        {
            mSize = size;

            Vector2 scaledSize = size * scale;

            if (mRadiusLocked)
            {
                float diameter = mRadius * 2;

                mBounds = new Rectangle(
                    -(int)(diameter * handle.X),
                    -(int)(diameter * handle.Y),
                    (int)diameter, (int)diameter
                );

                mRightBottom = new Vector2(diameter + mBounds.X, diameter + mBounds.Y);
            }
            else
            {
                mBounds = new Rectangle(
                    -(int)(scaledSize.X * handle.X),
                    -(int)(scaledSize.Y * handle.Y),
                    (int)scaledSize.X, (int)scaledSize.Y
                );

                mRightBottom = new Vector2(scaledSize.X + mBounds.X, scaledSize.Y + mBounds.Y);
            }

            if (!mRadiusLocked) { mRadius = scaledSize.X / 2; }
        }

        public bool Collides(BoundingShape shape)
        {
            return false;
        }

        public bool Overlaps(Rectangle rectangle)
        {
            return PELRIVIKMathHelper.RectanglesOverlap(PositionBounds, rectangle);
        }

        #endregion // Public Methods
    }
}
