/*
 * Blends a particle's colour from StartColor to EndColor in step with its Age. It is applied once
 * per update to each live particle by the emitter it is attached to.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    [DataContract]
    public class ColourModifier : IModifier
    {
        private Vector4 mStartColor;
        private Vector4 mEndColor;

        [Description("The start colour of the particle")]
        [DataMember]
        public Vector4 StartColor
        {
            get { return mStartColor; }
            set { mStartColor = value; }
        }

        [Description("The end colour of the particle")]
        [DataMember]
        public Vector4 EndColor
        {
            get { return mEndColor; }
            set { mEndColor = value; }
        }

        /// <summary>
        /// The blend uses Age directly as the weight, and Age counts seconds since release, so each
        /// channel equals EndColor at Age 1 and keeps changing at the same rate after that; for
        /// example, with start X 1, end X 0 and Age 0.25, X becomes 0.75.
        /// </summary>
        public void Process(float dt, ref Particle particle)
        {
            particle.Color.X = mStartColor.X + (mEndColor.X - mStartColor.X) * particle.Age;
            particle.Color.Y = mStartColor.Y + (mEndColor.Y - mStartColor.Y) * particle.Age;
            particle.Color.Z = mStartColor.Z + (mEndColor.Z - mStartColor.Z) * particle.Age;
            particle.Color.W = mStartColor.W + (mEndColor.W - mStartColor.W) * particle.Age;
        }

        public string ShortTypeName()
        {
            return "Color Modifier";
        }
    }
}
