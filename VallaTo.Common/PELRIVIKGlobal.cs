namespace VallaTo.Common
{
    /// <summary>
    /// Process-wide engine settings: the logical screen size every scene lays itself out for, and
    /// whether the player's own music is playing (then the game must not start or change music).
    /// </summary>
    public static class PELRIVIKGlobal
    {
        public static IntVector2 Resolution = new IntVector2(1024, 768);

        public static bool NoMusicAllowed;
    }
}
