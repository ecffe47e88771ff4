/*
 * Pulls each non-inert, awake body toward every other active, awake body with a damped spring of
 * zero rest length. The pulls are summed and added to velocity at the end of each body's pass.
 * Pairs within 2 units on both axes exert no force, which leaves a dead zone around coincident
 * bodies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;
using VallaTo.Common;

namespace VallaTo.Physics
{
    public class SpringComponent : IPhysics2DComponent
    {
        /// <summary>
        /// These initial values are replaced by the constructor arguments.
        /// </summary>
        private float _Stiffness = 58.0f;
        private float _Damping = 6.0f;

        public SpringComponent(float stiffness, float damping)
        {
            this._Stiffness = stiffness;
            this._Damping = damping;
        }

        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];
                // The body itself is not checked for Active, so inactive bodies are still pulled.
                if(physicsObject.PhysicsObject2D.Inert == false && physicsObject.PhysicsObject2D.Sleeping == false)
                {
                    Vector2 accelerationVector = Vector2.Zero;
                
                    for (int j = 0; j < physicsObjects.Count; ++j)
                    {
                        if (i != j)
                        {
                            PELRIVIKObject connectedObject = physicsObjects[j];
                            if (connectedObject.Active && connectedObject.PhysicsObject2D.Sleeping == false)
                            {
                                Vector2 positionVector = physicsObject.Transform2D.Position - connectedObject.Transform2D.Position;
                                // Dead zone: offsets within 2 units on both axes skip the pair,
                                // including its damping term.
                                if ((Math.Abs(positionVector.X) > 2 || Math.Abs(positionVector.Y) > 2))
                                {
                                    {
                                        // Hooke's law with velocity damping: F = -(k * offset + c
                                        // * v). With k = 58 and an offset of (10, 0) from a body
                                        // at rest, F is (-580, 0).
                                        Vector2 forceVector = -(this._Stiffness * positionVector + this._Damping * physicsObject.PhysicsObject2D.Velocity);                                        
                                        // Continuing the example, mass 2 gives acceleration (-290,
                                        // 0), and dt 0.016 adds (-4.64, 0) to velocity. The
                                        // damping term uses this body's own velocity and is added
                                        // once per connected body, so with n neighbours it acts n
                                        // times over.
                                        accelerationVector += forceVector / physicsObject.PhysicsObject2D.Mass;
                                    }                                                                  
                                }                                                              
                            }                            
                        }                        
                    }
                    // Forces read only positions, which this component never changes, and this
                    // body's own velocity, so list order does not change the results.
                    physicsObject.PhysicsObject2D.Velocity += accelerationVector * dt;
                }                               
            }           
        }

        #endregion
    }
}
