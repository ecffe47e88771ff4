namespace VallaTo.Particles2D
{
    /// <summary>
    /// Modifiers run in list order on each active particle after it moves, so each sees the
    /// previous ones' writes.
    /// </summary>
    public interface IModifier
    {
        /// <summary>
        /// This method should alter a particle when it is attached to an emitter
        /// </summary>
        /// <param name="dt">The elapsed time since last update</param>
        /// <param name="particle">The particle being updated</param>
        void Process(float dt, ref Particle particle);

        /// <summary>
        /// Short type description for editor primarily
        /// </summary>
        /// <returns>The type as a conveniently displayed string</returns>
        string ShortTypeName();
    }
}
