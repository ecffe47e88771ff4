using System;

namespace VallaTo.Common
{
    /// <summary>
    /// Event data holding a scene event type and the Type of the scene.
    /// </summary>
    public class SceneEventArgs : EventArgs
    {
        public SceneEventType SceneEventType;
        public Type SceneType;
    }
}
