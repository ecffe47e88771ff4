/*
 * Names how a bubble reacts to player input, with None as the zero default.
 */
namespace JalvoTra.Core
{
    public enum BubbleInteraction
    {
        None = 0,
        TapToExplode,
    }
}
