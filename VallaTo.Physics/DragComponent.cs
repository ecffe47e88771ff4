/*
 * Slows every non-inert body each step by removing a share of its velocity that grows with fluid
 * density, drag coefficient and dt.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;

namespace VallaTo.Physics
{
    public class DragComponent : IPhysics2DComponent
    {
        private float _FluidDensity;
        private float _DragCoefficient;


        public DragComponent(float fluidDensity, float dragCoefficient)
        {
            this._FluidDensity = fluidDensity;
            this._DragCoefficient = dragCoefficient;
        }       

        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];

                if (!physicsObject.PhysicsObject2D.Inert)
                {
                    // Linear drag: with coefficient 0.5, density 1 and dt 0.1, velocity is scaled
                    // by 0.95. A product of exactly 1 zeroes the velocity, and a larger one
                    // reverses it. Inactive, sleeping and resting bodies are slowed too.
                    Vector2 dragVector = -(_DragCoefficient * (physicsObject.PhysicsObject2D.Velocity * _FluidDensity) * dt);
                    physicsObject.PhysicsObject2D.Velocity += dragVector;
                }
            }
        }

        #endregion
    }
}
