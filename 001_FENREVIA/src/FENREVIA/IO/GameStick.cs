using FENREVIA.D3D;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Camera;
using FENREVIA.Content;
using FENREVIA.Content.Texture;
using FENREVIA.Content.Font;
using FENREVIA.Content.Mesh;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FENREVIA.IO
{
    /// <summary>
    /// Controls an XBox 360 controller connected via bluetooth, wi-fi or USB
    /// </summary>
    public class GameStick
    {
        internal bool _enabled;
        internal bool _isConnected;
        internal int _stickIndex;
        internal JoystickState _state;
        internal JoystickCapabilities _capabilities;


        /// <summary>
        /// Gets and Sets whether this Game Stick is enabled.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == true)
                {
                    _capabilities = Joystick.GetCapabilities(_stickIndex);
                    _state = Joystick.GetState(_stickIndex);
                    _isConnected = _capabilities.IsConnected;
                }
                else
                {
                    _capabilities = Joystick.GetCapabilities(99);
                    _state = Joystick.GetState(99);
                    _isConnected = false;
                }
                
                _enabled = value;
            }
        }

        /// <summary>
        /// Updates the internal data with the game stick's button and capability states
        /// </summary>
        public void CheckCapabilities()
        {
            if(_enabled == true)
            {
                _capabilities = Joystick.GetCapabilities(_stickIndex);
                _state = Joystick.GetState(_stickIndex);
                _isConnected = _capabilities.IsConnected;
            }
        }

        /// <summary>
        /// Gets the most recent JoyStickState.
        /// </summary>
        public JoystickState State
        {
            get { return _state; }
        }


        /// <summary>
        /// Gets the most recent JoyStick Capabilities state
        /// </summary>
        public JoystickCapabilities Capabilities
        {
            get { return _capabilities; }
        }

        /// <summary>
        /// Gets whether this game stick is connected or actively responding.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
        }
    }
}
