/*
 * Binds a PELRIVIKObject to a region of a texture resource. It keeps the object's origin, source
 * rectangle and bounding shape in step with that region and with its own AnimationComponent2D.
 * Selecting a region stops any animation, moves the origin to the region's handle and tries to
 * start the animation named Default. Update then refreshes the source rectangle and advances the
 * animation and any particle effect. A region must be set before Update, GetSize or the
 * SourceRectangle setter run, because each of them reads DrawRegion.
 */
namespace VallaTo.ObjectModel
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using VallaTo.Common;
    using VallaTo.ResourceComponent;
    #endregion // Using Statements

    public class Sprite2D
    {
        private SpriteEffects mSpriteEffect;

        private PELRIVIKObject mPELRIVIKObject;
        private Vector2 mDialogPoint;

        private TextureResource mTextureResource;
        private RegionDefinition mDrawRegion;

        private Vector2 mSpriteHandle;

        private bool mSourceRectangleOverride;
        private Rectangle mSourceRectangle;
        private Rectangle? mDestinationRectangle;
        private Vector2 mAspect;
        private Vector4 mComponentColor;

        private AnimationComponent2D mAnimationComponent;
        private ParticleResource mParticleResource;

        #region Public Properties

        public Sprite2D(PELRIVIKObject parent)
        {
            // The animation component reads this sprite's PELRIVIKObject in its own constructor,
            // so the object is assigned first.
            mPELRIVIKObject = parent;

            mComponentColor = Vector4.One;

            mAnimationComponent = new AnimationComponent2D(this);
        }

        public SpriteEffects SpriteEffect
        {
            get { return mSpriteEffect; }
            set { mSpriteEffect = value; }
        }

        internal PELRIVIKObject PELRIVIKObject
        {
            get { return mPELRIVIKObject; }
        }

        public Vector2 DialogPoint
        {
            // The stored point is relative: reads add the object's current position, offset
            // included, while writes replace only the relative part.
            get { return mPELRIVIKObject.Transform2D.Position + mDialogPoint; }
            set { mDialogPoint = value; }
        }

        public TextureResource TextureResource
        {
            get { return mTextureResource; }
        }

        public RegionDefinition DrawRegion
        {
            get { return mDrawRegion; }
        }

        public Vector2 SpriteHandle
        {
            get { return mSpriteHandle; }
        }

        public Rectangle SourceRectangle
        {
            get { return mSourceRectangle; }
            set
            {
                // Setting this marks the rectangle as overridden, and nothing in this class clears
                // the flag, so Update stops resetting it to the whole region. The animation
                // component writes through here on each update, so the flag is set as soon as an
                // animation runs. The handle is recomputed from the new size: a 32x48 rectangle
                // with handle (0.5, 1) gives (16, 48), which becomes the transform origin.
                mSourceRectangle = value;

                mSourceRectangleOverride = true;

                // Re-calculate handle
                mSpriteHandle.X = mSourceRectangle.Width * mDrawRegion.Handle.X;
                mSpriteHandle.Y = mSourceRectangle.Height * mDrawRegion.Handle.Y;

                mPELRIVIKObject.Transform2D.Origin = mSpriteHandle;
            }
        }

        public Rectangle? DestinationRectangle
        {
            get { return mDestinationRectangle; }
            set
            {
                mDestinationRectangle = value;

                // Aspect is derived only while both of its components are still zero, so the first
                // destination rectangle fixes it against the global resolution.
                if (mDestinationRectangle.HasValue && mAspect.X == 0 && mAspect.Y == 0)
                {
                    mAspect = new Vector2(mDestinationRectangle.Value.Width / PELRIVIKGlobal.Resolution.X, mDestinationRectangle.Value.Height / PELRIVIKGlobal.Resolution.Y);
                }
            }
        }

        public Vector2 Aspect
        {
            get { return mAspect; }
        }

        public AnimationComponent2D AnimationComponent
        {
            get { return mAnimationComponent; }
        }

        public ParticleResource ParticleResource
        {
            get { return mParticleResource; }
            set { mParticleResource = value; }
        }

        public Vector4 ComponentColor
        {
            get { return mComponentColor; }
            set { mComponentColor = value; }
        }

        #endregion // Public Properties

        #region Private Methods

        private void SetRegion(string regionKey)
        {
            if (string.IsNullOrEmpty(regionKey))
            {
                mDrawRegion = mTextureResource.DefaultRegion;
            }
            else
            {
                mDrawRegion = mTextureResource.Regions[regionKey];
            }

            // The dialog point is reset for each region and then filled from the optional
            // DialogPointX and DialogPointY custom parameters.
            mDialogPoint = Vector2.Zero;
            if (mDrawRegion.CustomParams.ContainsKey("DialogPointX"))
            {
                mDialogPoint.X = mDrawRegion.CustomParams["DialogPointX"];
            }
            if (mDrawRegion.CustomParams.ContainsKey("DialogPointY"))
            {
                mDialogPoint.Y = mDrawRegion.CustomParams["DialogPointY"];
            }

            // Stopping first clears the previous region's animation, so none stays current if the
            // new region has no Default animation.
            mAnimationComponent.StopAnimation();

            mSpriteHandle.X = mDrawRegion.Region.Width * mDrawRegion.Handle.X;
            mSpriteHandle.Y = mDrawRegion.Region.Height * mDrawRegion.Handle.Y;

            mPELRIVIKObject.Transform2D.Origin = mSpriteHandle;

            // When Default is missing and the region has no animations, the whole region becomes
            // the source rectangle. If other animations exist, the rectangle is left for a later
            // SetAnimation.
            if (!mAnimationComponent.SetAnimation("Default") && mDrawRegion.Animations.Count == 0)
            {
                mSourceRectangle = mDrawRegion.Region;
            }

            mPELRIVIKObject.RecalculateBoundingShape();
        }

        /// <summary>
        /// Returns the animation cell size while an animation is current, otherwise the full region
        /// size.
        /// </summary>
        public Vector2 GetSize()
        {
            Vector2 size = new Vector2(mDrawRegion.Region.Width, mDrawRegion.Region.Height);

            if (mAnimationComponent != null && mAnimationComponent.CurrentAnimation != null)
            {
                size = new Vector2(
                    mAnimationComponent.CurrentAnimation.CellWidth,
                    mAnimationComponent.CurrentAnimation.CellHeight
                );
            }

            return size;
        }

        public void SetSourceRectangle(int x, int y)
        {
            // int.MinValue means "leave that coordinate unchanged". This writes the field
            // directly, so neither the override flag nor the handle is touched.
            if (x != int.MinValue) { mSourceRectangle.X = x; }

            if (y != int.MinValue) { mSourceRectangle.Y = y; }
        }

        #endregion // Private Methods

        #region Public Methods

        public void SetTextureResource(TextureResource resource)
        {
            SetTextureResource(resource, string.Empty);
        }

        public void SetTextureResource(TextureResource resource, string regionKey)
        {
            mTextureResource = resource;

            SetRegion(regionKey);
        }

        public void SetTextureRegion(string regionKey)
        {
            SetRegion(regionKey);
        }

        public void ResetSourceRectangle()
        {
            // Does not clear the override flag, so Update still will not reset the rectangle
            // afterwards.
            mSourceRectangle = mDrawRegion.Region;
        }

        public void Update(float dt)
        {
            // Constantly reset source rectangle, will not override if 
            // designer has explicity set the source rectangle;
            if (!mSourceRectangleOverride)
            {
                mSourceRectangle = mDrawRegion.Region;
            }

            if (mAnimationComponent != null) { mAnimationComponent.Update(dt); }

            if (mParticleResource != null)
            {
                mParticleResource.ParticleEffect.Update(dt);
            }
        }

        #endregion // Public Methods
    }
}
