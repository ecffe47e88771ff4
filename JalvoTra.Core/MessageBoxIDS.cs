/*
 * Identifies the message boxes the game can raise, such as continue or purchase prompts,
 * lost-progress confirmations, connection errors, two calibration steps and update notices; None
 * is zero.
 */
namespace JalvoTra.Core
{
    public enum MessageBoxIDS
    {
        None = 0,
        
        ContinueGame,
        
        BuyFullGame,
        
        QuitAndLoseProgress,
        
        RestartAndLoseProgress,
        
        CouldNotConnect,
        
        Instructions,
        
        Statistics,
        Calibrate1,
        Calibrate2,
        
        UpdateRequired,

        FeatureNotAvailable,

        TrialAchievementEarned
    }
}
