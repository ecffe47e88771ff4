namespace VallaTo.Particles2D
{
    using System.Linq;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// The particle data structure
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// Availability flag
        /// </summary>
        public bool Active;

        /// <summary>
        /// Total seconds from game running to particle instantiation
        /// </summary>
        public float Inception;

        /// <summary>
        /// How long a given particle has existed
        /// </summary>
        public float Age;

        /// <summary>
        /// How long will this instance live?
        /// </summary>
        public float Lifespan;

        /// <summary>
        /// Facing
        /// </summary>
        public float Orientation;

        /// <summary>
        /// Location
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Velocity
        /// </summary>
        public Vector2 Velocity;

        /// <summary>
        /// Current impulse
        /// </summary>
        public Vector2 Momentum;

        /// <summary>
        /// Size
        /// </summary>
        public Vector2 Size;

        /// <summary>
        /// Colour
        /// </summary>
        public Vector4 Color;
    }
}
