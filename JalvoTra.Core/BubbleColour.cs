/*
 * Names the bubble colours, with Neutral as zero; Count is 5, the number of entries before it.
 */
namespace JalvoTra.Core
{
    public enum BubbleColour
    {
        Neutral = 0,
        Red,
        Green,
        Blue,
        Yellow,
        Count,
    }
}
