/*
 * Tags physics object kinds; Bubble is explicitly 1, and Count, last, is 8.
 */
namespace JalvoTra.Core
{
    public enum PhysicsIDS
    {
        None = 0,
        Bubble = 1,
        FeederFish,
        Fish,
        Goldfish,
        Meter,
        WasteCanBubble,
        Food,
        Count
    }
}
