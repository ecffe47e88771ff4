namespace VallaTo.Common
{
    /// <summary>
    /// An animation that ends raises Idle, so Finished and AnimationFinished are that status.
    /// </summary>
    public enum AnimEventStatus
    {
        Idle,
        Key,
        Reset,
        Looping,
        Finished = Idle,
        AnimationFinished = Idle
    }
}
