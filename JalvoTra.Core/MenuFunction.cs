/*
 * Enumerates menu actions, from the game modes through achievements, sound, options, purchase and
 * pause commands to Back. Count comes last, so it is 20, the number of actions before it.
 */
namespace JalvoTra.Core
{
    public enum MenuFunction
    {
        Endurance = 0,

        TimeAttack,

        FishHunt,

        FishHook,

        FishTank,

        Achievements,

        Leaderboard,

        EffectsMute,

        MusicMute,

        Options,

        BuyFullGame,

        Resume,

        Restart,

        Exit,
        
        Calibrate,

        Info,

        Hints,
        
        Ringtone,
        
        WindowedFullScreen,

        Back,

        Count
    }
}
