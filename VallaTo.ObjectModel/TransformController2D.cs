/*
 * Animates one PELRIVIKObject through separate channels: ping-pong, wrapping or target rotation,
 * sine rotation, scale, position, colour, and a shake or bob offset. Set methods store start and
 * end values and a duration, and Update, called from the parent's Update each frame, advances
 * every channel whose time field is positive. Stop methods zero that field. Scale and colour
 * requests are ignored while one is running, unless colour is overridden. Shake and bobbing both
 * write Offset, and shaking takes precedence.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VallaTo.Common;

namespace VallaTo.ObjectModel
{
    public class TransformController2D
    {
        #region Private Variables

        /// <summary>
        /// The animated object; every channel writes to its Transform2D, sprite or text.
        /// </summary>
        private PELRIVIKObject _Parent;

        private Rectangle _Playfield;    //Holds the boundaries of the playfield for this object

        private Vector2 _MinPosition;
        private Vector2 _MaxPosition;

        private Vector2 _StartPosition;
        private Vector2 _EndPosition;
        /// <summary>
        /// The position channel runs while this is positive.
        /// </summary>
        private float _PositionTime;
        private float _PositionTimer;
        /// <summary>
        /// Counted down before the move starts; the timer only advances once this reaches zero or
        /// below.
        /// </summary>
        private float _PositionDelay;
        private bool _UseSmoothStep;
        private bool _DisableAfterMove;
        private bool _LockPosition;
        private Boolean _PositionReached;
        private WrapBehaviour _PositionWrapBehaviour;

        private Vector2 _MinScale;
        private Vector2 _MaxScale;

        private Vector2 _StartScale;
        private Vector2 _EndScale;
        /// <summary>
        /// The scale channel runs while this is positive; IsScaling reads it.
        /// </summary>
        private float _ScaleTime;
        private float _ScaleTimer;
        private bool _ScaleBack;
        /// <summary>
        /// 1 on the forward pass, -1 on the return pass.
        /// </summary>
        private int _ScaleDir;
        /// <summary>
        /// With _ScaleBack, keeps the scale going back and forth until stopped.
        /// </summary>
        private bool _ContinuousScale;
        private bool _ResetBoundsWithScale;
        /// <summary>
        /// Set only by SetScaleTransformAndDisable; the object is disabled when the last pass ends.
        /// </summary>
        private bool _DisableAfterScale;

        //Rotation Properties.
        private float _MinRotation;      //Holds the minimum rotation value this entity object can have
        /// <summary>
        /// The ping-pong branch of Update swings between _MinRotation and this value, in radians,
        /// and only the MinRotation and MaxRotation setters fill them.
        /// </summary>
        private float _MaxRotation;      //Holds the maximum rotation value this entity object can have
        /// <summary>
        /// Set by SetRotationTransform and used there only to compute _RotationAngleInc.
        /// </summary>
        private float _MinRotationDegrees;      //Holds the minimum rotation value this entity object can have
        private float _MaxRotationDegrees;      //Holds the maximum rotation value this entity object can have
        /// <summary>
        /// The degree change per _RotationTime seconds in Wrap mode: 0 to 360 over 2 s turns 180
        /// degrees per second.
        /// </summary>
        private float _RotationAngleInc;     //Holds the amount to increment the rotation each update
        private float _TargetRotation;
        private WrapBehaviour _RotationWrapBehaviour;
        
        private float _RotationTime;
        private float _RotationTimer;
        /// <summary>
        /// In ping-pong mode, -1 heads for _MinRotation and any other value heads for _MaxRotation;
        /// Math.Sign of a zero delta gives 0.
        /// </summary>
        private int _RotationDir = 1;
        /// <summary>
        /// Rotation at the start of the current pass, captured when _RotationTimer is exactly zero.
        /// </summary>
        private float _InitialRotation;

        private float _SineRotation;
        private float _SineRotationTime;
        /// <summary>
        /// The phase of the sine rotation; it is never reset, so a new sine rotation resumes from
        /// the old phase.
        /// </summary>
        private float _SineAngle;

        private Vector4 _TransformColorTarget;
        private Vector4 _InitialColor;
        private float _TransformColorTimer;
        private float _TransformColorTime;
        /// <summary>
        /// Flips sign on each revert; RunOnce stops when the return leg ends.
        /// </summary>
        private int _TransformColorDir;
        private Boolean _TransformColorRevert;
        private Boolean _TransformColourRunOnce;
      
        private Boolean _ShakeObject;
        private float _ShakeXMax;
        private float _ShakeYMax;

        private float _BobbingSpeed;
        private float _BobbingAmount;
        /// <summary>
        /// Advances by 2π times speed times dt each frame.
        /// </summary>
        private float _BobAngle;
        private Boolean _LateralBob;
        #endregion

        #region Initialization

        public TransformController2D(PELRIVIKObject parent)
        {
            _Parent = parent;
            // Replaces any controller the parent already had. The parent must not be null.
            _Parent.TransformController2D = this;
        }
        #endregion

        #region Properties

        public Boolean PositionReached
        {
            get { return _PositionReached; }
            private set { _PositionReached = value; }
        }

        public bool IsScaling
        {
            get { return _ScaleTime > 0; }
        }

        public float MinRotation
        {
            get { return _MinRotation; }
            // Takes degrees but stores and returns radians, so setting 90 reads back about 1.5708.
            set { _MinRotation = MathHelper.ToRadians(value); }
        }
        
        public float MaxRotation
        {
            get { return _MaxRotation; }
            set { _MaxRotation = MathHelper.ToRadians(value); }
        }
        
        public WrapBehaviour RotationWrapBehaviour
        {
            get { return _RotationWrapBehaviour;}
            set { _RotationWrapBehaviour = value; }
        }
        
        public float RotationTime
        {
            get { return _RotationTime; }
            // Setting 0 stops ping-pong, wrap and target rotation, but not sine rotation.
            set { _RotationTime = value; }
        }

        public bool TransformingColor
        {
            get { return _TransformColorTime > 0; }
        }

        public Boolean IsShaking
        {
            get { return _ShakeObject; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a default scale transformation
        /// </summary>
        /// <param name="end">Scale for sprite to grow to.</param>
        /// <param name="time">Duration for scale.</param>
        public void SetScaleTransform(Vector2 end, float time)
        {
            SetScaleTransform(end, time, false);
        }

        /// <summary>
        /// Starts a scale transformation with subsequent scaling back to initial scale.
        /// </summary>
        /// <param name="end">Scale for sprite to grow to.</param>
        /// <param name="time">Duration for scale.</param>
        public void SetScaleTransform(Vector2 end, float time, bool revert)
        {
            SetScaleTransform(null, end, time, revert, false, false);
        }

        public void SetScaleTransform(Vector2? start, Vector2 end, float time)
        {
            SetScaleTransform(start, end, time, false, false, false);
        }

        /// <summary>
        /// Starts a scale transformation with subsequent scaling back to initial scale.
        /// </summary>
        /// <param name="start">Initial scale.</param>
        /// <param name="end">Scale for sprite to grow to.</param>
        /// <param name="time">Duration for scale.</param>
        public void SetScaleTransform(Vector2? start, Vector2 end, float time, bool revert, bool continuous, bool resetBoundsWithScale)
        {
            // Ignored while a scale runs; call StopScaleTransform first to replace it. A null
            // start uses the current scale.
            if (_ScaleTime > 0) { return;}

            _StartScale = start.HasValue == true?start.Value:_Parent.Transform2D.Scale;
            _EndScale = end;
            _ScaleTime = time;
            _ScaleTimer = 0;
            _ScaleDir = 1;
            _ScaleBack = revert;
            _ContinuousScale = continuous;
            _ResetBoundsWithScale = resetBoundsWithScale;
            _DisableAfterScale = false;
        }

        /// <summary>
        /// Starts a single scale transformation from current scale, disabling the object when it ends.
        /// </summary>
        /// <param name="end">Scale for sprite to grow to.</param>
        /// <param name="time">Duration for scale.</param>
        public void SetScaleTransformAndDisable(Vector2 end, float time)
        {
            // The scale goes out and back before the object is disabled.
            SetScaleTransformAndDisable(end, time, true);
        }
        
        /// <summary>
        /// Starts a single scale transformation from current scale, disabling the object when it ends.
        /// </summary>
        /// <param name="end">Scale for sprite to grow to.</param>
        /// <param name="time">Duration for scale.</param>
        public void SetScaleTransformAndDisable(Vector2 end, float time, bool scaleBack)
        {
            if (_ScaleTime > 0) { return; }

            _StartScale = _Parent.Transform2D.Scale;
            _EndScale = end;
            _ScaleTime = time;
            _ScaleTimer = 0;
            _ScaleDir = 1;
            _ScaleBack = scaleBack;
            _ContinuousScale = false;
            _ResetBoundsWithScale = false;
            _DisableAfterScale = true;
        }
        
        /// <summary>
        /// Immediately stops current Sprite scale transformation.
        /// </summary>
        public void StopScaleTransform()
        {
            // Leaves the scale where it is; RevertScale restores the last start scale.
            _ScaleTime = 0;
        }

        /// <summary>
        /// Immediately stops current Sprite rotation.
        /// </summary>
        public void StopRotation()
        {
            _RotationTime = 0;
            _SineRotationTime = 0;
        }
        
        /// <summary>
        /// Immediately stops current Sprite color transformation.
        /// </summary>
        public void StopColorTransform()
        {
            _TransformColorTime = 0;
        }

        /// <summary>
        /// Immediately stops current Sprite position transformation.
        /// </summary>
        public void StopPositionTransform()
        { 
           // Ends the move without setting PositionReached or disabling the object.
           _PositionTime = 0;
        }

        public void StopAllTransforms()
        {
            StopColorTransform();
            StopRotation();
            StopScaleTransform();
            // StopShaking zeroes Offset and StopBobbingMotion does not, so this call always leaves
            // the offset at zero.
            StopShaking();
            StopBobbingMotion();
            StopPositionTransform();
        }

        public void StartShaking(float xMax, float yMax)
        {
            // While on, Update overrides bobbing with a random offset in ±xMax and ±yMax each
            // frame.
            _ShakeObject = true;
            _ShakeXMax = xMax;
            _ShakeYMax = yMax;
        }

        public void StopShaking()
        {
            // Clears the offset even when bobbing was what set it.
            _Parent.Transform2D.Offset = Vector2.Zero;
            _ShakeObject = false;
        }

        public void SetPositionTransform(Vector2 start, Vector2 end, float time)
        {
            // Starts at once with smooth-step easing.
            SetPositionTransform(0, start, end, time, false, true);
        }

        public void SetPositionTransform(Vector2 start, Vector2 end, float time, Boolean disableAfterMove)
        {
            SetPositionTransform(0, start, end, time, disableAfterMove, true);
        }
        
        public void SetPositionTransform(float delay, Vector2 start, Vector2 end, float time, Boolean disableAfterMove)
        {
            SetPositionTransform(delay, start, end, time, disableAfterMove, true);
        }
        
        public void SetPositionTransform(Vector2 start, Vector2 end, float time, Boolean disableAfterMove, bool useSmoothStep)
        {
            SetPositionTransform(0, start, end, time, disableAfterMove, useSmoothStep);
        }
        
        public void SetPositionTransform(float delay, Vector2 start, Vector2 end, float time, Boolean disableAfterMove, bool useSmoothStep)
        {
            // A new request always replaces a running move, unlike scale. The move starts from
            // start, not from the current position.
            _PositionDelay = delay;
            _PositionTime = time;
            _PositionTimer = 0;
            _StartPosition = start;
            _EndPosition = end;
            _DisableAfterMove = disableAfterMove;
            _UseSmoothStep = useSmoothStep;

            // Also activates the object and relinks its transform.
            _Parent.Enable();
            this.PositionReached = false;
        }

        public void SetBobbingMotion(float bobSpeed, int bobAmount)
        {
            this.SetBobbingMotion(0.0f, bobSpeed, bobAmount, false);
        }

        /// <summary>
        /// initialAngle is in radians and bobSpeed in cycles per second, so a speed of 0.5
        /// completes one bob every 2 s.
        /// </summary>
        public void SetBobbingMotion(float initialAngle, float bobSpeed, float bobAmount, bool lateral)
        {
            _BobbingSpeed = bobSpeed;
            _BobbingAmount = bobAmount;
            _BobAngle = initialAngle;
            _LateralBob = lateral;
        }
        
        public void StopBobbingMotion()
        {
            // Only the amount is zeroed; the offset keeps its last value.
            _BobbingAmount = 0;
        }
        
        public void SetRotationTransform(float minRotation, float maxRotation, float time, WrapBehaviour behavior)
        {
            _MinRotationDegrees = minRotation; 
            _MaxRotationDegrees = maxRotation;
            // Sets neither _TargetRotation nor the radian limits used by ping-pong mode.
            _RotationTime = time;
            _RotationAngleInc = (_MaxRotationDegrees - _MinRotationDegrees);
            _RotationDir = Math.Sign(_RotationAngleInc);
            _RotationWrapBehaviour = behavior;

            _RotationTimer = 0;
        }
        
        public void SetSineRotation(float degrees, float time)
        {
            _SineRotationTime = time;
            // _RotationTimer is shared, so resetting it also makes a running rotation capture a
            // new start angle on the next Update.
            _RotationTimer = 0;
            _SineRotation = MathHelper.ToRadians(degrees);
        }
        
        public void SetTargetRotation(float degrees, float time)
        {
            _TargetRotation = MathHelper.ToRadians(degrees);
            _RotationTime = time;
            _RotationTimer = 0;
            // Forces ClampInvert, replacing any behaviour set before.
            _RotationWrapBehaviour = WrapBehaviour.ClampInvert;
        }

        public void SetColourTransform(Vector4 target, float time, Boolean revert)
        {
            SetColourTransform(target, time, revert, false);
        }

        public void SetColourTransform(Vector4 target, float time, Boolean revert, Boolean overrideTimer)
        {
            SetColourTransform(target, time, revert, overrideTimer, false);
        }
        
        public void SetColourTransform(Vector4 target, float time, Boolean revert, Boolean overrideTimer, Boolean runOnce)
        {
            // Ignored while a colour change runs unless overrideTimer is set, and ignored when the
            // parent has neither sprite nor text.
            if (_TransformColorTime > 0 && !overrideTimer) {return;}
            if (_Parent.Sprite2D == null && _Parent.SpriteText == null) { return; }

            _TransformColorTarget = target;
            _TransformColorTime = time;
            _TransformColorRevert = revert;
            _TransformColorTimer = 0;
            _TransformColorDir = 1;
            _TransformColourRunOnce = runOnce;

            // Starts from the current colour, so an override in the middle of a change continues
            // from the partly blended colour.
            if (_Parent.Sprite2D != null)
            {
                _InitialColor = _Parent.Sprite2D.ComponentColor;
            }
            else
            {
                _InitialColor = _Parent.SpriteText.ComponentColor;
            }
        }

        public void RevertScale()
        {
            // Restores the start scale of the last scale request.
            _Parent.Transform2D.Scale = _StartScale;
        }
        
        public void Update(float dt)
        {
            if (_RotationTime > 0)
            {
                // Zero only on the first frame after a Set call; ping-pong passes set the start
                // angle at the end of each pass instead.
                if (_RotationTimer == 0) { _InitialRotation = _Parent.Transform2D.Rotation; }
                // ClampInvert holds the target once t reaches 1 and never ends by itself;
                // _RotationTime stays positive until stopped.
                if (_RotationWrapBehaviour == WrapBehaviour.ClampInvert)
                {
                    _RotationTimer += dt;

                    float t = (float)Math.Min(1, _RotationTimer / _RotationTime);
                    _Parent.Transform2D.Rotation = PELRIVIKMathHelper.ArcLerp(_InitialRotation, _TargetRotation, t);
                }
                else if (_RotationWrapBehaviour == WrapBehaviour.Wrap)
                {
                    // Wrap never advances the timer and runs until it is stopped. The sign of the
                    // degree delta gives the direction.
                    _Parent.Transform2D.Rotation += MathHelper.ToRadians(_RotationAngleInc * (dt / _RotationTime));
                }
                else
                {
                    // Ping-pong: each pass eases from the current start toward one limit over
                    // _RotationTime.
                    _RotationTimer += dt;
                    float rotation = _RotationDir == -1? _MinRotation: _MaxRotation;
                    float t = (float)Math.Min(1, _RotationTimer / _RotationTime);
                    _Parent.Transform2D.Rotation = PELRIVIKMathHelper.ArcLerp(_InitialRotation, rotation, t);

                    if (_RotationTimer >= _RotationTime)
                    {
                        // Keeps the overshoot, reverses direction and starts the next pass from
                        // the limit just reached.
                        _RotationTimer -= _RotationTime;
                        _RotationDir = -_RotationDir;
                        _InitialRotation = _Parent.Transform2D.Rotation;
                    }
                }
                
            }

            // The rotation is set outright after the other rotation modes run, so sine rotation
            // wins when both are on. With 30 degrees and time 2 the phase advances π per second,
            // swinging ±30 degrees over a 2 s period.
            if (_SineRotationTime > 0)
            {
                _RotationTimer += dt;
                _SineAngle += MathHelper.TwoPi * (dt / _SineRotationTime);

                _Parent.Transform2D.Rotation = _SineRotation * (float)Math.Sin(_SineAngle);
            }

            if (_ScaleTime > 0)
            {
                _ScaleTimer += dt;
                float t = (float)Math.Min(1, _ScaleTimer / _ScaleTime);
                // The return pass runs t backwards over the same start and end.
                _Parent.Transform2D.Scale = Vector2.SmoothStep(_StartScale, _EndScale, _ScaleDir >= 0? t: 1 - t);

                if (_ResetBoundsWithScale)
                {
                    _Parent.RecalculateBoundingShape();
                }

                // Math.Min clamps t, so it reaches exactly 1. With revert and no continuous flag,
                // the forward end flips to -1 and the return end stops; with continuous, it flips
                // forever.
                if (t == 1)
                {
                    if (_ScaleBack && (_ScaleDir >= 0 || _ContinuousScale))
                    {
                        _ScaleDir = -_ScaleDir;
                        _ScaleTimer -= _ScaleTime;
                    }
                    else
                    {
                        if (_DisableAfterScale) { _Parent.Disable(); }
                        _ScaleTime = 0;
                    }
                }
            }

            if (_PositionTime > 0)
            {
                // The frame that brings the delay to zero or below does not move the object, and
                // the position is not set to start during the delay.
                if (_PositionDelay > 0)
                {
                    _PositionDelay -= dt; 
                }
                else
                {
                    _PositionTimer += dt;
                    float t = (float)Math.Min(1.0f, _PositionTimer / _PositionTime);

                    if (_UseSmoothStep)
                    {
                        _Parent.Transform2D.Position = Vector2.SmoothStep(_StartPosition, _EndPosition, t);
                    }
                    else
                    {
                        _Parent.Transform2D.Position = Vector2.Lerp(_StartPosition, _EndPosition, t);
                    }

                    if (t == 1.0f)
                    {
                        _PositionTime = 0;
                        if (_DisableAfterMove)
                        {
                            _Parent.Disable();
                        }
                        // PositionReached stays true until the next SetPositionTransform.
                        this.PositionReached = true;
                    }
                }
            }

            if (_TransformColorTime > 0)
            {
                _TransformColorTimer += dt;
                float t = (float)Math.Min(1, _TransformColorTimer / _TransformColorTime);

                // SetColourTransform only starts with a sprite or text; a sprite takes priority.
                if (_Parent.Sprite2D != null)
                {
                    _Parent.Sprite2D.ComponentColor = (Vector4.SmoothStep(_InitialColor, _TransformColorTarget, t));
                }
                else
                {
                    _Parent.SpriteText.ComponentColor = (Vector4.SmoothStep(_InitialColor, _TransformColorTarget, t));
                }

                // Without revert, t stays at 1 and the time stays positive, so TransformingColor
                // remains true and new requests need overrideTimer.
                if (t == 1 && _TransformColorRevert)
                {
                    if (_TransformColourRunOnce && _TransformColorDir < 0)
                    {
                        _TransformColorTime = 0;
                    }
                    else
                    {
                        // Swaps the ends and restarts, so the colour pulses back and forth until
                        // RunOnce stops it after the return leg.
                        _TransformColorDir = -_TransformColorDir;
                        _TransformColorTimer = 0;
                        Vector4 temp = _TransformColorTarget;
                        _TransformColorTarget = _InitialColor;
                        _InitialColor = temp;
                    }
                }
            }
            
            // Shaking replaces the offset each frame, and bobbing is skipped while it is on.
            if (_ShakeObject)
            {
                _Parent.Transform2D.Offset = new Vector2(RandomHelper.NextFloat(-_ShakeXMax, _ShakeXMax), RandomHelper.NextFloat(-_ShakeYMax, _ShakeYMax));
            }
            else if (_BobbingAmount > 0)
            {
                _BobAngle += MathHelper.TwoPi * (dt * _BobbingSpeed);

                if (!_LateralBob)
                {
                    // Vertical bobbing uses sine and starts at zero offset for angle 0; lateral
                    // bobbing uses cosine and starts at full amplitude.
                    _Parent.Transform2D.Offset = new Vector2(0.0f, (float)Math.Sin(_BobAngle) * _BobbingAmount);
                }
                else
                {
                    _Parent.Transform2D.Offset = new Vector2((float)Math.Cos(_BobAngle) * _BobbingAmount, 0.0f);
                }
            }
        }
        #endregion
    }
}
