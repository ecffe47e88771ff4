namespace VallaTo.Common
{
    /// <summary>
    /// Animation event arguments. AnimStatus and PELRIVIKObjectID can both be changed after the event is
    /// created.
    /// </summary>
    public class AnimationEventArgs : PELRIVIKEventArgs
    {
        private AnimEventStatus mAnimStatus;

        /// <summary>
        /// Holds the PELRIVIKObjectID which generated the event so multiple animations won't conflict with one another.
        /// </summary>
        public string PELRIVIKObjectID;
        
        public AnimationEventArgs(object objectRef, AnimEventStatus status, string pelrivikObjectID)
            : base (objectRef)
        {
            mAnimStatus = status;
            PELRIVIKObjectID = pelrivikObjectID;
        }

        public AnimEventStatus AnimStatus
        {
            get { return mAnimStatus; }
            set { mAnimStatus = value; }
        }
    }
}
