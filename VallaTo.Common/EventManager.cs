/*
 * A single shared instance holds the engine's events, so a publisher and a subscriber only need to
 * reach EventManager.Instance, not each other. Handlers run synchronously inside the On* call, in
 * the order they subscribed.
 */
using System;

namespace VallaTo.Common
{
    /// <summary>
    /// The engine's event hub. Each On* method raises its event with the EventManager as sender.
    /// </summary>
    public class EventManager
    {
        /// <summary>
        /// Created once when the type initialises; Instance always returns this one object.
        /// </summary>
        private static readonly EventManager instance = new EventManager();

        public static EventManager Instance
        {
            get { return instance; }
        }

        public event EventHandler<AnimationEventArgs> AnimationEvent;
        public event EventHandler<AnimationEventArgs> AnimationFinishedEvent;
        public event EventHandler<Camera2DEventArgs> CameraEvent;
        public event EventHandler<CollisionEventArgs> CollisionEvent;
        public event EventHandler<CollisionEventArgs> ObjectsJoined;
        public event EventHandler<MessageBoxSceneEventArgs> MessageBoxSceneEvent;
        public event EventHandler<EventArgs> RestartGame;
        public event EventHandler<SceneEventArgs> SceneEvent;

        /// <summary>
        /// The ?. makes raising an event that has no subscribers do nothing rather than throw.
        /// </summary>
        public void OnAnimationEvent(AnimationEventArgs e) { AnimationEvent?.Invoke(this, e); }
        public void OnAnimationFinishedEvent(AnimationEventArgs e) { AnimationFinishedEvent?.Invoke(this, e); }
        /// <summary>
        /// This raises CameraEvent; the method and event names differ.
        /// </summary>
        public void OnCameraStateChanged(Camera2DEventArgs e) { CameraEvent?.Invoke(this, e); }
        public void OnCollisionEvent(CollisionEventArgs e) { CollisionEvent?.Invoke(this, e); }
        public void OnObjectsJoined(CollisionEventArgs e) { ObjectsJoined?.Invoke(this, e); }
        public void OnMessageBoxSceneEvent(MessageBoxSceneEventArgs e) { MessageBoxSceneEvent?.Invoke(this, e); }
        public void OnRestartGame(EventArgs e) { RestartGame?.Invoke(this, e); }
        public void OnSceneEvent(SceneEventArgs e) { SceneEvent?.Invoke(this, e); }
    }
}
