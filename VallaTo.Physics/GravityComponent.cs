/*
 * Adds a constant acceleration to the velocity of every active body that is not resting, sleeping
 * or inert, scaled by dt and each body's EffectDamper.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;

namespace VallaTo.Physics
{
    public class GravityComponent : IPhysics2DComponent
    {
        private Vector2 _Gravity;

        public GravityComponent(Vector2 gravityStrength)
        {
            this._Gravity = gravityStrength;            
        }

        /// <summary>
        /// Settable at runtime; a new value applies from the next Process call.
        /// </summary>
        public Vector2 Gravity
        {
            get { return _Gravity; }
            set { _Gravity = value; }
        }

        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];                

                if(physicsObject.Active && !physicsObject.PhysicsObject2D.Resting && !physicsObject.PhysicsObject2D.Sleeping && !physicsObject.PhysicsObject2D.Inert)
                {
                    // Example: gravity (0, 980), dt 0.016 and EffectDamper 1 add 15.68 to Y
                    // velocity; a damper of 0 leaves the body unaffected.
                    physicsObject.PhysicsObject2D.Velocity += _Gravity * dt * physicsObject.PhysicsObject2D.EffectDamper;
                }
            }
        }

        #endregion

    }
}
