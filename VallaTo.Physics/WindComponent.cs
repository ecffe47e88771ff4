/*
 * Pushes every awake, non-inert, non-resting body with a constant wind acceleration scaled by dt
 * and EffectDamper. WindAffected bodies get an extra, undamped push while they are high enough.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;
using VallaTo.Common;

namespace VallaTo.Physics
{
    public class WindComponent : IPhysics2DComponent
    {
        private Vector2 _Wind;
        private int _WindMinHeightLevel;
        public WindComponent(Vector2 windStrength, int windMinHeightLevel)
        {
            this._Wind = windStrength;
            _WindMinHeightLevel = windMinHeightLevel;
        }
        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];                
               
                // if it's not resting, awake and not inert
                if(!physicsObject.PhysicsObject2D.Resting && 
                    !physicsObject.PhysicsObject2D.Sleeping &&
                    !physicsObject.PhysicsObject2D.Inert)
                {
                    {
                        // Active is not checked here, so inactive bodies are pushed too.
                        physicsObject.PhysicsObject2D.Velocity += _Wind * dt * physicsObject.PhysicsObject2D.EffectDamper;
                        // Height test: with resolution Y 720 and a minimum level of 100, only
                        // bodies at Position.Y 620 or less get the second push. It adds to the
                        // damped push, so such a body with damper 1 gets twice the wind.
                        if (physicsObject.PhysicsObject2D.WindAffected && physicsObject.Transform2D.Position.Y <= (PELRIVIKGlobal.Resolution.Y - _WindMinHeightLevel))
                        {
                            physicsObject.PhysicsObject2D.Velocity += this._Wind * dt;
                        }
                        
                    }
                }
            }
        }
        #endregion
    }
}
