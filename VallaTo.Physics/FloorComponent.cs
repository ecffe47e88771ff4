/*
 * Keeps bodies from passing below a horizontal line. Any active, non-inert body whose full bounds
 * reach past the floor is moved up to sit on it, loses its vertical velocity and is marked
 * Resting, which makes Gravity, Wind and AttractRepel skip it. Landings that are hard enough get
 * an upward impulse scaled by bounciness.
 */
using System;
using System.Collections.Generic;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;

namespace VallaTo.Physics
{
    public class FloorComponent : IPhysics2DComponent
    {
        private int _FloorPosition; 
            
        public FloorComponent(int floorPosition)
        {
            this._FloorPosition = floorPosition;
        }     

        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {

            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];

                if (!physicsObject.PhysicsObject2D.Inert)
                {
                    // Position plus the bounds offset gives the top-left corner and FullBounds
                    // gives the size, so Bottom is position Y + bounds Y + full height.
                    Rectangle fb = new Rectangle(
                        (int)physicsObject.Transform2D.Position.X + physicsObject.BoundingShape.Bounds.X, 
                        (int)physicsObject.Transform2D.Position.Y + physicsObject.BoundingShape.Bounds.Y,
                        physicsObject.FullBounds.Width,
                        physicsObject.FullBounds.Height);


                    if (physicsObject.Active && (fb).Bottom > _FloorPosition)
                    {
                        // Reduces to FullBounds.Height + Bounds.Y, so the new Y puts the
                        // rectangle's bottom exactly on the floor: floor 400, full height 32 and
                        // bounds Y 4 give Y = 364.
                        float displace = (physicsObject.FullBounds.Height - physicsObject.BoundingShape.Bounds.Height) + (physicsObject.BoundingShape.Bounds.Height + physicsObject.BoundingShape.Bounds.Y);
                        
                        physicsObject.Transform2D.Position = new Vector2(physicsObject.Transform2D.Position.X, _FloorPosition - displace);   

                        // The rebound speed comes from LastVelocity, not from the Y velocity that
                        // is zeroed below; negating it makes it point toward smaller Y.
                        float maxY = -(Math.Abs(physicsObject.PhysicsObject2D.LastVelocity.Y) * physicsObject.PhysicsObject2D.Bounciness);
                        float finalY = physicsObject.Transform2D.Position.Y + (maxY * dt);

                        // Reduces to floor + maxY * dt, so the test below passes when
                        // |LastVelocity.Y| * bounciness * dt exceeds 5: 200 * 0.5 * 0.1 = 10 gets
                        // an impulse, while a slower landing just rests.
                        float tmpY = finalY + physicsObject.BoundingShape.Bounds.Y + physicsObject.FullBounds.Height;

                        // Cleared and marked Resting before the impulse, so the impulse starts
                        // from zero vertical speed; the impulse carries the current X velocity and
                        // maxY.
                        physicsObject.PhysicsObject2D.Velocity = new Vector2(physicsObject.PhysicsObject2D.Velocity.X, 0.0f);
                        physicsObject.PhysicsObject2D.Resting = true;




                        if (tmpY < (_FloorPosition - 5)) 
                        {
                            
                            physicsObject.PhysicsObject2D.ApplyImpulse(new Vector2(physicsObject.PhysicsObject2D.Velocity.X, maxY));
                        }
                        
                    }
                }
            }
        }

        #endregion
    }
}
