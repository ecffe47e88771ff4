namespace VallaTo.Common
{
    /// <summary>
    /// SwapDirection (the default) bounces between the limits; Loop is a continuous Wrap.
    /// </summary>
    public enum WrapBehaviour
    {
        SwapDirection,
        ClampInvert,
        Wrap,
        Loop = Wrap
    }
}
