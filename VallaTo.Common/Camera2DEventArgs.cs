/*
 * Event data that hands a Camera2D to the PELRIVIKEventArgs base constructor and adds a settable
 * CameraEventType telling which camera event occurred.
 */
namespace VallaTo.Common
{
    public class Camera2DEventArgs : PELRIVIKEventArgs
    {
        private CameraEventType mEventType;

        public Camera2DEventArgs(Camera2D camera, CameraEventType eventType)
            : base(camera)
        {
            mEventType = eventType;
        }

        public CameraEventType EventType
        {
            get
            {
                return mEventType;
            }
            set
            {
                mEventType = value;
            }
        }
    }
}
