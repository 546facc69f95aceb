/*
 * Tracks the four XNA gamepad slots and caches each one's capabilities, connection flag and last
 * polled state. GamePads registers itself in ZGLOBAL._JoyPads when constructed, builds one
 * disabled, disconnected JoyPad per PlayerIndex in Initialize, and refreshes cached state in
 * Update for pads whose connection flag is set. That flag changes only when a pad is enabled or
 * disabled, or when CheckCapabilities runs on an enabled pad, so callers enable the pads they want
 * and recheck them to notice controllers plugged in later. Shutdown, also run by the finalizer,
 * unregisters the global and drops all four pads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FENREVIA.IO
{
    /// <summary>
    /// One controller slot; GamePads writes its internal fields directly when building it.
    /// </summary>
    public class JoyPad
    {
        #region Internal Variables

        internal bool _enabled;
        internal bool _isConnected;
        internal PlayerIndex _playerIndex;
        internal GamePadState _state;
        internal GamePadCapabilities _capabilities;

        #endregion

        #region Public Properties

        /// <summary>
        /// Does nothing while disabled, so a disabled pad keeps its cleared defaults. Apart from
        /// the enabled setter, this is the only place IsConnected is refreshed, since
        /// GamePads.Update polls state but never connection.
        /// </summary>
        public void CheckCapabilities()
        {
            if (_enabled)
            {
                _capabilities = GamePad.GetCapabilities(_playerIndex);
                _state = GamePad.GetState(_playerIndex);
                _isConnected = _capabilities.IsConnected;
            }
        }

        public bool enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Enabling polls at once so IsConnected and State are valid before the next
                // Update. Disabling resets both to default structs and clears _isConnected, which
                // makes Update skip this pad.
                if (value)
                {
                    // Get the Current Capabilities
                    _capabilities = GamePad.GetCapabilities(_playerIndex);
                    _state = GamePad.GetState(_playerIndex);
                    _isConnected = _capabilities.IsConnected;

                }
                else
                {
                    // Clear the Current Capabilities
                    _capabilities = new GamePadCapabilities();
                    _state = new GamePadState();
                    _isConnected = false;
                }

                _enabled = value;
            }
        }

        public GamePadState State
        {
            get { return _state; }
        }

        public GamePadCapabilities Capabilities
        {
            get { return _capabilities; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        #endregion

    }

    public class GamePads
    {
        #region Internal Variables

        internal JoyPad _playerOne;
        internal JoyPad _playerTwo;
        internal JoyPad _playerThree;
        internal JoyPad _playerFour;

        internal bool _initialized;
        internal bool _disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Registration happens here rather than in Initialize, so the global points to this
        /// instance before any pads exist; PlayerOne to PlayerFour return null until Initialize
        /// runs.
        /// </summary>
        internal GamePads()
        {
            _initialized = false;
            _disposed = false;

            // Register Global
            ZGLOBAL._JoyPads = this;
        }

        ~GamePads()
        {
            Shutdown();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The _disposed guard makes repeat calls harmless, including the finalizer after an
        /// explicit call. Clearing _initialized makes any later Update return at once.
        /// </summary>
        internal void Shutdown()
        {
            if (!_disposed)
            {
                // Un-Register Global
                ZGLOBAL._JoyPads = null;

                _playerOne = null;
                _playerTwo = null;
                _playerThree = null;
                _playerFour = null;

                _initialized = false;

                _disposed = true;
            }
        }

        /// <summary>
        /// Each pad starts disabled with default capabilities and state, so nothing is polled until
        /// a caller sets enabled. Calling this again replaces all four pads and loses their enabled
        /// settings; it also clears _disposed so a later Shutdown runs again.
        /// </summary>
        internal void Initialize()
        {
            _playerOne = new JoyPad();
            _playerOne._playerIndex = PlayerIndex.One;
            _playerOne._capabilities = new GamePadCapabilities();
            _playerOne._state = new GamePadState();
            _playerOne._enabled = false;
            _playerOne._isConnected = false;

            _playerTwo = new JoyPad();
            _playerTwo._playerIndex = PlayerIndex.Two;
            _playerTwo._capabilities = new GamePadCapabilities();
            _playerTwo._state = new GamePadState();
            _playerTwo._enabled = false;
            _playerTwo._isConnected = false;

            _playerThree = new JoyPad();
            _playerThree._playerIndex = PlayerIndex.Three;
            _playerThree._capabilities = new GamePadCapabilities();
            _playerThree._state = new GamePadState();
            _playerThree._enabled = false;
            _playerThree._isConnected = false;

            _playerFour = new JoyPad();
            _playerFour._playerIndex = PlayerIndex.Four;
            _playerFour._capabilities = new GamePadCapabilities();
            _playerFour._state = new GamePadState();
            _playerFour._enabled = false;
            _playerFour._isConnected = false;

            _initialized = true;
            _disposed = false;
        }

        /// <summary>
        /// Only State is refreshed; capabilities and the connection flag keep their last values.
        /// For example, pad two enabled while unplugged has _isConnected false, so its State stays
        /// default until CheckCapabilities sees it connected.
        /// </summary>
        internal void Update()
        {
            if (!_initialized) return;

            if (_playerOne._isConnected)
            {
                _playerOne._state = GamePad.GetState(PlayerIndex.One);
            }

            if (_playerTwo._isConnected)
            {
                _playerTwo._state = GamePad.GetState(PlayerIndex.Two);
            }

            if (_playerThree._isConnected)
            {
                _playerThree._state = GamePad.GetState(PlayerIndex.Three);
            }

            if (_playerFour._isConnected)
            {
                _playerFour._state = GamePad.GetState(PlayerIndex.Four);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null before Initialize and after Shutdown.
        /// </summary>
        public JoyPad PlayerOne
        {
            get { return _playerOne; }
        }

        public JoyPad PlayerTwo
        {
            get { return _playerTwo; }
        }

        public JoyPad PlayerThree
        {
            get { return _playerThree; }
        }

        public JoyPad PlayerFour
        {
            get { return _playerFour; }
        }

        #endregion

    }
}
