using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// The input of one frame, read by SceneManager and handed to the scenes. On the PC the mouse
    /// is the finger and Escape is Back: a click is a tap, a second click soon after is a double
    /// tap, a held move is a free drag and a fast move that ends on release is a flick.
    /// </summary>
    public class InputState
    {
        #region Constants

        /// <summary>
        /// Seconds within which a second click makes a double tap.
        /// </summary>
        const float DoubleTapTime = 0.4f;
        /// <summary>
        /// Pixels the mouse may move while held and still make a tap.
        /// </summary>
        const float TapMoveTolerance = 10f;
        /// <summary>
        /// Pixels per second the last move before a release must reach to make a flick.
        /// </summary>
        const float FlickMinSpeed = 800f;
        /// <summary>
        /// Seconds between the last move and the release within which a release still flicks.
        /// </summary>
        const float FlickMaxPause = 0.1f;

        #endregion

        #region Fields

        MouseState _PreviousMouse;
        KeyboardState _PreviousKeyboard;
        bool _HasPrevious;

        float _Time;
        Vector2 _PressPosition;
        bool _Dragging;
        Vector2 _MoveVelocity;
        float _LastMoveTime;
        float _LastTapTime = float.MinValue;
        Vector2 _LastTapPosition;

        #endregion

        #region Properties

        /// <summary>
        /// The tap (or the second tap of a double tap) of this frame.
        /// </summary>
        public GestureSample? TapSample { get; private set; }

        /// <summary>
        /// The free drag of this frame; Delta is the move since the last frame.
        /// </summary>
        public GestureSample? FreeDragSample { get; private set; }

        /// <summary>
        /// The drag summed over the frame.
        /// </summary>
        public Vector2 DragDelta { get; private set; }

        /// <summary>
        /// The velocity, in pixels per second, of the flick of this frame.
        /// </summary>
        public Vector2? FlickDelta { get; private set; }

        /// <summary>
        /// True in the frame of a double tap; TapSample holds its position.
        /// </summary>
        public bool DoubleTap { get; private set; }

        /// <summary>
        /// Where the finger (the held mouse) is, or null.
        /// </summary>
        public Vector2? TouchPosition { get; private set; }

        /// <summary>
        /// True when a touch position was read this frame.
        /// </summary>
        public bool TouchPositionRead { get; private set; }

        /// <summary>
        /// True while the left mouse button is held.
        /// </summary>
        public bool LeftMousePressed { get; private set; }

        /// <summary>
        /// True in the frame that Escape (Back) goes down.
        /// </summary>
        public bool EscPressed { get; private set; }

        public bool UpKeyDown { get; private set; }
        public bool DownKeyDown { get; private set; }
        public bool LeftKeyDown { get; private set; }
        public bool RightKeyDown { get; private set; }

        /// <summary>
        /// The mouse move since the last frame.
        /// </summary>
        public Vector2 MouseMoveDelta { get; private set; }

        /// <summary>
        /// The accelerometer reading; a PC has none, so it is always null.
        /// </summary>
        public Vector3? AccelReading
        {
            get { return null; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the mouse and keyboard. Called once a frame by SceneManager.
        /// </summary>
        /// <param name="dt">Seconds since the last update.</param>
        public void Update(float dt)
        {
            Update(dt, Mouse.GetState(), Keyboard.GetState());
        }

        internal void Update(float dt, MouseState mouse, KeyboardState keyboard)
        {
            ClearState();
            _Time += dt;

            Vector2 position = new Vector2(mouse.X, mouse.Y);
            bool wasPressed = _HasPrevious && _PreviousMouse.LeftButton == ButtonState.Pressed;

            MouseMoveDelta = _HasPrevious ? position - new Vector2(_PreviousMouse.X, _PreviousMouse.Y) : Vector2.Zero;
            LeftMousePressed = mouse.LeftButton == ButtonState.Pressed;
            TouchPosition = LeftMousePressed ? position : null;
            TouchPositionRead = LeftMousePressed;

            if (wasPressed && MouseMoveDelta != Vector2.Zero && dt > 0)
            {
                _MoveVelocity = MouseMoveDelta / dt;
                _LastMoveTime = _Time;
            }

            if (LeftMousePressed && !wasPressed)
            {
                _PressPosition = position;
                _Dragging = false;
            }
            else if (LeftMousePressed)
            {
                if (!_Dragging && (position - _PressPosition).Length() > TapMoveTolerance) _Dragging = true;

                if (_Dragging && MouseMoveDelta != Vector2.Zero)
                {
                    FreeDragSample = new GestureSample(GestureType.FreeDrag, TimeSpan.FromSeconds(_Time), position, Vector2.Zero, MouseMoveDelta, Vector2.Zero);
                    DragDelta = MouseMoveDelta;
                }
            }
            else if (wasPressed)
            {
                if (!_Dragging)
                {
                    DoubleTap = _Time - _LastTapTime <= DoubleTapTime && (position - _LastTapPosition).Length() <= TapMoveTolerance;
                    TapSample = new GestureSample(DoubleTap ? GestureType.DoubleTap : GestureType.Tap, TimeSpan.FromSeconds(_Time), position, Vector2.Zero, Vector2.Zero, Vector2.Zero);
                    // A third click starts a new pair.
                    _LastTapTime = DoubleTap ? float.MinValue : _Time;
                    _LastTapPosition = position;
                }
                else if (_Time - _LastMoveTime <= FlickMaxPause && _MoveVelocity.Length() >= FlickMinSpeed)
                {
                    FlickDelta = _MoveVelocity;
                }
                _Dragging = false;
            }

            EscPressed = keyboard.IsKeyDown(Keys.Escape) && !(_HasPrevious && _PreviousKeyboard.IsKeyDown(Keys.Escape));
            UpKeyDown = keyboard.IsKeyDown(Keys.Up);
            DownKeyDown = keyboard.IsKeyDown(Keys.Down);
            LeftKeyDown = keyboard.IsKeyDown(Keys.Left);
            RightKeyDown = keyboard.IsKeyDown(Keys.Right);

            _PreviousMouse = mouse;
            _PreviousKeyboard = keyboard;
            _HasPrevious = true;
        }

        /// <summary>
        /// Clears this frame's taps, drags, flicks and Back press, so that each is used once.
        /// Called by SceneManager after each scene has handled input.
        /// </summary>
        public void ClearState()
        {
            TapSample = null;
            FreeDragSample = null;
            DragDelta = Vector2.Zero;
            FlickDelta = null;
            DoubleTap = false;
            EscPressed = false;
        }

        #endregion
    }
}
