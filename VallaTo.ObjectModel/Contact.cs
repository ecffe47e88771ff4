/*
 * Holds a contact's normal vector and separation distance, with an impulse value that the
 * constructor always starts at zero.
 */
using Microsoft.Xna.Framework;

namespace VallaTo.ObjectModel
{    
    public struct Contact
    {
        private Vector2 mNormal;
        private float mDistance;
        private float mImpulse;

        public Contact(Vector2 normal, float distance)
        {
            mNormal = normal;
            mDistance = distance;
            mImpulse = 0.0f;
        }
    }
}
