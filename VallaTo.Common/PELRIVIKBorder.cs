namespace VallaTo.Common
{
    /// <summary>
    /// The screen edge an object left by.
    /// </summary>
    public enum PELRIVIKBorder
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
