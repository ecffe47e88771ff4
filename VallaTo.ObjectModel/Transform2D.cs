/*
 * Keeps a 2D position, offset, origin, rotation and scale for a PELRIVIKObject and rebuilds its
 * World matrix whenever one of them is set. SetMatrices also drives linked objects. Each linked
 * object that is not unlinked moves to its RelativeOffset transformed by this object's scale,
 * rotation and position, and may take this object's rotation. Changes therefore cascade down the
 * hierarchy through the Position setters. Rotation is clamped by optional limits before it is
 * stored and passed on.
 */
namespace VallaTo.ObjectModel
{
    #region Using Statements
    using System;

    using Microsoft.Xna.Framework;
    using VallaTo.Common;
    #endregion // Using Statements

    public class Transform2D
    {
        #region Private Fields

        private PELRIVIKObject mPELRIVIKObject;
        private Vector2 mLastPosition;
        private Vector2 mPosition;
        private Vector2 mRelativeOffset;
        private Vector2 mLastOffset;
        private Vector2 mOffset;
        private Vector2 mOrigin;
        
        private float mRotation;
        private float _RotationDegrees;
        private float mMaxRotation;
        private bool mMaxRotationSet;
        private float mMinRotation;
        private bool mMinRotationSet;
        private Vector2 mScale;

        private Matrix mWorld;

        #endregion // Private Fields

        #region Public Properties

        public Transform2D(PELRIVIKObject pelrivikObject, Vector2 position, float rotation, Vector2 scale)
        {
            // SetMatrices is not called here, so World keeps the default Matrix value until a
            // property setter runs.
            mPELRIVIKObject = pelrivikObject;
            mPosition = position;
            mRotation = rotation;
            mScale = scale;

            InitialScale = scale;
        }

        public Vector2 LastPosition
        {
            get { return mLastPosition; }
        }

        public Vector2 Position
        {
            // Reads include the offset, but the setter stores the value as the raw position, so
            // assigning Position to itself shifts the object by its offset. LastPosition records
            // the previous raw position.
            get { return mPosition + mOffset; }
            set
            {
                mLastPosition = mPosition;
                mPosition = value;

                SetMatrices();
            }
        }

        public Vector2 NonOffsetPosition
        {
            get { return mPosition; }
        }

        public Vector2 RelativeOffset
        {
            get { return mRelativeOffset; }
            set
            {
                mRelativeOffset = value;

                // Force position change to children
                if (mPELRIVIKObject.Parent != null)
                {
                    // Assigning the parent's raw position to itself runs its SetMatrices, which
                    // moves this object to its new relative offset.
                    mPELRIVIKObject.Parent.Transform2D.Position = mPELRIVIKObject.Parent.Transform2D.NonOffsetPosition;
                }
            }
        }

        public Vector2 TotalRelativeOffset
        {
            get
            {
                // Sums relative offsets up the parent chain. A child offset of (5, 5) under a
                // parent with (10, 0), whose own parent has (0, 0), gives (15, 5).
                if (mPELRIVIKObject.Parent != null)
                {
                    return mPELRIVIKObject.Parent.Transform2D.TotalRelativeOffset + mRelativeOffset;
                }

                return mRelativeOffset;
            }
        }

        public Vector2 LastOffset
        {
            get { return mLastOffset; }
        }

        public Vector2 Offset
        {
            get { return mOffset; }
            set
            {
                mLastOffset = mOffset;
                mOffset = value;

                SetMatrices();
            }
        }

        public Vector2 Origin
        {
            get { return mOrigin; }
            set
            {
                mOrigin = value;

                SetMatrices();
            }
        }

        public float Rotation
        {
            get { return mRotation; }
            set 
            {
                // The upper limit is applied before the lower, so when MinRotation exceeds
                // MaxRotation the minimum wins. With max 1 and min 2, any value becomes 2.
                if (mMaxRotationSet)
                {
                    value = Math.Min(mMaxRotation, value);
                }

                if (mMinRotationSet)
                {
                    value = Math.Max(mMinRotation, value);
                }

                mRotation = value;

                //When changing rotation, update the rotation value in degrees
                //The degrees value may become out of sync when using bounce
                _RotationDegrees = MathHelper.ToDegrees(mRotation);

                // Linked objects receive the clamped value through their own setter, so their own
                // limits and their own linked objects are applied in turn.
                if (!mPELRIVIKObject.UnlinkRotationTransform)
                {
                    for (int i = 0; i < mPELRIVIKObject.LinkedObjects.Count; i++)
                    {
                        PELRIVIKObject obj = mPELRIVIKObject.LinkedObjects[i];

                        if (!obj.UnlinkRotationTransform)
                        {
                            obj.Transform2D.Rotation = mRotation;
                        }
                    }
                }

                SetMatrices();
            }
        }

        public float RotationDegrees { get { return _RotationDegrees; } }

        public bool LinkRotation { get; set; }

        public float MaxRotation
        {
            get
            {
                return mMaxRotation;
            }
            set
            {
                mMaxRotation = value;
                mMaxRotationSet = true;
            }
        }

        public float MinRotation
        {
            get
            {
                return mMinRotation;
            }
            set
            {
                mMinRotation = value;
                mMinRotationSet = true;
            }
        }


        public Vector2 InitialScale { get; set; }

        public Vector2 Scale
        {
            get { return mScale; }
            set
            {
                mScale = value;

                SetMatrices();
            }
        }

        public Matrix World 
        {
            get { return mWorld; }
        }

        #endregion // Public Properties

        #region Public Methods

        public void ResetTransform(Vector2 offset, float rotation)
        {
            // mOffset is assigned before the Offset setter runs, so LastOffset ends up equal to
            // the new offset rather than the previous one.
            mOffset = offset;
            Offset = offset;

            Rotation = rotation;
        }

        public void SetMatrices()
        {
            // Translating by the negative origin first makes scale and rotation act about the
            // origin point. In XNA's row-vector order the product then applies scale, rotation and
            // position in that order.
            mWorld = Matrix.CreateTranslation(-mOrigin.X, -mOrigin.Y, 0);

            Matrix worldTrans = Matrix.CreateScale(Scale.X, Scale.Y, 1) *
                           Matrix.CreateRotationZ(mRotation) *
                           Matrix.CreateTranslation(mPosition.X, mPosition.Y, 0f);

            // The offset as to be changed in a different matrix because
            // we cannot access the parent position from within this class
            if (mPELRIVIKObject.Parent == null)
            {
                // Only an object without a parent folds its offset into its own matrices, and so
                // into the positions of its linked objects.
                worldTrans *= Matrix.CreateTranslation(mOffset.X, mOffset.Y, 0f);
            }

            // Linked objects are placed with worldTrans, which leaves out the origin shift, so
            // their RelativeOffset is measured from this object's transformed position.
            for (int i = 0; i < mPELRIVIKObject.LinkedObjects.Count; i++)
            {
                PELRIVIKObject obj = mPELRIVIKObject.LinkedObjects[i];

                if (!obj.UnlinkTransform)
                {
                    obj.Transform2D.Position = Vector2.Transform(obj.Transform2D.RelativeOffset, worldTrans);

                    if (obj.Transform2D.LinkRotation)
                    {
                        obj.Transform2D.Rotation = mRotation;
                    }
                }
            }

            // The origin shift is combined in last, after the linked objects have been placed.
            mWorld *= worldTrans;
        }

        #region Update & Draw Methods

        public void Update(float dt) { }

        #endregion // Update & Draw Methods

        #endregion // Public Methods
    }
}
