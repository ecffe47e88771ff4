/*
 * Lists the game modes; Count is 6, covering None plus five modes.
 */
namespace JalvoTra.Core
{
    public enum GameType
    {
        None = 0,

        Endurance,
        
        TimeAttack,
        
        FishHunt,
        
        FishHook,

        FishTank,

        Count
    }
}
