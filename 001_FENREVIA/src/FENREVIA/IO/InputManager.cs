/*
 * Owns the five input devices: keyboard, mouse, touch, game pads and joysticks. The constructor
 * creates them, and Initialize and Update pass each call to all five in the same fixed order.
 * Shutdown releases each device and drops its reference, so Update must not be called after
 * Shutdown because the fields are then null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace FENREVIA.IO
{
    public class InputManager
    {
        #region Internal Variables

        internal Keyboard _keyboard;
        internal Mouse _mouse;
        internal Touch _touch;
        internal GamePads _gamePads;
        internal JoySticks _joySticks;

        #endregion

        #region Constructors

        internal InputManager()
        {

            _keyboard = new Keyboard();
            _mouse = new Mouse();
            _touch = new Touch();
            _gamePads = new GamePads();
            _joySticks = new JoySticks();
        }

        internal void Initialize()
        {
            _keyboard.Initialize();
            _mouse.Initialize();
            _touch.Initialize();
            _gamePads.Initialize();
            _joySticks.Initialize();
        }

        /// <summary>
        /// Each device is null-checked before release, so a second Shutdown skips them all. The
        /// keyboard is released through Release, the other four through Shutdown.
        /// </summary>
        internal void Shutdown()
        {
            if (_keyboard != null)
            {
                _keyboard.Release();

                _keyboard = null;
            }

            if (_mouse != null)
            {
                _mouse.Shutdown();

                _mouse = null;
            }

            if (_touch != null)
            {
                _touch.Shutdown();

                _touch = null;
            }

            if (_gamePads != null)
            {
                _gamePads.Shutdown();

                _gamePads = null;
            }

            if (_joySticks != null)
            {
                _joySticks.Shutdown();

                _joySticks = null;
            }
        }

        /// <summary>
        /// Meant to run once per frame. No device is null-checked here, so a call after Shutdown
        /// throws.
        /// </summary>
        internal void Update()
        {
            _keyboard.Update();
            _mouse.Update();
            _touch.Update();
            _gamePads.Update();
            _joySticks.Update();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These getters return null once Shutdown has run.
        /// </summary>
        public Keyboard Keyboard
        {
            get { return _keyboard; }
        }

        public Mouse Mouse
        {
            get { return _mouse; }
        }

        public Touch Touch
        {
            get { return _touch; }
        }

        /// <summary>
        /// Exposes the game pad set under the name JoyPads.
        /// </summary>
        public GamePads JoyPads
        {
            get { return _gamePads; }
        }

        public JoySticks JoySticks
        {
            get { return _joySticks; }
        }
        #endregion
    }
}
