namespace VallaTo.Common
{
    /// <summary>
    /// Stored in content by its name (the resource data) and as an int (the built content).
    /// </summary>
    public enum LoopBehaviour
    {
        Loop = 0,
        NotLooping = 1,
        Pendulum = 2,
        DisableGameObject = 3
    }
}
