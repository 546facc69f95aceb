/*
 * Keeps one GameStick record for each of four player slots and refreshes their joystick state from
 * the framework. The constructor registers the instance in ZGLOBAL._JoySticks, Initialize builds
 * the four records and Update polls the enabled ones. Shutdown, also run by the finalizer, clears
 * the records and the global entry. In Update, slot one reads joystick index 0 through slot four
 * reading index 3, matching the _stickIndex each record is given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.IO
{
    public class JoySticks
    {
        #region Internal Variables

        internal GameStick _playerOne;
        internal GameStick _playerTwo;
        internal GameStick _playerThree;
        internal GameStick _playerFour;

        internal bool _initialized;
        internal bool _disposed;
        internal bool _reserved;
        internal bool _enabled;

        #endregion

        #region Constructors

        internal JoySticks()
        {
            _initialized = false;
            _disposed = false;

            ZGLOBAL._JoySticks = this;
        }

        ~JoySticks()
        {
            Shutdown();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The _disposed guard makes an explicit call and the later finalizer call do the work only
        /// once.
        /// </summary>
        internal void Shutdown()
        {
            if (!_disposed)
            {
                _playerOne = null;
                _playerTwo = null;
                _playerThree = null;
                _playerFour = null;

                // Update the Global
                ZGLOBAL._JoySticks = null;

                _initialized = false;

                _disposed = true;
            }
        }

        /// <summary>
        /// Every slot starts disconnected and disabled, with capabilities and state read from
        /// joystick index 99 rather than its own index. The slot's own index is kept in
        /// _stickIndex.
        /// </summary>
        internal void Initialize()
        {
            _playerOne = new GameStick();
            _playerOne._stickIndex = 0;
            _playerOne._capabilities = Joystick.GetCapabilities(99);
            _playerOne._state = Joystick.GetState(99);
            _playerOne._isConnected = false;
            _playerOne._enabled = false;

            _playerTwo = new GameStick();
            _playerTwo._stickIndex = 1;
            _playerTwo._capabilities = Joystick.GetCapabilities(99);
            _playerTwo._state = Joystick.GetState(99);
            _playerTwo._isConnected = false;
            _playerTwo._enabled = false;

            _playerThree = new GameStick();
            _playerThree._stickIndex = 2;
            _playerThree._capabilities = Joystick.GetCapabilities(99);
            _playerThree._state = Joystick.GetState(99);
            _playerThree._isConnected = false;
            _playerThree._enabled = false;

            _playerFour = new GameStick();
            _playerFour._stickIndex = 3;
            _playerFour._capabilities = Joystick.GetCapabilities(99);
            _playerFour._state = Joystick.GetState(99);
            _playerFour._isConnected = false;
            _playerFour._enabled = false;

            _initialized = true;
            // Clearing _disposed lets a later Shutdown run its body again after a
            // re-initialization.
            _disposed = false;

            _enabled = true;
        }

        /// <summary>
        /// Does nothing before Initialize. Only slots whose _enabled is true are polled, and
        /// Initialize sets every slot's flag to false, so a slot keeps its initial state until its
        /// flag is turned on. _isConnected and _capabilities are not refreshed here.
        /// </summary>
        internal void Update()
        {
            if (!_initialized) return;

            if (_playerOne._enabled)
            {
                _playerOne._state = Joystick.GetState(0);
            }

            if (_playerTwo._enabled)
            {
                _playerTwo._state = Joystick.GetState(1);
            }

            if (_playerThree._enabled)
            {
                _playerThree._state = Joystick.GetState(2);
            }

            if (_playerFour._enabled)
            {
                _playerFour._state = Joystick.GetState(3);
            }
        }

        #endregion

        #region Public Properties

        public GameStick PlayerOne
        {
            get { return _playerOne; }
        }

        public GameStick PlayerTwo
        {
            get { return _playerTwo; }
        }

        public GameStick PlayerThree
        {
            get { return _playerThree; }
        }

        public GameStick PlayerFour
        {
            get { return _playerFour; }
        }

        #endregion

    }
}
