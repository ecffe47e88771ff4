/*
 * Carries the two objects involved in a collision as untyped references. The A/B order is whatever
 * the constructor received, and either one can be replaced after construction.
 */
using System;

namespace VallaTo.Common
{
	public class CollisionEventArgs : EventArgs
	{
        private object mColliderA;
        private object mColliderB;

        public CollisionEventArgs(object colliderA, object colliderB)
        {
            mColliderA = colliderA;
            mColliderB = colliderB;
        }

        public object ColliderA
        {
            get { return mColliderA; }
            set { mColliderA = value; }
        }

        public object ColliderB
        {
            get { return mColliderB; }
            set { mColliderB = value; }
        }
	}
}
