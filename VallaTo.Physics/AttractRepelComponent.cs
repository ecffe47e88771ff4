/*
 * Applies a pairwise inverse-square force between physics bodies, with a per-type-pair matrix
 * setting the sign and scale of each force. Process visits each active, awake, non-inert body,
 * sums acceleration from every other active, awake body, and adds the total to velocity once at
 * the end. Along the way it may snap a body onto another's exclusion circle, and it raises a join
 * event through EventManager when a lighter body comes close enough. One CollisionEventArgs
 * instance is shared by all join events.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;
using VallaTo.Common;

namespace VallaTo.Physics
{
    public class AttractRepelComponent : IPhysics2DComponent
    {        
        /// <summary>
        /// Indexed [other body's ObjectTypeID, this body's ObjectTypeID], so every type ID in play
        /// must be a valid index in both dimensions. The stored value multiplies the force vector
        /// below.
        /// </summary>
        private int[,] _Matrix;
        private float _ForceConstant;

        /// <summary>
        /// Compared with squared distance times the body's X scale, so it acts as a squared length:
        /// 100 at scale 1 joins bodies within 10 units.
        /// </summary>
        private float _JoinDistance;
        /// <summary>
        /// Reused for every join event, so a handler that keeps the pair must copy ColliderA and
        /// ColliderB before the next event overwrites them.
        /// </summary>
        private CollisionEventArgs _CollisionEventArgs;

        public AttractRepelComponent(float forceConstant, float joinDistance, int[,] matrix)
        {            
            this._ForceConstant = forceConstant;            
            this._JoinDistance = joinDistance;
            this._Matrix = matrix;

            this._CollisionEventArgs = new CollisionEventArgs(null, null);
        }

        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
            for (int i = 0; i < physicsObjects.Count; ++i)
            {
                PELRIVIKObject physicsObject = physicsObjects[i];                
                
                // if it's active and awake and not inert
                if(physicsObject.Active && !physicsObject.PhysicsObject2D.Inert && !physicsObject.PhysicsObject2D.Sleeping && !physicsObject.PhysicsObject2D.Resting)
                {
                    Vector2 accelerationVector = Vector2.Zero;

                    for (int j = 0; j < physicsObjects.Count; ++j)
                    {
                        PELRIVIKObject connectedObject = physicsObjects[j];

                        if (i != j && connectedObject.Active)
                        {
                            // A non-Default ForceDirection on the other body replaces the matrix
                            // value for this pair.
                            int isAttracted = _Matrix[connectedObject.PhysicsObject2D.ObjectTypeID, physicsObject.PhysicsObject2D.ObjectTypeID];

                            if (connectedObject.PhysicsObject2D.ForceDirection != (int)ForceDirection.Default)
                            {
                                isAttracted = connectedObject.PhysicsObject2D.ForceDirection;
                            }

                            if (connectedObject.PhysicsObject2D.Resting == false && connectedObject.PhysicsObject2D.Sleeping == false && isAttracted != (int)ForceDirection.Inert)
                            {
                                // Points from the other body toward this one, so a positive
                                // multiplier pushes this body away and a negative one pulls it in.
                                Vector2 directionVector = physicsObject.Transform2D.Position - connectedObject.Transform2D.Position;

                                // Snaps this body onto the other's exclusion circle along the
                                // current direction. directionVector keeps the offset from before
                                // the snap, so the force below still uses the old distance, while
                                // later pairs in the inner loop see the new position.
                                if (physicsObject.PhysicsObject2D.SquaredExclusionRadius > 0 && directionVector.LengthSquared() <= physicsObject.PhysicsObject2D.SquaredExclusionRadius && isAttracted == (int)ForceDirection.RepelExclusion)
                                {
                                    float angle = (float)System.Math.Atan2(directionVector.Y, directionVector.X);
                                    Vector2 newPosition = connectedObject.Transform2D.Position + new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle)) * physicsObject.PhysicsObject2D.ExclusionRadius;
                                    physicsObject.Transform2D.Position = newPosition;                                    
                                }

                                // A SquaredForceRadius of zero means the other body acts at any
                                // range.
                                if (((connectedObject.PhysicsObject2D.SquaredForceRadius == 0f) || (Math.Abs(directionVector.LengthSquared()) <= connectedObject.PhysicsObject2D.SquaredForceRadius)))
                                {
                                    float directionSquared = directionVector.LengthSquared();
                                    // Division by squared distance: bodies at the same position
                                    // give infinity, so they get no force below.
                                    float force = physicsObject.PhysicsObject2D.Mass * connectedObject.PhysicsObject2D.Mass / (directionSquared);


                                    // Only the lighter or equal-mass body raises the event, and
                                    // only when both use the Default direction; with equal masses
                                    // each side of the outer loop raises one, so the pair is
                                    // reported twice.
                                    if ((directionSquared <= _JoinDistance * physicsObject.Transform2D.Scale.X) && (physicsObject.PhysicsObject2D.Mass <= connectedObject.PhysicsObject2D.Mass) && physicsObject.PhysicsObject2D.ForceDirection == (int)ForceDirection.Default && connectedObject.PhysicsObject2D.ForceDirection == (int)ForceDirection.Default)
                                    {
                                        _CollisionEventArgs.ColliderA = physicsObject;
                                        _CollisionEventArgs.ColliderB = connectedObject;

                                        EventManager.Instance.OnObjectsJoined(_CollisionEventArgs);
                                    }

                                    // Bodies at the same position have no direction to move along.
                                    if (directionSquared == 0) { continue; }

                                    directionVector.Normalize();
                                    Vector2 forceVector = directionVector * (_ForceConstant * force);

                                    forceVector *= isAttracted;

                                    // Worked numbers: masses 2 and 4 at distance 10 give force
                                    // 8/100 = 0.08; with a force constant of 50 that is 4, divided
                                    // by mass 2 it is 2, and times 128 it is 256.
                                    accelerationVector += (forceVector / physicsObject.PhysicsObject2D.Mass) * 128;
                                }
                            }
                        }
                    }
                    // Velocity changes only after all pairs are summed, and this component moves
                    // bodies only through exclusion snaps, so later bodies mostly read the same
                    // positions.
                    physicsObject.PhysicsObject2D.Velocity += accelerationVector * dt;
                }
            }
        }

        #endregion
    }
}
