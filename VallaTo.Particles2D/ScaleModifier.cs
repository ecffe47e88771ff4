/*
 * Sets a particle's size each update from its Age, using two linear segments that meet at
 * MidPoint. This overwrites the ReleaseSize the emitter gave the particle on release.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Interpolates the size of the particle from a given start to end point with a pivot at an absolute amount of age
    /// </summary>
    [DataContract]
    public class ScaleModifier : IModifier
    {
        private Vector2 mStartSize;
        private Vector2 mMiddleSize;
        private float mMidPoint;
        private Vector2 mEndSize;

        [DataMember]
        [Description("The initial size of the particle")]
        public Vector2 StartSize
        {
            get { return mStartSize; }
            set { mStartSize = value; }
        }

        [DataMember]
        [Description("The size of each particle at the proscribed mid-point")]
        public Vector2 MiddleSize
        {
            get { return mMiddleSize; }
            set { mMiddleSize = value; }
        }

        [Description("The point at which the middle size should take effect")]
        [DataMember]
        public float MidPoint
        {
            get { return mMidPoint; }
            set { mMidPoint = value; }
        }

        [Description("The final size of the particle")]
        [DataMember]
        public Vector2 EndSize
        {
            get { return mEndSize; }
            set { mEndSize = value; }
        }

        /// <summary>
        /// Before MidPoint, size moves from StartSize to MiddleSize; from MidPoint onward it moves
        /// from MiddleSize to EndSize, reaching EndSize at Age 1. For example, with StartSize
        /// (1,1), MiddleSize (3,3), EndSize (0,0) and MidPoint 0.5, Age 0.25 gives 1 + 2 × 0.5 = 2,
        /// and Age 0.75 gives 3 − 3 × 0.5 = 1.5.
        /// </summary>
        public void Process(float dt, ref Particle particle)
        {
            if (particle.Age < mMidPoint)
            {
                particle.Size = mStartSize + (mMiddleSize - mStartSize) * (particle.Age / (mMidPoint));
            }
            else
            {
                // With MidPoint 0 the first branch is never taken, so this segment covers the
                // whole life.
                particle.Size = mMiddleSize + (mEndSize - mMiddleSize) * ((particle.Age - mMidPoint) / (1.0f - mMidPoint));
            }
        }

        public string ShortTypeName()
        {
            return "Scale Modifier";
        }
    }
}
