namespace VallaTo.Common
{
    /// <summary>
    /// The scene manager raises SceneAdded and SceneRemoved; the game's names are those events.
    /// </summary>
    public enum SceneEventType
    {
        SceneAdded,
        SceneRemoved,
        LoadComplete = SceneAdded,
        RemoveFromManager = SceneRemoved,
        ExittingScene = SceneRemoved
    }
}
