/*
 * Numbers commands received from the server as Int32 constants, in blocks per region: connection 0
 * to 7, lobby 10 to 17, game 20 to 32, session manager 40 to 42, game session 60 to 70 and zone 80
 * to 88. The same numbers carry other meanings in SSysCommand and HostSend. For example, 30 here
 * is a game-session list update but is GAMEMNGR_COMMAND_START there, so a value means something
 * only together with the table it came from.
 */
using System;

namespace EVLETIX.Net.Enum
{
    internal static class ReceivedCommand
    {
        #region Custom Command Lists

        /// <summary>
        /// Ping is 0, which is also the default of an unset Int32, so an uninitialised command
        /// variable compares equal to RECEIVED_PING.
        /// </summary>
        internal const Int32 RECEIVED_PING = 0;
        internal const Int32 RECEIVED_PONG = 1;

        internal const Int32 CON_SENT_PLAYER_UID = 2;
        internal const Int32 LOG_CANNOT_LOGON_TO_SERVER = 3;


        /// <summary>
        /// The four logon outcomes 4 to 7 keep the order of SLogOption ACCEPT, DENIED, BANNEDACCT
        /// and BANNEDIP, each 3 higher than there: ACCEPT 1 becomes 4 and BANNEDIP 4 becomes 7.
        /// </summary>
        internal const Int32 LOG_SERVER_ACCEPTED_CONNECTION = 4;
        internal const Int32 LOG_SERVER_DENIED_CONNECTION = 5;
        internal const Int32 LOG_SERVER_BANNEDACCT_CONNECTION = 6;
        internal const Int32 LOG_SERVER_BANNEDIP_CONNECTION = 7;

        #endregion

        #region SLobbyManager

        /// <summary>
        /// The lobby block starts at 10, leaving 8 and 9 unassigned.
        /// </summary>
        internal const Int32 LobbyMngr_SERVER_ACCEPTED_TO_LEAVE_LOBBY = 10;
        internal const Int32 LobbyMngr_SERVER_DENIED_TO_LEAVE_LOBBY = 11;

        /// <summary>
        /// The pattern enable, disable, full update, single update recurs as 24 to 27 for the game,
        /// 67 to 70 for the game session and 84 to 86 for the zone, which has no single update.
        /// </summary>
        internal const Int32 LobbyMngr_PLAYER_LIST_AUTO_UPDATE_ENABLE = 12;
        internal const Int32 LobbyMngr_PLAYER_LIST_AUTO_UPDATE_DISABLE = 13;
        internal const Int32 LobbyMngr_PLAYER_LIST_FULL_UPDATE = 14;
        internal const Int32 LobbyMngr_PLAYER_LIST_SINGLE_UPDATE = 15;
        internal const Int32 LobbyMngr_PLAYER_DISCONNECTED_FROM_LOBBY = 16;
        internal const Int32 LobbyMngr_SERVER_KICKED_YOU_FROM_LOBBY = 17;
        #endregion

        #region SGameManager

        /// <summary>
        /// Accept and deny for join and leave take 20 to 23 here, in the same order as 60 to 63 for
        /// the game session and 80 to 83 for the zone.
        /// </summary>
        internal const Int32 GameMngr_SERVER_ACCEPTED_TO_JOIN_GAME = 20;
        internal const Int32 GameMngr_SERVER_DENIED_TO_JOIN_GAME = 21;
        internal const Int32 GameMngr_SERVER_ACCEPTED_TO_LEAVE_GAME = 22;
        internal const Int32 GameMngr_SERVER_DENIED_TO_LEAVE_GAME = 23;

        internal const Int32 GameMngr_PLAYER_LIST_AUTO_UPDATE_ENABLE = 24;
        internal const Int32 GameMngr_PLAYER_LIST_AUTO_UPDATE_DISABLE = 25;
        internal const Int32 GameMngr_PLAYER_LIST_FULL_UPDATE = 26;
        internal const Int32 GameMngr_PLAYER_LIST_SINGLE_UPDATE = 27;
        internal const Int32 GameMngr_PLAYER_LEAVE_FROM_GAME = 28;
        internal const Int32 GameMngr_SERVER_KICKED_YOU_FROM_GAME = 29;

        /// <summary>
        /// Only the game block carries session-list codes, and they extend it to 32, past 29; 33 to
        /// 39 stay unassigned.
        /// </summary>
        internal const Int32 GameMngr_GAME_SESSION_LIST_FULL_UPDATE = 30;
        internal const Int32 GameMngr_GAME_SESSION_LIST_SINGLE_UPDATE = 31;
        internal const Int32 GameMngr_GAME_SESSION_REMOVE_FROM_LIST = 32;

        #endregion

        #region Session Manager

        /// <summary>
        /// The session manager uses only 40 to 42, leaving 43 to 59 unassigned.
        /// </summary>
        internal const Int32 SessionMngr_SERVER_ACCEPTED_TO_CREATE_SESSION = 40;
        internal const Int32 SessionMngr_SERVER_DENIED_TO_CREATE_SESSION = 41;
        internal const Int32 SessionMngr_CREATOR_STARTED_GAME_SESSION = 42;

        #endregion

        #region GameSession
        internal const Int32 GameSession_SERVER_ACCEPTED_TO_JOIN_SESSION = 60;
        internal const Int32 GameSession_SERVER_DENIED_TO_JOIN_SESSION = 61;
        internal const Int32 GameSession_SERVER_ACCEPTED_TO_LEAVE_SESSION = 62;
        internal const Int32 GameSession_SERVER_DENIED_TO_LEAVE_SESSION = 63;
        internal const Int32 GameSession_PLAYER_LEAVE_FROM_SESSION = 64;
        /// <summary>
        /// The game session has two kick codes, by the creator (65) and by the server (66); the
        /// lobby, game and zone blocks have only a server kick.
        /// </summary>
        internal const Int32 GameSession_CREATOR_KICKED_YOU_FROM_SESSION = 65;
        internal const Int32 GameSession_SERVER_KICKED_YOU_FROM_SESSION = 66;

        internal const Int32 GameSession_PLAYER_LIST_AUTO_UPDATE_ENABLE = 67;
        internal const Int32 GameSession_PLAYER_LIST_AUTO_UPDATE_DISABLE = 68;
        internal const Int32 GameSession_PLAYER_LIST_FULL_UPDATE = 69;
        internal const Int32 GameSession_PLAYER_LIST_SINGLE_UPDATE = 70;
        #endregion

        #region ZoneManager

        /// <summary>
        /// The zone block has no single-update code, so leaving the zone (87) follows the full
        /// update (86) directly.
        /// </summary>
        internal const Int32 ZoneMngr_SERVER_ACCEPTED_TO_JOIN_ZONE = 80;
        internal const Int32 ZoneMngr_SERVER_DENIED_TO_JOIN_ZONE = 81;
        internal const Int32 ZoneMngr_SERVER_ACCEPTED_TO_LEAVE_ZONE = 82;
        internal const Int32 ZoneMngr_SERVER_DENIED_TO_LEAVE_ZONE = 83;
        internal const Int32 ZoneMngr_PLAYER_LIST_AUTO_UPDATE_ENABLE = 84;
        internal const Int32 ZoneMngr_PLAYER_LIST_AUTO_UPDATE_DISABLE = 85;
        internal const Int32 ZoneMngr_PLAYER_LIST_FULL_UPDATE = 86;
        internal const Int32 ZoneMngr_PLAYER_LEAVE_FROM_ZONE = 87;
        /// <summary>
        /// At 88, this is the highest value in the table.
        /// </summary>
        internal const Int32 ZoneMngr_SERVER_KICKED_YOU_FROM_ZONE = 88;
        #endregion
    }
}
