/*
 * Drives frame-based sprite-sheet animation for one Sprite2D. SetAnimation looks up a named
 * Animation2DDefinition in the parent's draw region and resets timing. Update turns elapsed time
 * into whole frame steps, and each step maps the frame index to a grid cell that is written back
 * through the parent's SourceRectangle setter. Loop behaviour decides what happens at either end
 * of the frame range. Status changes go through EventManager using one reused AnimationEventArgs
 * whose AnimStatus is overwritten before each raise.
 */
namespace VallaTo.ObjectModel
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using VallaTo.Common;
    #endregion // Using Statements

    public class AnimationComponent2D
    {
        private Sprite2D mParent;

        private Animation2DDefinition mCurrentAnimation;
        private AnimationEventArgs mEventArgs;
        private string mLastAnimKey;

        private bool mAnimated;
        private float mAnimTime;
        private int mAnimFrame;
        private int mAnimDir;
        private bool mPaused;
        private float _FPSMultiplier = 1.0f;

        public AnimationComponent2D(Sprite2D parent)
        {
            mParent = parent;

            // The parent's PELRIVIKObject is dereferenced here, so the sprite must already belong
            // to an object. The single args instance built here is shared by every event this
            // component raises.
            mEventArgs = new AnimationEventArgs(mParent.PELRIVIKObject, default(AnimEventStatus), mParent.PELRIVIKObject.ID);
        }

        public Animation2DDefinition CurrentAnimation
        {
            get { return mCurrentAnimation; }
        }

        public string AnimKey
        {
            get { return mLastAnimKey; }
        }

        public bool Animated
        {
            get { return mAnimated; }
        }

        public int AnimDir
        {
            get { return mAnimDir; }
        }

        public bool Paused
        {
            get { return mPaused; }
        }

        public float FPSMultiplier
        {
            get { return _FPSMultiplier; }
            set
            {
                _FPSMultiplier = value;

                // A negative multiplier is replaced by 0.1 rather than rejected, so setting -2
                // stores 0.1. Zero and positive values are kept as given.
                if(_FPSMultiplier < 0)
                {
                    _FPSMultiplier = 0.1f;
                }
            }
        }


        /// <summary>
        /// Maps the linear frame index onto a row-major grid of cells that starts at the region's
        /// origin plus the animation offset. With Columns = 4 and frame 6, the column is 6 % 4 = 2
        /// and the row is 6 / 4 = 1, so x = Region.X + Offset.X + 2 * CellWidth and y = Region.Y +
        /// Offset.Y + CellHeight. Assigning through the parent's setter also recomputes its handle
        /// and origin.
        /// </summary>
        private void SetSourceRectangle()
        {
            if (mCurrentAnimation != null)
            {
                int x = mParent.DrawRegion.Region.X + (int)mCurrentAnimation.Offset.X;
                x += (mCurrentAnimation.CellWidth * (mAnimFrame % mCurrentAnimation.Columns));

                int y = mParent.DrawRegion.Region.Y + (int)mCurrentAnimation.Offset.Y;
                y += (mCurrentAnimation.CellHeight * (mAnimFrame / mCurrentAnimation.Columns));

                mParent.SourceRectangle = new Rectangle(x, y, mCurrentAnimation.CellWidth, mCurrentAnimation.CellHeight);
            }
        }

        public void SetUnitFrame(string animKey, float unit)
        {
            mCurrentAnimation = mParent.DrawRegion.Animations[animKey];

            // Scales unit across the frame range with truncation: with 8 frames, unit 0.5 gives
            // (int)(7 * 0.5) = 3 and unit 1 gives frame 7. Timing, direction and the source
            // rectangle are left untouched.
            mAnimFrame = (int)((mCurrentAnimation.Frames - 1) * unit);
        }

        public void SetFrame(AnimationComponent2D fromAnim)
        {
            int fromFrame = fromAnim.mAnimFrame;

            // A frame that this animation does not have is not copied.
            if (fromFrame >= 0 && fromFrame < mCurrentAnimation.Frames) { mAnimFrame = fromFrame; }
        }

        public bool SetAnimation(string animKey)
        {
            return SetAnimation(animKey, false);
        }

        public bool SetAnimation(string animKey, int initialDirection)
        {
            return SetAnimation(animKey, initialDirection, false, false);
        }

        public bool SetAnimation(string animKey, bool randomFrame)
        {
            return SetAnimation(animKey, 1, randomFrame, false);
        }

        /// <summary>
        /// Forces the frame back to 0 moving forward, even when the same key is already playing.
        /// </summary>
        public bool SetSyncedAnimation(string animKey)
        {
            return SetAnimation(animKey, 1, false, true);
        }

        /// <summary>
        /// Returns false when the key is unknown, and in that case the out argument still
        /// overwrites mCurrentAnimation. The frame restarts at 0 only when forced or when the key
        /// differs from the last successful one, so reselecting the playing animation keeps its
        /// frame. randomFrame takes precedence over both.
        /// </summary>
        public bool SetAnimation(string animKey, int initialDirection, bool randomFrame, bool resetFrame)
        {
            if (!mParent.DrawRegion.Animations.TryGetValue(animKey, out mCurrentAnimation))
            {
                return false;
            }

            if (!resetFrame) { resetFrame = animKey != mLastAnimKey; }

            mAnimDir = initialDirection;
            mAnimTime = 0f;

            if (randomFrame)
            {
                mAnimFrame = RandomHelper.NextInt(0, mCurrentAnimation.Frames);
            }
            else if (resetFrame)
            {
                mAnimFrame = 0;
            }
            
            // mAnimated is only ever switched on here, so a single-frame animation keeps the
            // earlier value. Update also checks the frame count before stepping. A single-frame
            // animation that raises status events reports Idle at once instead.
            if(mCurrentAnimation.Frames > 1)
            {
                mAnimated = true;
            }
            else if(mCurrentAnimation.RaiseStatusEvent)
            {
                mEventArgs.AnimStatus = AnimEventStatus.Idle;

                EventManager.Instance.OnAnimationEvent(mEventArgs);
            }

            mParent.PELRIVIKObject.RecalculateBoundingShape();
            mLastAnimKey = animKey;

            mPaused = false;

            SetSourceRectangle();

            return true;
        }

        public void PauseAnimation()
        {
            mPaused = true;
        }

        public void ResumeAnimation()
        {
            mPaused = false;
        }

        public void Reset()
        {
            if (mCurrentAnimation != null)
            {
                // Rewinds time and frame but leaves direction, pause state and mAnimated as they
                // are. The new cell is written on the next Update.
                mAnimTime = 0f;
                mAnimFrame = 0;
            }
        }

        public void StopAnimation()
        {
            // Clearing the current animation makes Update return before writing a source rectangle
            // and makes Reset do nothing until SetAnimation succeeds again.
            mAnimated = false;
            mCurrentAnimation = null;
        }

        public void Update(float dt)
        {
            if (mCurrentAnimation == null || mPaused || !mParent.PELRIVIKObject.Enabled) { return; }

            if (mAnimated && mCurrentAnimation.Frames > 1)
            {
                mAnimTime += dt;

                //Calculate the fps and apply the multiplier
                float frameLength = 1.0f / (mCurrentAnimation.FPS * _FPSMultiplier);

                // Consumes whole frame lengths and carries the remainder, so a long dt advances
                // several frames in one call. At 10 FPS with multiplier 1 each frame lasts 0.1 s,
                // so dt = 0.25 steps twice and leaves 0.05 for the next call.
                while (mAnimTime >= frameLength)
                {
                    mAnimFrame += mAnimDir;

                    // The key-frame test runs before the end-of-range handling, so a key frame is
                    // reported on the step that lands on it.
                    if (mAnimFrame == mCurrentAnimation.KeyFrame && mCurrentAnimation.KeyFrame >= 0)
                    {
                        if (mCurrentAnimation.RaiseStatusEvent)
                        {
                            mEventArgs.AnimStatus = AnimEventStatus.Key;

                            EventManager.Instance.OnAnimationEvent(mEventArgs);
                        }
                    }

                    if (mAnimFrame == mCurrentAnimation.Frames && mAnimDir > 0)
                    {
                        if (mCurrentAnimation.LoopBehaviour == LoopBehaviour.Pendulum)
                        {
                            // Pendulum turns around on the last frame, so that frame is shown
                            // again on the first step back.
                            mAnimFrame = mCurrentAnimation.Frames - 1;
                            mAnimDir = -1;
                        }
                        else
                        {
                            // Need to stop the animation if NotLooping or DisableGameObject
                            if (mCurrentAnimation.LoopBehaviour == LoopBehaviour.NotLooping ||
                                mCurrentAnimation.LoopBehaviour == LoopBehaviour.DisableGameObject)
                            {
                                mAnimated = false;

                                if (mCurrentAnimation.LoopBehaviour == LoopBehaviour.DisableGameObject)
                                {
                                    mParent.PELRIVIKObject.Enabled = false;
                                }

                                if (mCurrentAnimation.RaiseStatusEvent)
                                {
                                    mEventArgs.AnimStatus = AnimEventStatus.Idle;

                                    EventManager.Instance.OnAnimationFinishedEvent(mEventArgs);
                                }
                            }
                            else if (mCurrentAnimation.RaiseStatusEvent)
                            {
                                mEventArgs.AnimStatus = AnimEventStatus.Reset;

                                EventManager.Instance.OnAnimationEvent(mEventArgs);
                            }

                            // Every non-pendulum behaviour rewinds to frame 0 after its event has
                            // been raised.
                            mAnimFrame = 0;
                        }
                    }
                    else if (mAnimFrame < 0 && mAnimDir < 0)
                    {
                        // When running backwards past frame 0, Pendulum turns forward again from
                        // frame 0 and other behaviours wrap to the last frame. Both report
                        // Looping.
                        if (mCurrentAnimation.LoopBehaviour == LoopBehaviour.Pendulum)
                        {
                            mAnimFrame = 0;
                            mAnimDir = 1;
                        }
                        else
                        {
                            mAnimFrame = mCurrentAnimation.Frames - 1;
                        }

                        if (mCurrentAnimation.RaiseStatusEvent)
                        {
                            mEventArgs.AnimStatus = AnimEventStatus.Looping;

                            EventManager.Instance.OnAnimationEvent(mEventArgs);
                        }
                    }

                    mAnimTime -= frameLength;
                }
            }

            // Runs even when the animation is not advancing, so a stopped or single-frame
            // animation keeps writing its current cell.
            SetSourceRectangle();
        }
    }
}
