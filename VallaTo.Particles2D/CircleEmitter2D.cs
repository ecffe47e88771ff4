using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Will emit particles from a circular origin.
    /// </summary>
    [DataContract]
    public class CircleEmitter2D : Emitter2D
    {
        private float mRadius;      // The radius of the emission circle
        private bool mRing;         // True to emit particles on the circle edge only
        private bool mRadiate;      // True to radiate particles directly away from the circle

        /// <summary>
        /// Builds the pool immediately, so Trigger works right after construction.
        /// </summary>
        public CircleEmitter2D(int maxParticles, float particleLifespan, params IModifier[] modifiers)
        {
            Initialise(maxParticles, particleLifespan, modifiers);
        }

        [Description("The radius of the emission circle")]
        [DataMember]
        public float Radius
        {
            get { return mRadius; }
            set { mRadius = value; }
        }

        [DataMember]
        [Description("True to spawn particles on the circle edge only")]
        public bool Ring
        {
            get { return mRing; }
            set { mRing = value; }
        }

        [DataMember]
        [Description("True if particles should radiate away from the circle edge")]
        public bool Radiate
        {
            get { return mRadiate; }
            set { mRadiate = value; }
        }

        /// <summary>
        /// With Ring the random direction is scaled by Radius itself; otherwise by Radius times a
        /// NextFloat value. With Radiate the force reuses the offset's direction, so particles move
        /// straight out from the centre; otherwise a second direction is drawn. Radius 0 releases
        /// everything from the trigger point.
        /// </summary>
        protected override void CalculateForceAndOffset(out Vector2 force, out Vector2 offset)
        {
            // Generate UNIT offset from the circle centre
            Vector2 unitOffset = RandomHelper.NextUnitVector();

            // Calculate scaling of the offset
            float schalar = mRing ? mRadius : mRadius * RandomHelper.NextFloat();

            // Scale out offset appropriately
            offset = new Vector2()
            {
                X = unitOffset.X * schalar,
                Y = unitOffset.Y * schalar
            };

            // Radiate : Force direction identical to offset
            force = mRadiate ? unitOffset : RandomHelper.NextUnitVector();
        }

        public override string ShortTypeName()
        {
            return "Circle Emitter";
        }
    }
}
