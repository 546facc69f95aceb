/*
 * Turns the raw framework mouse state into per-frame events for the left, right, middle, X1 and X2
 * buttons: moved, pressed, held with a duration, released, double-clicked and scrolled. Update is
 * meant to run once per frame. It stamps each call with a tick from UPS_FPS.ZU000000002 and
 * computes every event flag against the values the previous Update left, so the flags describe the
 * change between two calls. The same press, hold, release and double-click steps are repeated for
 * each button. The constructor registers the instance in ZGLOBAL._Mouse, and Shutdown, also run by
 * the finalizer, removes it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.IO
{
    public class Mouse
    {
        #region Internal Variables

        internal bool _initialized;
        internal bool _disposed;
        /// <summary>
        /// Tick of the current Update. All held durations and click gaps are differences between
        /// these ticks.
        /// </summary>
        internal int _currentTick;
        internal bool _reserved;
        internal bool _enabled;

        /// <summary>
        /// Raw framework state from the last Update; the button and wheel fields below are copied
        /// from it.
        /// </summary>
        internal MouseState _mouseState;
        internal ButtonState _leftButton;
        internal ButtonState _rightButton;
        internal ButtonState _middleButton;
        internal ButtonState _x1Button;
        internal ButtonState _x2Button;
        internal int _scrollWheelValue;

        /// <summary>
        /// Positions from the previous Update. They start at zero, so a first Update at any
        /// non-zero position reports movement.
        /// </summary>
        internal float _lastMouseX;
        internal float _lastMouseY;
        internal float _mouseX;
        internal float _mouseY;

        //MouseMove
        internal bool _isMoving;

        //Mouse Property Button is Pressed
        internal bool _leftPressed;      //Left Button
        internal bool _middlePressed;    //Middle Button
        internal bool _rightPressed;     //Right Button
        internal bool _x1Pressed;        //X1
        internal bool _x2Pressed;        //X2

        //Mouse Property Button is Released
        internal bool _leftReleased;     //Left Button
        internal bool _middleReleased;   //Middle Button
        internal bool _rightReleased;    //Right Button
        internal bool _x1Released;       //X1
        internal bool _x2Released;       //X2

        //Moues Property Mouse Button is Scorlling
        internal int _scrollCurrent;      //Scroll Current Value
        internal int _scrollLast;         //Scroll Last Value

        //Mouse Property Button is Hold
        internal bool _leftHeld;     //Left Button
        internal bool _middleHeld;   //Middle Button
        internal bool _rightHeld;    //Right Button
        internal bool _x1Held;       //X1
        internal bool _x2Held;       //X2

        /// <summary>
        /// Each start tick is recorded on the press frame. Each duration is the current tick minus
        /// the start tick, and both are reset to zero on release.
        /// </summary>
        internal int _leftHeldDuration;      //Left Button
        internal int _leftHeldStart;         //Left Button
        internal int _middleHeldDuration;    //Middle Button
        internal int _middleHeldStart;       //Middle Button
        internal int _rightHeldDuration;     //Right Button
        internal int _rightHeldStart;        //Right Button
        internal int _x1HeldDuration;        //X1 Button
        internal int _x1HeldStart;           //X1 Button
        internal int _x2HeldDuration;        //X2 Button
        internal int _x2HeldStart;           //X2 Button

        //Mouse Property Button Double Click Check
        internal int _doubleClickSpeed;

        /// <summary>
        /// Click state per button: 0 means no pending click, 1 means a first press was seen at the
        /// stored time, and 2 means the second press arrived in time. State 2 lasts for a single
        /// Update.
        /// </summary>
        internal int _leftClickState;
        internal int _leftClickTime;
        internal int _rightClickState;
        internal int _rightClickTime;
        internal int _middleClickState;
        internal int _middleClickTime;
        internal int _x1ClickState;
        internal int _x1ClickTime;
        internal int _x2ClickState;
        internal int _x2ClickTime;

        #endregion

        #region Constructors

        /// <summary>
        /// _enabled starts true, while Initialize only sets _initialized. Update checks _enabled
        /// alone.
        /// </summary>
        internal Mouse()
        {
            _initialized = false;
            _disposed = false;
            _enabled = true;

            // Register Global
            ZGLOBAL._Mouse = this;
        }

        ~Mouse()
        {
            Shutdown();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The _disposed guard makes an explicit call and the finalizer do the work once; it only
        /// clears the global entry and the flags.
        /// </summary>
        internal void Shutdown()
        {
            if (!_disposed)
            {
                //Unregister Global
                ZGLOBAL._Mouse = null;

                _initialized = false;

                _disposed = true;
            }
        }

        internal void Initialize()
        {
            _initialized = true;
        }

        /// <summary>
        /// When disabled, Update returns before clearing anything, so every flag keeps the value
        /// from the last enabled Update.
        /// </summary>
        internal void Update()
        {
            if (!_enabled) return;

            _currentTick = UPS_FPS.ZU000000002;
            // Fully qualified because inside this class the name Mouse refers to the class itself,
            // not the framework type.
            _mouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();

            // The one-frame flags are cleared first so that each is true only in the Update where
            // its event happens.
            _isMoving = false;

            _leftPressed = false;
            _middlePressed = false;
            _rightPressed = false;
            _x1Pressed = false;
            _x2Pressed = false;

            _leftReleased = false;
            _middleReleased = false;
            _rightReleased = false;
            _x1Released = false;
            _x2Released = false;

            _leftButton = _mouseState.LeftButton;
            _rightButton = _mouseState.RightButton;
            _middleButton = _mouseState.MiddleButton;
            _x1Button = _mouseState.XButton1;
            _x2Button = _mouseState.XButton2;

            _scrollWheelValue = _mouseState.ScrollWheelValue;

            // The old position is saved before the new one is read, so LastMouseX and LastMouseY
            // hold the prior Update's position.
            _lastMouseX = _mouseX;
            _mouseX = _mouseState.Position.X;

            _lastMouseY = _mouseY;
            _mouseY = _mouseState.Position.Y;

            // Check if Mouse Moved
            if (_lastMouseX != _mouseX || _lastMouseY != _mouseY) _isMoving = true;

            // Check if Left Button is Pressed
            if (_leftButton == ButtonState.Pressed)
            {
                // A press starts only when the button was not already held; later frames with the
                // button down just update the duration. Example: pressed at tick 50 and still down
                // at tick 80 gives _leftHeldDuration 30, while the press frame itself keeps the 0
                // set by the last release.
                if (_leftHeld == false)
                {
                    _leftPressed = true;
                    _leftHeld = true;
                    _leftHeldStart = _currentTick;
                }
                else
                {
                    _leftHeldDuration = _currentTick - _leftHeldStart;
                }
            }

            // Check if Right Button is Pressed
            if (_rightButton == ButtonState.Pressed)
            {
                
                if (_rightHeld == false)
                {
                    _rightPressed = true;
                    _rightHeld = true;
                    _rightHeldStart = _currentTick;
                }
                else
                {
                    _rightHeldDuration = _currentTick - _rightHeldStart;
                }
            }

            // Check if Middle Button is Pressed
            if (_middleButton == ButtonState.Pressed)
            {
                
                if (_middleHeld == false)
                {
                    _middlePressed = true;
                    _middleHeld = true;
                    _middleHeldStart = _currentTick;
                }
                else
                {
                    _middleHeldDuration = _currentTick - _middleHeldStart;
                }
            }

            // Check if X1 Button is Pressed
            if (_x1Button == ButtonState.Pressed)
            {
                
                if (_x1Held == false)
                {
                    _x1Pressed = true;
                    _x1Held = true;
                    _x1HeldStart = _currentTick;
                }
                else
                {
                    _x1HeldDuration = _currentTick - _x1HeldStart;
                }
            }

            // Check if X2 Button is Pressed
            if (_x2Button == ButtonState.Pressed)
            {
                
                if (_x2Held == false)
                {
                    _x2Pressed = true;
                    _x2Held = true;
                    _x2HeldStart = _currentTick;
                }
                else
                {
                    _x2HeldDuration = _currentTick - _x2HeldStart;
                }
            }

            // Shifted every Update so the scroll properties compare this frame's wheel value with
            // the previous frame's.
            _scrollLast = _scrollCurrent;
            _scrollCurrent = _scrollWheelValue;

            // Check if Left Button is Released
            if (_leftButton == ButtonState.Released)
            {
                // Released becomes true only on the first up frame after a hold, because _leftHeld
                // is already false on later up frames. A button is either down or up in one frame,
                // so its press and release events never share an Update.
                _leftReleased = _leftHeld;
                _leftHeld = false;
                _leftHeldDuration = 0;
                _leftHeldStart = 0;
            }

            // Check if Right Button is Released
            if (_rightButton == ButtonState.Released)
            {
                _rightReleased = _rightHeld;
                _rightHeld = false;
                _rightHeldDuration = 0;
                _rightHeldStart = 0;
            }

            // Check if Middle Button is Released
            if (_middleButton == ButtonState.Released)
            {
                _middleReleased = _middleHeld;
                _middleHeld = false;
                _middleHeldDuration = 0;
                _middleHeldStart = 0;
            }

            // Check if X1 Button is Released
            if (_x1Button == ButtonState.Released)
            {
                _x1Released = _x1Held;
                _x1Held = false;
                _x1HeldDuration = 0;
                _x1HeldStart = 0;
            }

            // Check if X2 Button is Released
            if (_x2Button == ButtonState.Released)
            {
                _x2Released = _x2Held;
                _x2Held = false;
                _x2HeldDuration = 0;
                _x2HeldStart = 0;
            }

            // Reset Completed Double Clicks
            if (_leftClickState == 2) _leftClickState = 0;
            // Clearing the state 2 left by the previous Update, before new presses are checked,
            // keeps a double click visible for exactly one frame and lets the next press start a
            // fresh pair.
            if (_rightClickState == 2) _rightClickState = 0;
            if (_middleClickState == 2) _middleClickState = 0;
            if (_x1ClickState == 2) _x1ClickState = 0;
            if (_x2ClickState == 2) _x2ClickState = 0;

            // Check For Double Click
            if (_leftPressed)
            {
                // Worked example with _doubleClickSpeed 30: a press at tick 100 sets state 1 and
                // time 100. A press at tick 120 gives a gap of 20, under 30, so the state becomes
                // 2. Had it come at tick 140, the gap of 40 would fail and tick 140 would become
                // the new first click.
                if (_leftClickState == 0)
                {
                    _leftClickState = 1;
                    _leftClickTime = _currentTick;
                }
                else
                if (_leftClickState == 1)
                {
                    if (_currentTick - _leftClickTime < _doubleClickSpeed) _leftClickState = 2; else _leftClickTime = _currentTick;
                }
            }

            // Right, middle, X1 and X2 follow the same state steps as the left button.
            if (_rightPressed)
            {
                if (_rightClickState == 0)
                {
                    _rightClickState = 1;
                    _rightClickTime = _currentTick;
                }
                else
                if (_rightClickState == 1)
                {
                    if (_currentTick - _rightClickTime < _doubleClickSpeed) _rightClickState = 2; else _rightClickTime = _currentTick;
                }
            }

            if (_middlePressed)
            {
                if (_middleClickState == 0)
                {
                    _middleClickState = 1;
                    _middleClickTime = _currentTick;
                }
                else
                if (_middleClickState == 1)
                {
                    if (_currentTick - _middleClickTime < _doubleClickSpeed) _middleClickState = 2; else _middleClickTime = _currentTick;
                }
            }

            if (_x1Pressed)
            {
                if (_x1ClickState == 0)
                {
                    _x1ClickState = 1;
                    _x1ClickTime = _currentTick;
                }
                else
                if (_x1ClickState == 1)
                {
                    if (_currentTick - _x1ClickTime < _doubleClickSpeed) _x1ClickState = 2; else _x1ClickTime = _currentTick;
                }
            }

            if (_x2Pressed)
            {
                if (_x2ClickState == 0)
                {
                    _x2ClickState = 1;
                    _x2ClickTime = _currentTick;
                }
                else
                if (_x2ClickState == 1)
                {
                    if (_currentTick - _x2ClickTime < _doubleClickSpeed) _x2ClickState = 2; else _x2ClickTime = _currentTick;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting this false freezes all mouse values, since Update then returns at once.
        /// </summary>
        public bool enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        /// <summary>
        /// Largest tick gap, exclusive, between two presses that still counts as a double click,
        /// measured in the units of UPS_FPS.ZU000000002. At its default of zero no double click is
        /// reported while ticks do not decrease.
        /// </summary>
        public int doubleClickSpeed
        {
            get
            {
                return _doubleClickSpeed;
            }
            set
            {
                _doubleClickSpeed = value;
            }
        }

        public float MouseX
        {
            get { return _mouseX; }
        }

        public float MouseY
        {
            get { return _mouseY; }
        }

        public float LastMouseX
        {
            get { return _lastMouseX; }
        }

        public float LastMouseY
        {
            get { return _lastMouseY; }
        }

        /// <summary>
        /// True when the position differs from the one read by the previous Update.
        /// </summary>
        public bool IsMoving
        {
            get { return _isMoving; }
        }

        /// <summary>
        /// The Pressed properties are true only in the Update where the button goes down. The Held
        /// properties stay true from that Update until an Update sees the button up.
        /// </summary>
        public bool IsLeftButtonPressed
        {
            get { return _leftPressed; }
        }

        public bool IsMiddleButtonPressed
        {
            get { return _middlePressed; }
        }

        public bool IsRightButtonPressed
        {
            get { return _rightPressed; }
        }

        public bool IsX1ButtonPressed
        {
            get { return _x1Pressed; }
        }

        public bool IsX2ButtonPressed
        {
            get { return _x2Pressed; }
        }

        public bool IsLeftButtonHeld
        {
            get { return _leftHeld; }
        }

        public bool IsMiddleButtonHeld
        {
            get { return _middleHeld; }
        }

        public bool IsRightButtonHeld
        {
            get { return _rightHeld; }
        }

        public bool IsX1ButtonHeld
        {
            get { return _x1Held; }
        }

        public bool IsX2ButtonHeld
        {
            get { return _x2Held; }
        }

        /// <summary>
        /// Ticks the left button has been held, as of the last Update. It is zero while the button
        /// is up and on the press frame.
        /// </summary>
        public int heldLeftButtonDuration()
        {
            return _leftHeldDuration;
        }

        public int heldMiddleButtonDuration()
        {
            return _middleHeldDuration;
        }

        public int heldRightButtonDuration()
        {
            return _rightHeldDuration;
        }

        public int heldX1Duration()
        {
            return _x1HeldDuration;
        }

        public int heldX2Duration()
        {
            return _x2HeldDuration;
        }

        /// <summary>
        /// True only in the first Update that sees the button up after it was held.
        /// </summary>
        public bool IsLeftButtonReleased
        {
            get { return _leftReleased; }
        }

        public bool IsMiddleButtonReleased
        {
            get { return _middleReleased; }
        }

        public bool IsRightButtonReleased
        {
            get { return _rightReleased; }
        }

        public bool IsX1ButtonReleased
        {
            get { return _x1Released; }
        }

        public bool IsX2ButtonReleased
        {
            get { return _x2Released; }
        }

        /// <summary>
        /// True for the one Update in which the second press of a double click lands.
        /// </summary>
        public bool IsDoubleClickLeftButton
        {
            get
            {
                if (_leftClickState == 2) return true; else return false;
            }
        }

        public bool IsDoubleClickRightButton
        {
            get
            {
                if (_rightClickState == 2) return true; else return false;
            }
        }

        public bool IsDoubleClickMidlleButton
        {
            get
            {
                if (_middleClickState == 2) return true; else return false;
            }
        }

        public bool IsDoubleClickX1Button
        {
            get
            {
                if (_x1ClickState == 2) return true; else return false;
            }
        }

        public bool IsDoubleClickX2Button
        {
            get
            {
                if (_x2ClickState == 2) return true; else return false;
            }
        }

        /// <summary>
        /// True when the wheel value changed between the last two Updates.
        /// </summary>
        public bool IsScrolling
        {
            get
            {
                if (_scrollLast != _scrollCurrent) return true; else return false;
            }
        }

        /// <summary>
        /// Wheel change between the last two Updates divided by 120, using integer division toward
        /// zero. Example: 240 to 480 gives 2, and 480 to 360 gives -1. A change of 60 gives 0 even
        /// though IsScrolling is true.
        /// </summary>
        public int ScrollCounts
        {
            get
            {
                if (_scrollLast == _scrollCurrent) return 0;
                return (_scrollCurrent - _scrollLast)/120;
            }
        }

        #endregion

    }
}
