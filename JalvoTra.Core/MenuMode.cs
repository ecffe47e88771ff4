/*
 * Names which menu screen is shown, with None as the zero default.
 */
namespace JalvoTra.Core
{
    public enum MenuMode
    {
        None = 0,

        Main,

        Options,
        
        Leaderboards,
        
        Achievements
    }
}
