namespace VallaTo.Common
{
    /// <summary>
    /// TrackFinished is what a tracking camera raises when it reaches its target.
    /// </summary>
    public enum CameraEventType
    {
        None,
        Moved,
        TargetZoomReached,
        TargetReached,
        TrackFinished = TargetReached
    }
}
