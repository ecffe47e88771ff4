/*
 * Numbers the game's fonts from zero, covering score, menu, credit, display and leaderboard text.
 */
namespace JalvoTra.Core
{
    public enum FontIDS
    {
        ScoreFont = 0,
        
        MultiplierFont,
        
        LoadingFont,
        
        MenuFont,

        CreditFontBold,
        
        CreditFont,

        LargeDisplayFont,

        SmallDisplayFont,

        LeaderboardFont
    }
}
