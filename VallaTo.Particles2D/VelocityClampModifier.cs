using System;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Clamps velocity of particles to predetermined maximum
    /// </summary>
    [DataContract]
    public class VelocityClampModifier : IModifier
    {
        private float mMaximumVelocity;
        /// <summary>
        /// Not serialised; deserialisation goes through the MaximumVelocity setter, which
        /// recomputes it.
        /// </summary>
        private float mMaximumSquared;        // Cached value to reduce per-particle calculation complexity (x^2+y^2=z).

        [DataMember]
        [Description("The maximum velocity of any given particle")]
        public float MaximumVelocity
        {
            get { return mMaximumVelocity; }
            set
            {
                mMaximumVelocity = value;
                mMaximumSquared = mMaximumVelocity * mMaximumVelocity;
            }
        }

        /// <summary>
        /// Compares squared lengths so particles under the limit need no square root. Maximum 5
        /// with Velocity (6, 8): 100 &gt; 25, length 10, result (3, 4). Only Velocity is limited,
        /// not Momentum.
        /// </summary>
        public void Process(float dt, ref Particle particle)
        {
            // Per component squared sum
            float sqSum = particle.Velocity.X * particle.Velocity.X + particle.Velocity.Y * particle.Velocity.Y;
            // Test to see if limit is within bounds
            if (sqSum > mMaximumSquared)
            {
                // Length of vector for normalisation
                float length = (float)Math.Sqrt(sqSum);

                // Normalise components and clamp
                particle.Velocity.X = (particle.Velocity.X / length) * mMaximumVelocity;
                particle.Velocity.Y = (particle.Velocity.Y / length) * mMaximumVelocity;
            }
        }

        public string ShortTypeName()
        {
            return "Velocity Clamp Modifier";
        }
    }
}
