/*
 * Moves and turns one PELRIVIKObject a step at a time from a velocity that is always assigned
 * through the Velocity setter, so every path (direct assignment, ApplyImpulse, Stop) gets the same
 * handling: the parent check, the MaxVelocity cap, the cached squared length and the rolling
 * rotation for this object and its linked objects. Update then reads that state to move the
 * position or the offset and to turn the object. It also drains EnergyTime and scales the sprite
 * animation speed. The constructor hands this instance to the object, so the object is wired up as
 * soon as the physics object exists.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.ObjectModel
{
    /// <summary>
    /// Simple 2D physics attached to one PELRIVIKObject: capped velocity, impulses, mass, rolling or
    /// heading-based rotation, energy drain and velocity-linked animation speed.
    /// </summary>
    public class Physics2DObject
    {
        #region Private Fields
        private PELRIVIKObject mPELRIVIKObject;
        private bool mResting;
        private bool mSleeping;
        private float _Mass;
        private float _ExclusionRadius;
        private bool mNoMoveWhenInactive = false;
        private int mMinVelocity;
        private float mMaxVelocity;
        private Vector2 mLastVelocity;
        private Vector2 mVelocity;
        /// <summary>
        /// Squared length of mVelocity, refreshed on every setter call so Update can test for
        /// motion without recomputing it.
        /// </summary>
        private float _VelocityLengthSquared = 0;
        private bool mChangeOffsetOnly = false;
        /// <summary>
        /// Works as a factor rather than a flag: any value above zero turns on rolling rotation and
        /// scales it.
        /// </summary>
        private float mUseRotationalVelocity;
        private bool mUseHeadingRotation;
        /// <summary>
        /// Heading from the previous moving frame, compared in Update so the sprite flip is only
        /// reconsidered when the direction changes.
        /// </summary>
        private float _LastHeading;
        private float _HeadingLerpFactor = 1;
        private bool mLinkRotationalVelocity;
        private float mRotationalVelocity;
        private float mEnergyTime;
        private float mBounciness;
        private bool mLinearBraking;
        private float mLinearBrakeVelocity = 1;
        private float mFriction = 0.99f;
        private int mObjectTypeID;
        private bool mWindAffected;
        private float mEffectDamper = 1;
        /// <summary>
        /// Stays false unless a Sprite2D existed when it was set, because Update reaches through
        /// Sprite2D without a null check.
        /// </summary>
        private bool _LinkVelocityToFPS;
        #endregion

        #region Constructor
        public Physics2DObject(PELRIVIKObject pelrivikObject)
            : this(pelrivikObject, 0, false)
        {
        }

        public Physics2DObject(PELRIVIKObject pelrivikObject, int objectTypeID)
            : this(pelrivikObject, objectTypeID, false)
        {
        }

        public Physics2DObject(PELRIVIKObject pelrivikObject, int objectTypeID, bool linkRotationalVelocity)
        {
            mPELRIVIKObject = pelrivikObject;
            mObjectTypeID = objectTypeID;
            mLinkRotationalVelocity = linkRotationalVelocity;
            // Registers this instance with its object; linked objects are later read through their
            // PhysicsObject2D in the Velocity setter.
            mPELRIVIKObject.SetPhysics2DObject(this);
        }
        #endregion

        #region Public Properties
        public PELRIVIKObject PELRIVIKObject
        {
            get { return mPELRIVIKObject; }
        }

        public bool Resting
        {
            get { return mResting; }
            set { mResting = value; }
        }

        public bool Sleeping
        {
            get { return mSleeping; }
            set { mSleeping = value; }
        }

        public bool Inert
        {
            get;
            set;
        }

        public float Mass
        {
            get { return _Mass; }
            set
            {
                // BaseMass follows the value only while the current mass is zero, e.g. Mass = 2
                // gives BaseMass 2 and later Mass = 4 leaves it at 2.
                if (_Mass == 0)
                {
                    BaseMass = value;
                }
                _Mass = value;
                // This is 1 - 1/mass, not 1/mass: mass 2 gives 0.5, mass 4 gives 0.75, and mass 0
                // gives float negative infinity rather than an exception.
                InverseMass = 1.0f - 1.0f / _Mass;
            }
        }

        public float BaseMass
        {
            get;
            private set;
        }

        public float InverseMass
        {
            get;
            private set;
        }

        public float SquaredForceRadius
        {
            get;
            set;
        }

        public float ExclusionRadius
        {
            get
            {
                return _ExclusionRadius;
            }
            set
            {
                _ExclusionRadius = value;
                // Kept in step with each assignment so callers can compare against squared
                // distances.
                SquaredExclusionRadius = value * value;
            }
        }

        public float SquaredExclusionRadius
        {
            get;
            private set;
        }

        public bool NoMoveWhenInactive
        {
            get { return mNoMoveWhenInactive; }
            set { mNoMoveWhenInactive = value; }
        }

        public int MinVelocity
        {
            get { return mMinVelocity; }
            set { mMinVelocity = value; }
        }

        public float MaxVelocity
        {
            get { return mMaxVelocity; }
            set { mMaxVelocity = value; }
        }

        public Vector2 LastVelocity
        {
            get { return mLastVelocity; }
        }

        public Vector2 Velocity
        {
            get { return mVelocity; }
            set
            {
                // A parented object that follows its parent's transform ignores the assignment
                // completely, leaving LastVelocity and rotation untouched, unless it is in offset
                // mode.
                if (!mChangeOffsetOnly && mPELRIVIKObject.Parent != null && !mPELRIVIKObject.UnlinkTransform)
                   return;

                mLastVelocity = mVelocity;
                mVelocity = value;
                // MaxVelocity of zero or below means no cap.
                if (mMaxVelocity > 0)
                {
                    mVelocity = PELRIVIKMathHelper.TruncateSquared(mVelocity, mMaxVelocity);
                }
                _VelocityLengthSquared = mVelocity.LengthSquared();
                if (mUseRotationalVelocity > 0)
                {
                    // Circumference of the bounding circle, so the rate works out to X velocity
                    // divided by the radius, times the factor: radius 10, X 20 and factor 1 give 2
                    // radians per second. Only X is used, and with the factor at zero the old rate
                    // is kept.
                    float circularDist = (float)Math.PI * (mPELRIVIKObject.BoundingShape.Radius * 2);
                    mRotationalVelocity = (mVelocity.X * (float)Math.PI * 2) / circularDist * mUseRotationalVelocity;

                }

                //linked objects should have exact same rotation
                for (int i = 0; i < mPELRIVIKObject.LinkedObjects.Count; ++i)
                {
                    PELRIVIKObject linkedObject = mPELRIVIKObject.LinkedObjects[i];
                    if (linkedObject.PhysicsObject2D != null)
                    {
                        if (linkedObject.PhysicsObject2D.LinkRotationalVelocity)
                        {
                            float circularDist = (float)Math.PI * (linkedObject.BoundingShape.Radius * 2);
                            // Each linked object uses its own radius and no factor, so rim speeds
                            // match even when the radii differ.
                            linkedObject.PhysicsObject2D.RotationalVelocity = (mVelocity.X * (float)Math.PI * 2) / circularDist;
                        }
                    }
                }
            }
        }

        public float VelocityLengthSquared
        {
            get { return _VelocityLengthSquared; }
        }

        public bool ChangeOffsetOnly
        {
            get { return mChangeOffsetOnly; }
            set { mChangeOffsetOnly = value; }
        }

        public float UseRotationalVelocity
        {
            get { return mUseRotationalVelocity; }
            set { mUseRotationalVelocity = value; }
        }

        public bool UseHeadingRotation
        {
            get { return mUseHeadingRotation; }
            set { mUseHeadingRotation = value; }
        }

        public float HeadingLerpFactor
        {
            get { return _HeadingLerpFactor; }
            set { _HeadingLerpFactor = value; }
        }

        public bool LinkRotationalVelocity
        {
            get { return mLinkRotationalVelocity; }
            set { mLinkRotationalVelocity = value; }
        }

        public float RotationalVelocity
        {
            get { return mRotationalVelocity; }
            set { mRotationalVelocity = value; }
        }

        public float EnergyTime
        {
            get { return mEnergyTime; }
            set { mEnergyTime = value; }
        }

        public float Bounciness
        {
            get { return mBounciness; }
            set { mBounciness = value; }
        }

        public bool LinearBraking
        {
            get { return mLinearBraking; }
            set { mLinearBraking = value; }
        }

        public float LinearBrakeVelocity
        {
            get { return mLinearBrakeVelocity; }
            set
            {
                if (value <= 0)
                {
                    // A rejected value leaves the previous brake velocity in place.
                    throw new Exception("Linear brake velocity cannot be less than or equal to zero");
                }
                mLinearBrakeVelocity = value;
            }
        }

        public float Friction
        {
            get { return mFriction; }
            set { mFriction = value; }
        }

        public int ObjectTypeID
        {
            get { return mObjectTypeID; }
            set { mObjectTypeID = value; }
        }

        public bool ResetToZeroRotation { get; set; }

        public bool WindAffected
        {
            get { return mWindAffected; }
            set { mWindAffected = value; }
        }

        public float EffectDamper
        {
            get { return mEffectDamper; }
            set { mEffectDamper = value; }
        }

        public int ForceDirection
        {
            get;
            set;
        }

        public bool LinkVelocityToFPS
        {
            set
            {
                // With no sprite the flag is forced off, whatever was asked.
                if (value && mPELRIVIKObject.Sprite2D != null)
                {
                    _LinkVelocityToFPS = true;
                }
                else
                {
                    _LinkVelocityToFPS = false;
                }
            }
        }


        #endregion
        #region Public Methods
        public void ApplyImpulse(Vector2 impulse)
        {
            // Replaces the velocity rather than adding to it.
            ApplyImpulse(impulse, false);
        }

        public void ApplyImpulse(Vector2 impulse, bool add)
        {
            if (add)
            {
                // Reads and then reassigns through the setter, so the cap and the parent rule also
                // apply to added impulses.
                Velocity += impulse;
            }
            else
            {
                Velocity = impulse;
            }
            // Wakes the object even when the setter ignored the new velocity.
            mSleeping = false;
        }

        public void Stop()
        {
            Velocity = Vector2.Zero;
            // Zeroed after the setter, since the setter leaves the old rate in place when
            // UseRotationalVelocity is zero.
            mRotationalVelocity = 0;
            mSleeping = true;
        }


        public void Update(float dt)
        {
            // Skips everything below, including energy drain and animation speed, not only
            // movement.
            if (mNoMoveWhenInactive && !mPELRIVIKObject.Active)
                return;

            if (mVelocity.X != 0 || mVelocity.Y != 0)
            {
                if (!mChangeOffsetOnly)
                {
                    // Integrates from NonOffsetPosition, e.g. velocity (100, 0) over dt 0.016
                    // moves 1.6 units along X.
                    mPELRIVIKObject.Transform2D.Position = mPELRIVIKObject.Transform2D.NonOffsetPosition + mVelocity * dt;
                }
                else
                {
                    // In offset mode only the offset moves, and the position is left as it is.
                    mPELRIVIKObject.Transform2D.Offset += mVelocity * dt;
                }
            }
            // Atan2(0, 0) is 0, but the length check below keeps a stopped object at its last
            // rotation.
            float heading = (float)Math.Atan2(mVelocity.Y, mVelocity.X);
            if (mUseHeadingRotation)
            {
                if (_VelocityLengthSquared > 0)
                {
                    if (heading != _LastHeading && mPELRIVIKObject.Sprite2D != null)
                    {
                        float deg = MathHelper.ToDegrees(heading);
                        // Headings beyond ±90 degrees point left; the vertical flip is OR-ed in,
                        // but turning back right resets every sprite effect to None.
                        if (deg > 90 || deg < -90)
                        {
                            mPELRIVIKObject.Sprite2D.SpriteEffect |= SpriteEffects.FlipVertically;
                        }
                        else
                        {
                            mPELRIVIKObject.Sprite2D.SpriteEffect = SpriteEffects.None;
                        }
                    }
                    _LastHeading = heading;
                    // Blends from the current rotation towards the travel direction by
                    // HeadingLerpFactor.
                    heading = PELRIVIKMathHelper.ArcLerp(mPELRIVIKObject.Transform2D.Rotation, heading, _HeadingLerpFactor);
                    mPELRIVIKObject.Transform2D.Rotation = heading;
                }

            }
            else
            {
                // Heading mode and rotational velocity are exclusive; the rolling rate only
                // matters here.
                mPELRIVIKObject.Transform2D.Rotation += mRotationalVelocity * dt;
            }

            if (mEnergyTime > 0)
            {
                // Drains only while some axis has magnitude of at least 0.5, so (0.3, -0.4) costs
                // no energy; the value can drop below zero before draining stops.
                if (mVelocity.X <= -.5f || mVelocity.X >= .5f ||
                    mVelocity.Y <= -.5f || mVelocity.Y >= .5f)
                {
                    mEnergyTime -= dt;
                }
            }

            // With no MaxVelocity (uncapped) there is nothing to measure the speed against.
            if (_LinkVelocityToFPS && mMaxVelocity > 0)
            {
                // Squared speed is compared against the unsquared cap: with MaxVelocity 10, speed
                // 2 gives 4/10 = 0.4 and a multiplier of 2.2, and any speed from about 3.16 up
                // saturates at 4.
                float normalVelocity = Math.Min(1, mVelocity.LengthSquared() / mMaxVelocity);
                mPELRIVIKObject.Sprite2D.AnimationComponent.FPSMultiplier = 1 + 3 * normalVelocity;
            }
        }

        #endregion
    }
}
