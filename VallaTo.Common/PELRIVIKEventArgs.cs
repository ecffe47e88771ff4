/*
 * Event data holding one untyped object reference that can be replaced; AnimationEventArgs builds
 * on it.
 */
using System;

namespace VallaTo.Common
{
	public class PELRIVIKEventArgs : EventArgs
	{
        private object mObjectRef;

        public PELRIVIKEventArgs(object objectRef)
		{
            mObjectRef = objectRef;
		}

        public object ObjectRef
        {
            get { return mObjectRef; }
            set { mObjectRef = value; }
        }

	}
}
