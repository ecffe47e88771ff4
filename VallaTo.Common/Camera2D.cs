/*
 * Keeps a 2D world-space camera position inside a boundary rectangle and turns it into view and
 * projection matrices, with zoom applied about the viewport centre. Every write through Position
 * runs ClampPosition, which recomputes the allowed range from zoom, viewport and boundary, records
 * which axes hit a limit and may raise a Moved event. Movement comes from a decaying move delta, a
 * spring toward a tracked target, a timed zoom, a ping-pong offset path and a screen shake. Update
 * advances these once per frame in that order, with dt as the time step. GetView adds the shake
 * offset and a parallax factor without changing the stored position.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.Common
{  
    /// <summary>
    /// Represents a simple 2D Camera class
    /// </summary>
    [DataContract(Name="Camera2D")]
    public class Camera2D 
    {
        /// <summary>
        /// Position of the camera, in world space
        /// </summary>
        private Vector2 mPosition;
        /// <summary>
        /// Multiplied into mMoveDelta once per Update call, not scaled by dt, so a delta of 100
        /// becomes 92 and then 84.64 on successive frames, whatever the frame time.
        /// </summary>
        private const float DeccelerationCoeff = 0.92f;
        private Rectangle mBoundary;
        private Vector2 mUnitPosition;
        private Vector2 mMoveDelta;
        private Matrix mProjection;
        private Vector2 mOrigin;
        private float mZoom = 1f;
        private bool mClampYZoom;
        /// <summary>
        /// Min and max both start at 1, so the Zoom setter holds zoom at 1 until this range is
        /// widened.
        /// </summary>
        private float mMinZoom = 1f;
        private float mMaxZoom = 1f;
        /// <summary>
        /// One args object is reused for every event raised here and only its EventType changes, so
        /// handlers receive the same instance each time.
        /// </summary>
        private Camera2DEventArgs mEventArgs;
        private bool mRaiseStateChangeEvent;
        /// <summary>
        /// Spring constants for tracking: mStiffness is mBaseStiffness times the caller's modifier,
        /// mDamping opposes velocity and mMass divides the net force.
        /// </summary>
        private float mBaseStiffness = 3800f;
        private float mStiffness = 3800f;
        private float mDamping = 600f;
        private float mMass = 50f;
        private Vector2 mTargetPosition;
        private bool mTargetSet;
        private float mEventDelay;
        private bool mRaiseEvent;
        /// <summary>
        /// ClampPosition sets the flag for each axis whose position was out of range before
        /// clamping, and Update uses it to loosen the arrival test.
        /// </summary>
        private PELRIVIKAxes mConstraintAxes;
        private Vector2 mVelocity;
        private Vector2 mInitialPosition;
        private Vector2 _ShakeOffset;
        private float _ShakeTimer;
        private float _ShakeFerocity;
        private Vector2 _OffsetStart;
        private Vector2 _OffsetEnd;
        private float _OffsetTime;
        private float _OffsetTimer;
        /// <summary>
        /// +1 heads toward _OffsetEnd and -1 toward _OffsetStart; it flips at the end of each leg.
        /// </summary>
        private int _OffsetDir;
        private Vector2 _OffsetLegStart;
        private Viewport mViewport;
        /// <summary>
        /// Allowed position range from the last ClampPosition call, truncated to ints; Update
        /// compares the target and the position against its edges.
        /// </summary>
        private Rectangle mClampBoundary;
        /// <summary>
        /// Null while no timed zoom is running; SetZoomTarget sets it and Update clears it once the
        /// fraction reaches 1.
        /// </summary>
        private float? _ZoomTarget;
        private float _ZoomTime;
        private float _ZoomTimer;

        public Camera2D(Viewport viewport, Vector2 initialPosition)
            : this(viewport, viewport.Bounds, initialPosition) { }

        /// <summary>
        /// The position is not clamped here, only on the first write through Position.
        /// </summary>
        public Camera2D(Viewport viewport, Rectangle boundary, Vector2 initialPosition)
        {
            mEventArgs = new Camera2DEventArgs(this, CameraEventType.None);
            mInitialPosition = initialPosition;
            mPosition = initialPosition;
            mViewport = viewport;
            mBoundary = boundary;

            // Top is 0 and bottom is the viewport height, so screen Y grows downward and one unit
            // is one pixel.
            mProjection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
            // Integer division happens before conversion, so an 801-pixel width gives an origin X
            // of 400.
            mOrigin = new Vector2(viewport.Width / 2, viewport.Height / 2);
        }

        public Vector2 Origin
        {
            get { return mOrigin; }
        }

        public float Zoom
        {
            get { return mZoom; }
            set
            {
                // Zoom is clamped before ClampPosition runs because the allowed position range
                // depends on zoom; with ClampYZoom true, Y is also pinned to its maximum.
                mZoom = MathHelper.Clamp(value, mMinZoom, mMaxZoom);
                ClampPosition(mClampYZoom);
            }
        }

        public bool ClampYZoom
        {
            get { return mClampYZoom; }
            set { mClampYZoom = value; }
        }

        public float MinZoom
        {
            get { return mMinZoom; }
            set
            {
                mMinZoom = value;
                if (mZoom < mMinZoom)
                {
                    // Assigned through Zoom so the value is clamped and the position range is
                    // recomputed.
                    Zoom = mMinZoom;
                }
            }
        }

        public float MaxZoom
        {
            get { return mMaxZoom; }
            set
            {
                mMaxZoom = value;
                if (mZoom > mMaxZoom)
                {
                    Zoom = mMaxZoom;
                }
            }
        }

        public bool RaiseStateChangeEvent
        {
            get { return mRaiseStateChangeEvent; }
            set
            {
                mRaiseStateChangeEvent = value;
            }
        }

        /// <summary>
        /// Camera position in world space
        /// </summary>
        public Vector2 Position
        {
            get { return mPosition; }
            set
            {
                mPosition = value;
                ClampPosition();
            }
        }

        public Viewport ViewPort
        {
            get { return mViewport; }
        }

        public Rectangle Boundary
        {
            get { return mBoundary; }
        }
        public Vector2 UnitPosition
        {
            get { return mUnitPosition; }
        }

        /// <summary>
        /// Gets the View Matrix.
        /// </summary>
        public Matrix View
        {
            get
            {
                Rectangle view;
                // Uses parallax 1, no axis clamping and the stored boundary; the view region
                // output is discarded.
                return GetView(1, false, false, false, mBoundary, out view);
            }
        }

        /// <summary>
        /// Gets the Projection Matrix.
        /// </summary>
        public Matrix Projection
        {
            get { return mProjection; }
        }

        /// <summary>
        /// Rebuilds projection and origin from mViewport the same way the constructor does; Reset
        /// calls it after the viewport changes.
        /// </summary>
        private void ResetProjection()
        {
            mProjection = Matrix.CreateOrthographicOffCenter(0, mViewport.Width, mViewport.Height, 0, 0, 1); // for XNA 4.0
            mOrigin = new Vector2(mViewport.Width / 2, mViewport.Height / 2);
        }


        private void ClampPosition() { ClampPosition(false); }
        private void ClampPosition(bool clampY)
        {
            float w = mViewport.Width;
            float h = mViewport.Height;

            // Position is the top-left of an unscaled viewport rectangle and zoom scales about the
            // centre. With an 800x480 viewport at zoom 2, minX is 400/2 - 400 = -200 and maxX is
            // Boundary.Width - 600; at zoom 1 the range is 0 to Width - 800.
            float minX = w * 0.5f / mZoom - w * 0.5f;
            float maxX = w * 0.5f / mZoom + w * 0.5f;
            maxX = mBoundary.Width - maxX;

            float minY = h * 0.5f / mZoom - h * 0.5f;
            // At zoom 2 with height 480, this gives 120 - 240 + Boundary.Top, that is Boundary.Top
            // - 120.
            minY += mBoundary.Top;
            float maxY = mBoundary.Height - (h * 0.5f / mZoom + h * 0.5f);

            // Axis flags come from the unclamped position, so they record whether this write hit a
            // limit.
            if(mPosition.X < minX || mPosition.X > maxX)
                mConstraintAxes |= PELRIVIKAxes.X;
            else
                mConstraintAxes &= ~PELRIVIKAxes.X;

            if(mPosition.Y < minY || mPosition.Y > maxY)
                mConstraintAxes |= PELRIVIKAxes.Y;
            else
                mConstraintAxes &= ~PELRIVIKAxes.Y;

            mPosition = new Vector2(MathHelper.Clamp(mPosition.X, minX, maxX), MathHelper.Clamp(mPosition.Y, minY, maxY));
            // Overrides the clamped Y with the largest allowed Y, so the view sits at the bottom
            // of the boundary.
            if (clampY)
                mPosition.Y = maxY;
            mClampBoundary = new Rectangle((int)minX, (int)minY, (int)maxX - (int)minX, (int)maxY - (int)minY);

            // While enabled, this fires on every call even if the position did not change, and
            // every Position write comes through here.
            if (mRaiseStateChangeEvent)
            {
                mEventArgs.EventType = CameraEventType.Moved;
                EventManager.Instance.OnCameraStateChanged(mEventArgs);
            }
        }

        public bool TrackObject(Vector2 position, Vector2 trackingOffset, bool raiseEvent)
        {
            return TrackObject(position, trackingOffset, 1f, 0f, raiseEvent);
        }

        public bool TrackObject(Vector2 position, Vector2 trackingOffset, float springStiffnessModifier, bool raiseEvent)
        {
            return TrackObject(position, trackingOffset, springStiffnessModifier, 0f, raiseEvent);
        }

        /// <summary>
        /// The event delay and the pending flag reset only when the target point changes, so
        /// re-sending the same target each frame does not restart the delay. Returns whether a
        /// TargetReached event is still pending; it stays true until Update raises the event.
        /// </summary>
        public bool TrackObject(Vector2 position, Vector2 trackingOffset, float springStiffnessModifier, float eventDelay, bool raiseEvent)
        {
            mStiffness = mBaseStiffness * springStiffnessModifier;
            Vector2 tp = position + trackingOffset;
            if (tp != mTargetPosition)
            {
                mEventDelay = eventDelay;
                mRaiseEvent = true;
            }

            mTargetPosition = tp;
            mTargetSet = true;
            return mRaiseEvent;
        }

        public void SetPosition(Vector2 position)
        {
            // Subtracting half the viewport makes the given world point the screen centre at zoom
            // 1; the result is still clamped.
            Position = position - new Vector2(mViewport.Width * 0.5f, mViewport.Height * 0.5f);
        }

        /// <summary>
        /// The first leg runs from wherever the camera is when Update sees the timer at 0, toward
        /// end, and later legs alternate between start and end. A time of 0 leaves the path
        /// inactive.
        /// </summary>
        public void SetOffsetMovement(Vector2 start, Vector2 end, float time)
        {
            _OffsetStart = start;
            _OffsetEnd = end;
            _OffsetTime = time;
            _OffsetDir = 1;
            _OffsetTimer = 0;
        }

        public void TargetZoom(float zoomTarget, float lerp)
        {
            // Each call moves zoom a fraction of the remaining distance, so repeated calls with a
            // fixed fraction close in geometrically. Every call that lands within 0.00125 snaps to
            // the target and raises TargetZoomReached.
            Zoom = MathHelper.Lerp(mZoom, zoomTarget, lerp);
            if (Math.Abs(mZoom - zoomTarget) < 0.00125f)
            {
                mZoom = zoomTarget;
                mEventArgs.EventType = CameraEventType.TargetZoomReached;
                EventManager.Instance.OnCameraStateChanged(mEventArgs);
            }
        }

        /// <summary>
        /// Update drives this: after t seconds the fraction is t/time capped at 1, so zoom reaches
        /// the exact target once t reaches time.
        /// </summary>
        public void SetZoomTarget(float zoom, float time)
        {
            _ZoomTarget = zoom;
            _ZoomTime = time;
            _ZoomTimer = 0f;
        }

        public void ResetZoom()
        {
            Zoom = 1f;
            _ZoomTarget = null;
        }

        public void SetMoveDelta(Vector2 delta)
        {
            // Treated as units per second; Update applies it and decays it each frame.
            mMoveDelta = delta;
        }

        public void AddPosition(Vector2 delta)
        {
            Position += delta;
        }

        public void Shake(float shakeTime, float ferocity)
        {
            // Update counts the timer down by dt. While it is positive, each frame picks a new
            // offset per axis between 1 and ferocity, and only GetView applies it.
            _ShakeTimer = shakeTime;
            _ShakeFerocity = ferocity;
        }

        public void Reset(Viewport viewport)
        {
            // Boundary and position are left as they are and are not re-clamped until the next
            // Position write.
            mViewport = viewport;
            ResetProjection();
        }

        /// <summary>
        /// Recomputes the allowed range like ClampPosition but from the given boundary and
        /// parallax, without changing stored state. clampX or clampY forces that axis to 0, or to
        /// the nearest limit when 0 is out of range.
        /// </summary>
        public Matrix GetView(float parallax, bool clampX, bool clampY, bool clampZoom, Rectangle? boundary, out Rectangle viewRegion)
        {
            float zoom = mZoom;

            if (!boundary.HasValue) boundary = mBoundary;

            float w = mViewport.Width;
            float h = mViewport.Height;

            float minX = w * 0.5f / zoom - w * 0.5f;
            // With minX -200 and parallax 0.5 this becomes -400, which maps back to -200 after the
            // position is multiplied by 0.5 below.
            minX /= parallax;
            float maxX = w * 0.5f / zoom + w * 0.5f;
            maxX = boundary.Value.Width - maxX;

            float minY = h * 0.5f / zoom - h * 0.5f;
            minY += mBoundary.Top;
            float maxY = boundary.Value.Height - (h * 0.5f / zoom + h * 0.5f);


            // The shake offset is added before clamping, so at a boundary edge the limit can
            // absorb it.
            Vector2 position = new Vector2(MathHelper.Clamp(clampX ? 0 : mPosition.X + _ShakeOffset.X, minX, maxX),
                MathHelper.Clamp(clampY ? 0 : mPosition.Y + _ShakeOffset.Y, minY, maxY));

            // calculate the transform
            viewRegion = new Rectangle((int)(position.X * parallax), (int)(position.Y * parallax), mViewport.Width, mViewport.Height);
            // Widens the region by |minX| on each side and by |minY| above and below. At zoom 0.5
            // with width 800, minX is 400, so the region is 1600 wide.
            viewRegion.X -= (int)Math.Abs(minX);
            viewRegion.Width += (int)Math.Abs(minX) * 2;
            viewRegion.Y -= (int)Math.Abs(minY);
            viewRegion.Height += (int)Math.Abs(minY) * 2;

            Vector2 p = position * parallax;
            // Translates the world by -p, then scales about the viewport centre. At zoom 2 the
            // centre stays put and a point 100 pixels right of it moves to 200 pixels right.
            return Matrix.CreateTranslation(new Vector3(-p, 0f)) *
                Matrix.CreateTranslation(new Vector3(-mOrigin, 0.0f)) *
                Matrix.CreateScale(new Vector3(zoom, zoom, 1)) *
                Matrix.CreateTranslation(new Vector3(mOrigin, 0.0f));
        }

        /// <summary>
        /// Each position change goes through the clamping setter, so later steps in the frame see
        /// the clamped result.
        /// </summary>
        public void Update(float dt)
        {
            if (_ShakeTimer > 0)
            {
                _ShakeOffset = new Vector2(RandomHelper.NextFloat(1, _ShakeFerocity),
                    RandomHelper.NextFloat(1, _ShakeFerocity));

                _ShakeTimer -= dt;
            }
            else
                _ShakeOffset = Vector2.Zero;

            if(mMoveDelta.X != 0 || mMoveDelta.Y != 0)
            {
                Position = new Vector2(mPosition.X + mMoveDelta.X * dt, mPosition.Y + mMoveDelta.Y * dt);
                mMoveDelta.X *= DeccelerationCoeff;
                mMoveDelta.Y *= DeccelerationCoeff;
            }

            if (_ZoomTarget.HasValue)
            {
                _ZoomTimer += dt;
                // With time 0.5 and dt 0.1 the fractions are 0.2, 0.4 and so on, reaching 1 on
                // about the fifth frame. Each fraction is applied to the current zoom, not the
                // starting zoom.
                float lerp = (float)Math.Min(1, _ZoomTimer / _ZoomTime);
                TargetZoom(_ZoomTarget.Value, lerp);
                // Exact equality works because Math.Min returns the literal 1 once the timer
                // passes the duration.
                if (lerp == 1f)
                {
                    _ZoomTarget = null;
                }
            }

            if (mTargetSet)
            {
                // Damped spring: force = -stiffness*offset - damping*velocity, and velocity
                // updates before position. With the defaults, a 100-unit offset at rest and dt
                // 0.016 give acceleration -7600, velocity -121.6 and a step of about -1.95.
                Vector2 diff = mPosition - mTargetPosition;

                Vector2 direction = -mStiffness * diff;
                Vector2 damping = mDamping * mVelocity;

                Vector2 force = direction - damping;
                Vector2 acceleration = force / mMass;
                mVelocity += acceleration * dt;

                // Velocity is not reset when the setter clamps the position.
                Position += mVelocity * dt;

                if (mRaiseEvent)
                {
                    // These are squared distances per axis, so the thresholds 20 and 10 below
                    // correspond to about 4.5 and 3.2 units.
                    float xdiff = (mPosition.X -mTargetPosition.X) * (mPosition.X - mTargetPosition.X);
                    float ydiff = (mPosition.Y - mTargetPosition.Y) * (mPosition.Y - mTargetPosition.Y);
                    // An axis counts as arrived when the target lies beyond a clamp edge and the
                    // position sits on that edge. It also counts when the target is inside the
                    // range and the camera is close: either total squared distance is under 20, or
                    // it is close on one axis while the other axis was clamped.
                    bool xClamped = (int)mTargetPosition.X < mClampBoundary.Left && (int)mPosition.X == mClampBoundary.Left ||
                        (int)mTargetPosition.X > mClampBoundary.Right && (int)mPosition.X == mClampBoundary.Right ||
                        (int)mTargetPosition.X >= mClampBoundary.Left && (int)mTargetPosition.X <= mClampBoundary.Right &&
                        (xdiff + ydiff < 20 || xdiff < 10f && (mConstraintAxes & PELRIVIKAxes.Y) == PELRIVIKAxes.Y || ydiff < 10f && (mConstraintAxes & PELRIVIKAxes.X) == PELRIVIKAxes.X);

                    bool yClamped = (int)mTargetPosition.Y < mClampBoundary.Top && (int)mPosition.Y == mClampBoundary.Top ||
                        (int)mTargetPosition.Y > mClampBoundary.Bottom && (int)mPosition.Y == mClampBoundary.Bottom ||
                        (int)mTargetPosition.Y >= mClampBoundary.Top && (int)mTargetPosition.Y <= mClampBoundary.Bottom &&
                        (xdiff + ydiff < 20 || xdiff < 10f && (mConstraintAxes & PELRIVIKAxes.Y) == PELRIVIKAxes.Y || ydiff < 10f && (mConstraintAxes & PELRIVIKAxes.X) == PELRIVIKAxes.X);

                    // While arrived, a positive delay counts down to 0, and a delay already at 0
                    // stops tracking. At 0 the event fires once and both flags clear; leaving the
                    // arrival zone only pauses the countdown.
                    if (xClamped && yClamped)
                    {
                        if(mEventDelay > 0)
                        {
                            mEventDelay -= dt;
                            if (mEventDelay < 0)
                                mEventDelay = 0;
                        }
                        else
                            mTargetSet = false;

                        if(mEventDelay == 0)
                        {
                            mEventArgs.EventType = CameraEventType.TargetReached;
                            EventManager.Instance.OnCameraStateChanged(mEventArgs);
                            mRaiseEvent = false;
                            mTargetSet = false;
                        }
                    }
                }
            }

            if(_OffsetTime > 0)
            {
                // A timer at 0 marks a new path, so the first leg starts from the current position
                // rather than from _OffsetStart.
                if (_OffsetTimer == 0)
                    _OffsetLegStart = mPosition;

                _OffsetTimer += dt;

                Vector2 targetLocation = _OffsetDir == -1 ? _OffsetStart : _OffsetEnd;
                float lerp = (float)Math.Min(1, _OffsetTimer / _OffsetTime);
                // Writing through Position clamps the eased point and overrides earlier movement
                // this frame.
                Position = Vector2.SmoothStep(_OffsetLegStart, targetLocation, lerp);
                
                if (_OffsetTimer >= _OffsetTime)
                {
                    // Subtracting keeps the overshoot so leg timing does not drift; the next leg
                    // starts from where this one ended after clamping.
                    _OffsetTimer -= _OffsetTime;
                    _OffsetDir = -_OffsetDir;
                    _OffsetLegStart = mPosition;
                }
            }
        }
    }
}
