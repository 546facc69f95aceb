using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.IO
{
    public class Keyboard
    {
        #region Internal Variables

        internal bool _initialized;
        internal bool _disposed;

        internal KeyboardState _currentState;
        internal KeyboardState _lastState;

        #endregion

        #region Constructors

        internal Keyboard()
        {
            _initialized = false;
            _disposed = false;
        }

        #endregion

        #region Internal Methods

        // Initialize
        internal void Initialize()
        {
            _initialized = true;
        }

        // Update: the state of the last frame is kept to find the edges
        internal void Update()
        {
            _lastState = _currentState;
            _currentState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
        }

        // Shutdown
        internal void Release()
        {
            if (!_disposed)
            {
                _initialized = false;

                _disposed = true;
            }
        }

        #endregion

        #region Public Properties

        // down this frame, up the last
        public bool IsKeyPressed(Keys key)
        {
            return _currentState.IsKeyDown(key) && _lastState.IsKeyUp(key);
        }

        // up this frame, down the last
        public bool IsKeyReleased(Keys key)
        {
            return _currentState.IsKeyUp(key) && _lastState.IsKeyDown(key);
        }

        // down this frame
        public bool IsKeyHoldDown(Keys key)
        {
            return _currentState.IsKeyDown(key);
        }

        #endregion
    }
}
