namespace VallaTo.Common
{
    /// <summary>
    /// Default (0) takes the force matrix's value; any other value replaces it, and is also the
    /// force multiplier (-1 repels).
    /// </summary>
    public enum ForceDirection
    {
        RepelExclusion = -1,
        Default = 0,
        Inert = 2
    }
}
