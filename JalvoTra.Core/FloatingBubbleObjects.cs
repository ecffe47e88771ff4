namespace JalvoTra.Core
{
    /// <summary>
    /// None is zero, so a default value means no object.
    /// </summary>
    public enum FloatingBubbleObjects
    {
        None = 0,

        //Mini Fishy Bubble for Multiplier XP
        BubbleFishScore,

        //Mini Fishy Bubble 
        BubbleFishBomb,

        //Mini Fishy Bubble
        BubbleFishCleanPollution,

        //Mini Fishy Bubble
        BubbleFishSlowTime,

        //Collecting this container gives you an extra life
        WasteContainer,

    }
}
