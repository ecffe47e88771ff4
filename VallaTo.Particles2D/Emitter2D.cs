using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Subclasses supply only the release shape. This base owns a fixed pool whose particles are
    /// reused through a queue after Initialise.
    /// </summary>
    [DataContract]
    public abstract class Emitter2D
    {
        /// <summary>
        /// Not serialised, so a deserialised emitter reads false and Trigger and Update do nothing
        /// until Initialise is called.
        /// </summary>
        private bool mInitialised;

        /// <summary>
        /// Enabled property to control triggering
        /// </summary>
        private bool mEnabled;

        #region Initialisation Setting

        /// <summary>
        /// Maximum particles available for release
        /// </summary>
        [DataMember]
        private int mMaxParticles;

        /// <summary>
        /// How long (in seconds) each particle is functional
        /// </summary>
        [DataMember]
        private float mParticleLifespan;

        #endregion

        #region Release Settings

        /// <summary>
        /// Quantity of particles released each time <see cref="Trigger"/> is called.
        /// </summary>
        private int mReleaseQuantity;

        /// <summary>
        /// The initial colour of each particle
        /// </summary>
        private Vector4 mReleaseColour;

        /// <summary>
        /// The initial size of each particle
        /// </summary>
        private Vector2 mReleaseSize;

        /// <summary>
        /// Velocity of separated particles
        /// </summary>
        private float mReleaseSpeed;

        /// <summary>
        /// The initial momentum of each particle
        /// </summary>
        private Vector2 mReleaseImpulse;

        #endregion

        #region Internal Variables

        /// <summary>
        /// The pool of particles used
        /// </summary>
        private Particle[] mParticles;

        /// <summary>
        /// Queue to track available and active particle instances
        /// </summary>
        private Queue<Particle> mInactiveParticles;

        /// <summary>
        /// The modifier set for this emitter, triggers adjustments to the particles
        /// </summary>
        [DataMember]
        private List<IModifier> mModifiers;

        #endregion

        #region Support Variables

        /// <summary>
        /// The emitter's own clock, advanced only by Update; release times and expiry are both
        /// measured against it.
        /// </summary>
        private float mTotalSeconds;

        #endregion

        #region Properties

        /// <summary>
        /// Returns whether the <see cref="Initialise"/> method has been called on the instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Initialised
        {
            get { return mInitialised; }
        }

        /// <summary>
        /// Controls whether or not the emitter will Trigger
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        /// <summary>
        /// The maximum capacity of the emitter, set during Initialisation
        /// </summary>
        public int MaxParticles
        {
            // No setter; the pool size changes only by calling Initialise again, which discards
            // all live particles.
            get { return mMaxParticles; }
        }

        /// <summary>
        /// The lifespan in seconds and fractions thereof for particles, set during Initialisation
        /// </summary>
        [Description("The lifespan of each particle in whole and fractional seconds")]
        public float ParticleLifespan
        {
            get { return mParticleLifespan; }
        }


        /// <summary>
        /// When the pool runs dry, the rest of that call's releases are dropped, not deferred. Zero
        /// or less releases nothing.
        /// </summary>
        [Category("Release")]
        [Description("The quantity of particles to be released when the emitter is triggered")]
        [DataMember]
        public int ReleaseQuantity
        {
            get { return mReleaseQuantity; }
            set { mReleaseQuantity = value; }
        }

        [DataMember]
        [Category("Release")]
        [Description("The initial colour of particles on release - modifiers may change this value immediately")]
        public Vector4 ReleaseColour
        {
            get { return mReleaseColour; }
            set { mReleaseColour = value; }
        }

        [Category("Release")]
        [DataMember]
        [Description("The initial scale multiplier of particles on release - modifiers may change this value immediately")]
        public Vector2 ReleaseSize
        {
            get { return mReleaseSize; }
            set { mReleaseSize = value; }
        }

        /// <summary>
        /// Scales the force from CalculateForceAndOffset; the result joins momentum on the next
        /// Update.
        /// </summary>
        [Description("The initial speed of particles - combines with the shape of the emitter")]
        [DataMember]
        [Category("Release")]
        public float ReleaseSpeed
        {
            get { return mReleaseSpeed; }
            set { mReleaseSpeed = value; }
        }
        
        [Category("Release")]
        [DataMember]
        [Description("The initial momentum of particles")]
        public Vector2 ReleaseImpulse
        {
            get { return mReleaseImpulse; }
            set { mReleaseImpulse = value; }
        }

        /// <summary>
        /// The whole pool, inactive particles included; readers must check Active.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Particle[] Particles
        {
            get { return mParticles; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<IModifier> Modifiers
        {
            get { return mModifiers; }
        }

        #endregion

        /// <summary>
        /// Initialise this instance
        /// </summary>
        /// <param name="maxParticles">The pool size</param>
        /// <param name="particleLifespan">How long will each particle be functional?</param>
        /// <param name="modifiers">Modifiers to be associated with the emitter</param>
        public void Initialise(int maxParticles, float particleLifespan, params IModifier[] modifiers)
        {
            // Instantiate particle pool and support data structures
            mMaxParticles = maxParticles;
            // Calling this again replaces the pool, queue and modifier list, including modifiers
            // restored by deserialisation. A null modifiers array throws on modifiers.Length.
            mParticleLifespan = particleLifespan;
            mParticles = new Particle[maxParticles];
            mInactiveParticles = new Queue<Particle>(maxParticles);

            // Initialise particles and enqueue
            for (int i = 0; i < maxParticles; i++)
            {
                // Particle is a class, so the array and the queue hold the same instances; flags
                // set through one are seen through the other.
                Particle p = new Particle();
                mParticles[i] = p;
                mInactiveParticles.Enqueue(p);
            }

            // Copy modifiers to internal list
            if (modifiers.Length > 0)
                mModifiers = new List<IModifier>(modifiers);
            else
                mModifiers = new List<IModifier>();

            // Set active flag
            mEnabled = true;

            // Set initialisation flag
            mInitialised = true;
        }

        /// <summary>
        /// Scans modifier list to verify modifier is not already in the effect, appends if not
        /// </summary>
        /// <param name="modifier">The modifier to attach</param>
        public void AddModifier(IModifier modifier)
        {
            // The shown modifiers do not override Equals, so this rejects only the same instance
            // twice.
            if (!mModifiers.Contains(modifier))
                mModifiers.Add(modifier);
        }

        /// <summary>
        /// Scans modifier list to remove modifier from effect
        /// </summary>
        /// <param name="modifier">The modifier to remove</param>
        public void RemoveModifier(IModifier modifier)
        {
            if (mModifiers.Contains(modifier))
                mModifiers.Remove(modifier);
        }

        /// <summary>
        /// Removes the modifier from the given index
        /// </summary>
        /// <param name="index">The index</param>
        public void RemoveModifier(int index)
        {
            mModifiers.RemoveAt(index);
        }

        /// <summary>
        /// Releases <see cref="ReleaseQuantity"/> Particles at <paramref name="triggerPos"/>
        /// </summary>
        /// <param name="triggerPos">The centre of emission</param>
        public void Trigger(Vector2 triggerPos)
        {
            if (!mInitialised || !mEnabled)
                return;
            // Release requested quantity
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                // If enough inactive particles are available
                if (mInactiveParticles.Count > 0)
                {
                    // Calculate motive force and positional offset
                    Vector2 force;
                    Vector2 offset;
                    // Called only when a particle is free, once per particle, so each gets its own
                    // random shape values.
                    CalculateForceAndOffset(out force, out offset);

                    // Get inactive particle instance from pool
                    Particle p = mInactiveParticles.Dequeue();

                    // Initialise/re-initialise variables
                    p.Inception = mTotalSeconds;
                    p.Lifespan = mParticleLifespan;
                    p.Position = triggerPos + offset;
                    p.Momentum = mReleaseImpulse;
                    p.Color = mReleaseColour;
                    p.Size = mReleaseSize;
                    p.Orientation = 0.0f;
                    // Modifiers interpolate from Age, so a reused particle must restart at zero.
                    p.Age = 0.0f;
                    // A one-shot push: Update adds it to Momentum and then clears it.
                    p.Velocity = force * mReleaseSpeed;
                    p.Active = true;
                }
            }
        }

        /// <summary>
        /// Advance the state of this emitter
        /// </summary>
        /// <param name="dt">The time elapsed since the last update</param>
        public void Update(float dt)
        {
            if (!mInitialised)
                return;
            // Accumulate total elapsed time
            mTotalSeconds += dt;

            // Iterate through each particle
            for (int i = 0; i < mParticles.Length; i++)
            {
                // Each active particle advances in this order: Age, Velocity folded into Momentum
                // and cleared, Position moved by Momentum * dt, then modifiers. Velocity that
                // modifiers add therefore moves the particle only from the next Update.
                Particle p = mParticles[i];

                // Only active particles are updated
                if (p.Active)
                {
                    // Check lifespan and enqueue unavailable particles
                    float tickLife = mTotalSeconds - p.Inception;
                    // Lifespan 2 with Inception 5 expires once the clock reaches 7. An expiring
                    // particle is not moved that frame.
                    if (tickLife >= mParticleLifespan)
                    {
                        // Cleared first so the particle is skipped from now on and queued only
                        // once; the queue hands out the earliest expired particle first.
                        p.Active = false;
                        mInactiveParticles.Enqueue(p);
                    }
                    // Processing of active particles
                    else
                    {
                        // Calculate Age
                        p.Age += dt;

                        // Add velocity to momentum
                        p.Momentum += p.Velocity;

                        // Wipe velocity
                        p.Velocity = Vector2.Zero;

                        // Apply momentum
                        p.Position += p.Momentum * dt;

                        // Process modifiers
                        if (mModifiers != null)
                            for (int j = 0; j < mModifiers.Count; j++)
                                mModifiers[j].Process(dt, ref p);
                    }
                }
            }
        }

        /// <summary>
        /// Must set force to a direction that Trigger scales by ReleaseSpeed, and offset relative
        /// to the trigger position.
        /// </summary>
        protected abstract void CalculateForceAndOffset(out Vector2 force, out Vector2 offset);
        public abstract string ShortTypeName();
    }
}
