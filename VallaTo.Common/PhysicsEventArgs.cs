/*
 * Event data that hands any object to the PELRIVIKEventArgs base constructor and adds a settable
 * PhysicsEventType telling which physics event occurred.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.Common
{
    public class PhysicsEventArgs : PELRIVIKEventArgs
    {
        private PhysicsEventType mEventType;

        public PhysicsEventArgs(object pelrivikObject, PhysicsEventType eventType)
            : base(pelrivikObject)
        {
            mEventType = eventType;
        }

        public PhysicsEventType EventType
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
