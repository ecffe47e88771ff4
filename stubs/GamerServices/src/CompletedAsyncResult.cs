// Stand-in for the online gamer service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. Nothing here goes online: every request completes at once, on the caller's thread.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The result of a Begin call that has already finished. It carries the caller's state and the
    /// value that the matching End call hands back.
    /// </summary>
    internal class CompletedAsyncResult : IAsyncResult
    {
        private ManualResetEvent _WaitHandle;

        internal CompletedAsyncResult(object state, object value)
        {
            AsyncState = state;
            Value = value;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if(_WaitHandle == null)
                {
                    _WaitHandle = new ManualResetEvent(true);
                }
                return _WaitHandle;
            }
        }

        public bool CompletedSynchronously { get { return true; } }

        public bool IsCompleted { get { return true; } }

        internal object Value { get; private set; }

        /// <summary>
        /// Builds the finished result and invokes the callback with it, as the service would on
        /// completion.
        /// </summary>
        internal static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedAsyncResult result = new CompletedAsyncResult(state, value);
            if(callback != null)
            {
                callback(result);
            }
            return result;
        }
    }
}
