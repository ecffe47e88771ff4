/*
 * Mutable circle holding a position and a radius, each behind a plain get/set property with no
 * checks. The parameterless constructor leaves the position at (0, 0) and the radius at 0.
 */
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public class PELRIVIKCircle
    {
        Vector2 mPosition;
        float mRadius;

        public PELRIVIKCircle()
        {

        }

        public PELRIVIKCircle(Vector2 position, float radius)
        {
            mPosition = position;
            mRadius = radius;
        }

        public Vector2 Position
        {
            get
            {
                return mPosition;
            }
            set
            {
                mPosition = value;
            }
        }

        public float Radius
        {
            get
            {
                return mRadius;
            }
            set
            {
                mRadius = value;
            }
        }
    }
}
