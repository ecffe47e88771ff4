/*
 * Runs a 2D physics step over two separately registered sets of objects. Update first tests every
 * ordered pair of active colliders with the test its collision matrix names for their type IDs,
 * and raises a collision event for each hit. It then lets each added component process the physics
 * object list, in the order the components were added. The explode methods switch an object's type
 * to NoCollider and change its sprite to an explosion animation. A single CollisionEventArgs is
 * reused for every collision event.
 */
using System;
using System.Collections.Generic;

using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework;

namespace VallaTo.Physics
{
    public class PhysicsManager2D
    {
        /// <summary>
        /// Bodies passed to the components each step. List.Add does not reject duplicates, so an
        /// object added twice is processed twice.
        /// </summary>
        private List<PELRIVIKObject> mPhysicsObjects = new List<PELRIVIKObject>();
        /// <summary>
        /// Colliders tested pairwise in Update; an object can be in both lists.
        /// </summary>
        private List<PELRIVIKObject> mCollisionObjects = new List<PELRIVIKObject>();

        private PhysicsEventArgs mEventArgs;
        private CollisionEventArgs mCollisionEventArgs;

        /// <summary>
        /// Indexed [o1 ObjectTypeID, o2 ObjectTypeID]. Each collider's type ID must be a valid
        /// index, including when paired with itself, because the lookup runs before the self check.
        /// </summary>
        private CollisionType[,] mCollisionMatrix;

        /// <summary>
        /// Run in insertion order, so the order of AddComponent calls decides which component sees
        /// which velocity and position changes first.
        /// </summary>
        private List<IPhysics2DComponent> mComponents;

        /// <summary>
        /// A manager with no collision checks.
        /// </summary>
        public PhysicsManager2D()
            : this(new CollisionType[0, 0])
        {
        }

        public PhysicsManager2D(CollisionType[,] collisionMatrix)
        {
            mCollisionMatrix     = collisionMatrix;
            mEventArgs           = new PhysicsEventArgs(null, PhysicsEventType.None);
            mCollisionEventArgs  = new CollisionEventArgs(null, null);

            mComponents          = new List<IPhysics2DComponent>();
        }
    

        /// <summary>
        /// Recursive: clears the collision type, switches the sprite to the explosion animation,
        /// then repeats for each linked object. An object without a Sprite2D is left unchanged and
        /// its links are not followed.
        /// </summary>
        private void ExplodeObjectsInPlace(PELRIVIKObject pelrivikObject, TextureResource fxRes)            
        {          
            if (pelrivikObject.Sprite2D != null)
            {
                if (pelrivikObject.PhysicsObject2D != null)
                {
                    pelrivikObject.PhysicsObject2D.ObjectTypeID = (int)CollisionID.NoCollider;                    
                }

                pelrivikObject.Sprite2D.SetTextureResource(fxRes, "BigExplosion");
                pelrivikObject.Sprite2D.AnimationComponent.SetAnimation("Explode");                

                for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)            
                {
                    this.ExplodeObjectsInPlace(pelrivikObject.LinkedObjects[i], fxRes);                
                }                       
            }
        }

        public void AddComponent(IPhysics2DComponent component)
        {
            mComponents.Add(component);
        }

        /// <summary>
        /// Only objects with a physics body are accepted, because the components read
        /// PhysicsObject2D on every element without null checks.
        /// </summary>
        public void AddObject(PELRIVIKObject pelrivikObject)
        {
            if (pelrivikObject.PhysicsObject2D == null)
            { 
                throw new Exception("Object must have a physics body to be added to the physics manager");            
            }            
            mPhysicsObjects.Add(pelrivikObject);
        }

        public void AddCollider(PELRIVIKObject pelrivikObject)
        {
            if (pelrivikObject.PhysicsObject2D == null)
            {
                throw new Exception("Collider must have a physics body to be added to the physics manager");
            }            
            mCollisionObjects.Add(pelrivikObject);
        }

        /// <summary>
        /// List.Remove drops the first matching entry and does nothing if the object isn't
        /// registered.
        /// </summary>
        public void RemoveCollider(PELRIVIKObject pelrivikObject)
        {
            this.mCollisionObjects.Remove(pelrivikObject);
        }

        /// <summary>
        /// Unlike ExplodeInPlace, this stops the body and unlinks before the sprite swap, and it
        /// does not recurse; the loop reaches only objects still in LinkedObjects after
        /// UnlinkAllObjects(false).
        /// </summary>
        public void ExplodeObject(PELRIVIKObject pelrivikObject, TextureResource fxRes, int blastPower)
        {            
            if (pelrivikObject.PhysicsObject2D != null)
            {
                pelrivikObject.PhysicsObject2D.ObjectTypeID = (int)CollisionID.NoCollider;
                pelrivikObject.PhysicsObject2D.Stop();
            }
            pelrivikObject.UnlinkAllObjects(false);         
                       
            if (pelrivikObject.Sprite2D != null)
            {
                pelrivikObject.Sprite2D.SetTextureResource(fxRes, "BigExplosion");
                pelrivikObject.Sprite2D.AnimationComponent.SetAnimation("Explode");
            }

            for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)
            {
                pelrivikObject.LinkedObjects[i].SetExplodeVelocity(blastPower);
            }          
        }

        public void ExplodeInPlace(PELRIVIKObject pelrivikObject, TextureResource fxRes)
        { 
            this.ExplodeObjectsInPlace(pelrivikObject, fxRes);
        }

        public void SetExplosion(float radius, float power)
        {
        }

        public void Update(float dt)
        {
            // Ordered pairs: a hit between A and B is raised as (A, B) and again as (B, A) when
            // both matrix entries name a test that hits. Cost is n² lookups per step.
            for (int i = 0; i < this.mCollisionObjects.Count; ++i)
            {
                PELRIVIKObject o1 = this.mCollisionObjects[i];
                if (o1.Active)
                {         
                    for (int j = 0; j < this.mCollisionObjects.Count; ++j)
                    {                        
                        PELRIVIKObject o2 = this.mCollisionObjects[j];
                        // Looked up before the checks below, so inactive or identical pairs still
                        // need valid indices.
                        CollisionType cType = mCollisionMatrix[o1.PhysicsObject2D.ObjectTypeID, o2.PhysicsObject2D.ObjectTypeID];

                        if (!o1.Equals(o2) && cType != CollisionType.None && o2.Active)
                        {
                            switch (cType)
                            {
                                case VallaTo.Common.CollisionType.Pixel:
                                    if (CollisionHelper.PixelToPixelCollision(o1, o2))
                                    {
                                        // The shared args object is overwritten for every hit, so
                                        // handlers must copy the colliders if they keep them.
                                        mCollisionEventArgs.ColliderA = o1;
                                        mCollisionEventArgs.ColliderB = o2;
                                        EventManager.Instance.OnCollisionEvent(mCollisionEventArgs);
                                    }
                                    break;
                                case VallaTo.Common.CollisionType.AABB:
                                    if (CollisionHelper.IntersectBounds(o1, o2) == true)
                                    {
                                        mCollisionEventArgs.ColliderA = o1;
                                        mCollisionEventArgs.ColliderB = o2;
                                        EventManager.Instance.OnCollisionEvent(mCollisionEventArgs);
                                    }
                                    break;
                                case VallaTo.Common.CollisionType.Circle:
                                    if (CollisionHelper.CirclesIntersect(o1, o2) == true)
                                    {
                                        mCollisionEventArgs.ColliderA = o1;
                                        mCollisionEventArgs.ColliderB = o2;
                                        EventManager.Instance.OnCollisionEvent(mCollisionEventArgs);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // Components run after the collision events, so handlers see positions from before
            // this step's forces.
            for (int i = 0; i < mComponents.Count; ++i)
            {
                mComponents[i].Process(dt, mPhysicsObjects);
            }
        }
    }

}
