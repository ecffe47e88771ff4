/*
 * Names the play states, from a new level through playing and pausing to level transitions.
 */
namespace JalvoTra.Core
{
    public enum GameState
    {
        None = 0,
        
        NewLevel,
        
        Playing,
        
        Paused,

        LevelTransitionOn,

        LevelTransitionOff
    }

}
