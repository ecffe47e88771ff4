namespace JalvoTra.Core
{
/// <summary>
/// Enumeration that contains all achievement names that can be unlocked in the game.
/// </summary>
    public enum AchievementNames
    {
        /// <summary>
        /// You made it through your very first level (the highest level if you've already played) on Normal Difficulty!
        /// </summary>
        AbsoluteBeginner,

        /// <summary>
        /// You played a 60 minute session of JalvoTra!
        /// </summary>
        Committed,

        /// <summary>
        /// You reached 180 minutes of play-time in total!
        /// </summary>
        RockTheSeaFloor,

        /// <summary>
        /// You made it through 9 levels (the highest level if you've already played) on Normal Difficulty!
        /// </summary>
        MonstaSkills,

        /// <summary>
        /// You saved the goldfish 5 times!
        /// </summary>
        GoldfishRescue,
        
        /// <summary>
        /// You played JalvoTra for 10 minutes without the herd!
        /// </summary>
        Loner,
        
        /// <summary>
        /// You used a boomer to reach a multiplier of 90 or more!
        /// </summary>
        Terminator,
        
        /// <summary>
        /// You shot a 30 multiplier in Fish Hunt mode!
        /// </summary>
        Sharpshooter,
        
        /// <summary>
        /// You collected 20 crosshairs in Fish Hunt mode!
        /// </summary>
        Survivor,
        
        /// <summary>
        /// You reached a multiplier of 100 or more with one bubble!
        /// </summary>
        PointBreak,
        
        /// <summary>
        /// You hooked a shield in Fish Hook mode!
        /// </summary>
        CaptainHook,
        
        /// <summary>
        /// You cleared your first level in Fish Hook mode!
        /// </summary>
        ControlFreak,
        
        /// <summary>
        /// You played JalvoTra on a sweet day!
        /// </summary>
        HappyBirthday,
        
        /// <summary>
        /// You earned 20 bonus bubbles in any mode!
        /// </summary>
        PureGold,
    }
}
