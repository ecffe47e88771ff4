/*
 * Adds a constant acceleration, scaled by the frame time, to each live particle's Velocity every
 * update.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Applies a linearly increasing downward velocity based on dt (approximate gravity)
    /// </summary>
    [DataContract]
    public class GravityModifier : IModifier
    {
        private Vector2 mGravityDirection;

        [Description("The direction and force of gravity")]
        [DataMember]
        public Vector2 GravityDirection
        {
            get { return mGravityDirection; }
            set { mGravityDirection = value; }
        }

        /// <summary>
        /// Emitter2D.Update folds Velocity into Momentum and zeroes it before modifiers run, so
        /// this increment moves the particle from the next update on; with GravityDirection (0,
        /// 100) and dt 0.5, Momentum.Y later grows by 50.
        /// </summary>
        public void Process(float dt, ref Particle particle)
        {
            particle.Velocity += mGravityDirection * dt;
        }

        public string ShortTypeName()
        {
            return "Gravity Modifier";
        }
    }
}
