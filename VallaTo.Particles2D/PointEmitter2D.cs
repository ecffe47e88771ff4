/*
 * Releases each particle exactly at the trigger position, headed in a random direction given by
 * RandomHelper.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using System.Runtime.Serialization;

namespace VallaTo.Particles2D
{
    /// <summary>
    /// Will emit particles from a single point origin in random directions
    /// </summary>
    [DataContract]
    public class PointEmitter2D : Emitter2D
    {
        public PointEmitter2D(int maxParticles, float particleLifespan, params IModifier[] modifiers)
        {
            Initialise(maxParticles, particleLifespan, modifiers);
        }

        /// <summary>
        /// A zero offset keeps the spawn point at triggerPos, and Trigger multiplies this force by
        /// ReleaseSpeed to set each particle's starting velocity.
        /// </summary>
        protected override void CalculateForceAndOffset(out Vector2 force, out Vector2 offset)
        {
            force = RandomHelper.NextUnitVector();
            offset = Vector2.Zero;
        }

        public override string ShortTypeName()
        {
            return "Point Emitter";
        }
    }
}
