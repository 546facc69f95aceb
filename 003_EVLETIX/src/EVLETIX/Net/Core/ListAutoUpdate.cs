/*
 * Holds five on/off switches that say whether a player's lobby, game, session and zone player
 * lists and the game session list are updated automatically. Code outside the assembly can only
 * read them through the Is... getters. Internal code changes them, either through the fields
 * directly or through the Rlu-named properties, which write the same fields.
 */
namespace EVLETIX.Net.Core
{
    public class ListAutoUpdate
    {
        public bool IsLobbyPlayerListAutoUpdate
        {
            get
            {
                return isLobbyPlayerListAutoUpdate;
            }
        }
        public bool IsGamePlayerListAutoUpdate
        {
            get
            {
                return isGamePlayerListAutoUpdate;
            }
        }
        public bool IsSessionPlayerListAutoUpdate
        {
            get
            {
                return isSessionPlayerListAutoUpdate;
            }
        }
        public bool IsZonePlayerListAutoUpdate
        {
            get
            {
                return isZonePlayerListAutoUpdate;
            }
        }
        public bool IsGameSessionListAutoUpdate
        {
            get
            {
                return isGameSessionListAutoUpdate;
            }
        }

        /// <summary>
        /// Every switch starts off, so a new instance auto-updates no list until internal code
        /// turns one on.
        /// </summary>
        internal bool isLobbyPlayerListAutoUpdate = false;  // Lobby.
        internal bool isGamePlayerListAutoUpdate = false;  // Game.
        internal bool isSessionPlayerListAutoUpdate = false;  // Session.
        internal bool isZonePlayerListAutoUpdate = false;  // Zone.
        internal bool isGameSessionListAutoUpdate = false;  // GSL.
        /// <summary>
        /// Each Rlu property reads and writes one field above, so a change made through it shows in
        /// the matching public getter. The zone switch has no Rlu alias.
        /// </summary>
        internal bool RluPlayerList { get { return isLobbyPlayerListAutoUpdate; } set { isLobbyPlayerListAutoUpdate = value; } }
        internal bool RluGamePlayerList { get { return isGamePlayerListAutoUpdate; } set { isGamePlayerListAutoUpdate = value; } }
        internal bool RluGameSessionList { get { return isGameSessionListAutoUpdate; } set { isGameSessionListAutoUpdate = value; } }
        internal bool RluSessionPlayerList { get { return isSessionPlayerListAutoUpdate; } set { isSessionPlayerListAutoUpdate = value; } }
    }
}
