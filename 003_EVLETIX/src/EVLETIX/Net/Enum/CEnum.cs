/*
 * Defines option enums for player lists and status, protocol, request results, acceptor, receiver
 * and sender modes, log outcomes, send filtering and send scheme. It also holds SSysCommand, a
 * table of Int32 command codes split into numeric blocks, one per manager. Each block is its own
 * *_COMMAND_START plus offsets and is closed by a *_COMMAND_END, so a code's block can be found by
 * comparing it with those bounds. Enum members given no explicit value count up from the previous
 * one, starting at 0, so inserting or reordering members renumbers every member after them.
 */
using System;

namespace EVLETIX.Net.Enum
{
    /// <summary>
    /// None is 0 and the rest are implicitly 1 to 4 in order, so ZonePlayerList is 4 and an unset
    /// field of this type reads as None.
    /// </summary>
    public enum PlayerListType
    {
        None = 0,

        LobbyPlayerList,

        GamePlayerList,

        SessionPlayerList,

        ZonePlayerList
    }

    /// <summary>
    /// No explicit values, so ONLOBBY is 0 and PLAYING is 3. ONLOBBY is also what an unset
    /// PlayerStatus holds.
    /// </summary>
    public enum PlayerStatus
    {
        ONLOBBY,

        ONGAME,

        ONSESSION,

        PLAYING
    }

    /// <summary>
    /// TCP is the only member and equals 0, so every default Protocol value is TCP.
    /// </summary>
    public enum Protocol
    {
        TCP
    }

    /// <summary>
    /// Values are fixed explicitly from 0 to 3, and only 3 reports success. The default value 0 is
    /// a failure case.
    /// </summary>
    public enum RequestResult
    {
        /// <summary>
        /// Failed due to the MULTIPLAYER_Device is not in executable mode
        /// </summary>
        REQUEST_FAILED_DEVICE_NOT_READY = 0,

        /// <summary>
        /// Failed due to unable to initiate request. (Eg. Initiated the same request twice in a row
        /// </summary>
        REQUEST_FAILED_UNABLE_TO_INITIATE = 1,

        /// <summary>
        /// Failed due to not receive any response from the server in a timely manner
        /// </summary>
        REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER = 2,

        /// <summary>
        /// Success in Initiating the request and received response back from server
        /// </summary>
        REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so default(SAcceptorMode), which is 0, matches no named member.
    /// </summary>
    public enum SAcceptorMode
    {
        SyncThread = 1,

        AsyncIOCP = 2,

        AsyncOVERLAPPED = 3,
    }

    /// <summary>
    /// Like SAcceptorMode this starts at 1, so 0 is not a named outcome.
    /// </summary>
    public enum SLogOption
    {
        ACCEPT = 1,

        DENIED = 2,

        BANNEDACCT = 3,

        BANNEDIP = 4

    }

    /// <summary>
    /// Nine modes in three blocks of three: poll-based 0 to 2, select-based 3 to 5 and per-player 6
    /// to 8. For example, TcpThreadSelectIOCP is 4.
    /// </summary>
    public enum SReceiverMode
    {
        TcpThreadPollOnly = 0,
        TcpThreadPollIOCP,
        TcpThreadPollOVERLAPPED,

        TcpThreadSelectOnly,
        TcpThreadSelectIOCP,
        TcpThreadSelectOVERLAPPED,

        TcpThreadPerPlayer,
        TcpAsyncIOCPPerPlayer,
        TcpAsyncOVERLAPPEDPerPlayer
    }

    /// <summary>
    /// SSysCommand
    /// </summary>
    public static class SSysCommand
    {
        // [SLobbyMngr]
        public const Int32 LOBBYMNGR_COMMAND_START = 1;

        // Client
        public const Int32 LOBBYMNGR_INCOMING_CONNECTION_DETECTED = LOBBYMNGR_COMMAND_START + 1;
        /// <summary>
        /// Each lobby code is LOBBYMNGR_COMMAND_START plus an offset, so moving the start shifts
        /// the whole block. This request is 1 + 2 = 3, and the assigned lobby codes run from 2 to
        /// 9.
        /// </summary>
        public const Int32 LOBBYMNGR_PLAYER_REQUEST_CONNECTION = LOBBYMNGR_COMMAND_START + 2;
        public const Int32 LOBBYMNGR_PLAYER_ACCEPTED_FOR_LOBBYING = LOBBYMNGR_COMMAND_START + 3;
        public const Int32 LOBBYMNGR_PLAYER_DENIED_FOR_LOBBYING = LOBBYMNGR_COMMAND_START + 4;

        public const Int32 LOBBYMNGR_PLAYER_REQUEST_DISCONNECTION = LOBBYMNGR_COMMAND_START + 5;
        public const Int32 LOBBYMNGR_PLAYER_DISCONNECTED_AND_REMOVE_FROM_LOBBY = LOBBYMNGR_COMMAND_START + 6;

        public const Int32 LOBBYMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_ENABLED = LOBBYMNGR_COMMAND_START + 7;
        public const Int32 LOBBYMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_DISABLED = LOBBYMNGR_COMMAND_START + 8;

        /// <summary>
        /// The lobby block closes at 1 + 28 = 29, leaving 10 to 29 unassigned.
        /// GAMEMNGR_COMMAND_START is 30, the next integer, so the two ranges touch without
        /// overlapping.
        /// </summary>
        public const Int32 LOBBYMNGR_COMMAND_END = LOBBYMNGR_COMMAND_START + 28;


        // [SGameMngr]
        public const Int32 GAMEMNGR_COMMAND_START = 30;

        // Client

        public const Int32 GAMEMNGR_PLAYER_REQUESTING_TO_JOIN_GAME = GAMEMNGR_COMMAND_START + 1;

        /// <summary>
        /// Game codes follow the same start-plus-offset pattern; accepting a join is 30 + 2 = 32.
        /// </summary>
        public const Int32 GAMEMNGR_PLAYER_ACCEPTED_TO_JOIN_GAME = GAMEMNGR_COMMAND_START + 2;
        public const Int32 GAMEMNGR_PLAYER_DENIED_TO_JOIN_GAME = GAMEMNGR_COMMAND_START + 3;

        public const Int32 GAMEMNGR_PLAYER_REQUESTING_TO_LEAVE_GAME = GAMEMNGR_COMMAND_START + 4;

        public const Int32 GAMEMNGR_PLAYER_LEFT_AND_REMOVED_FROM_GAME = GAMEMNGR_COMMAND_START + 5;
        public const Int32 GAMEMNGR_PLAYER_DENIED_TO_LEAVE_GAME = GAMEMNGR_COMMAND_START + 6;

        public const Int32 GAMEMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_ENABLED = GAMEMNGR_COMMAND_START + 7;
        public const Int32 GAMEMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_DISABLED = GAMEMNGR_COMMAND_START + 8;

        public const Int32 GAMEMNGR_PLAYER_GAMESESSIONLIST_AUTO_UPDATE_ENABLED = GAMEMNGR_COMMAND_START + 9;
        public const Int32 GAMEMNGR_PLAYER_GAMESESSIONLIST_AUTO_UPDATE_DISABLED = GAMEMNGR_COMMAND_START + 10;

        /// <summary>
        /// The game block closes at 30 + 19 = 49, directly below SESSIONMNGR_COMMAND_START at 50.
        /// </summary>
        public const Int32 GAMEMNGR_COMMAND_END = GAMEMNGR_COMMAND_START + 19;

        // [SSessionMgr]
        public const Int32 SESSIONMNGR_COMMAND_START = 50;

        // Client
        public const Int32 SESSIONMNGR_PLAYER_REQUESTING_TO_CREATE_SESSION = SESSIONMNGR_COMMAND_START + 1;

        public const Int32 SESSIONMNGR_SESSION_CREATED = SESSIONMNGR_COMMAND_START + 2;

        public const Int32 SESSIONMNGR_CREATOR_REQUESTING_TO_START_SESSION = SESSIONMNGR_COMMAND_START + 3;

        public const Int32 SESSIONMNGR_SESSION_STARTED = SESSIONMNGR_COMMAND_START + 4;

        /// <summary>
        /// Offsets jump from +4 to +8, so 55 to 57 are unassigned and the stop request is 58.
        /// </summary>
        public const Int32 SESSIONMNGR_CREATOR_REQUESTING_TO_STOP_SESSION = SESSIONMNGR_COMMAND_START + 8;

        public const Int32 SESSIONMNGR_CREATOR_ACCEPTED_TO_STOP_SESSION = SESSIONMNGR_COMMAND_START + 9;
        public const Int32 SESSIONMNGR_CREATOR_DENIED_TO_STOP_SESSION = SESSIONMNGR_COMMAND_START + 10;

        public const Int32 SESSIONMNGR_CREATOR_REQUESTING_TO_CLOSE_SESSION = SESSIONMNGR_COMMAND_START + 11;

        public const Int32 SESSIONMNGR_CREATOR_ACCEPTED_TO_CLOSED_SESSION = SESSIONMNGR_COMMAND_START + 12;
        public const Int32 SESSIONMNGR_CREATOR_DENIED_TO_CLOSED_SESSION = SESSIONMNGR_COMMAND_START + 13;

        public const Int32 SESSIONMNGR_SESSION_CLOSED_AND_REMOVED_FROM_GAME = SESSIONMNGR_COMMAND_START + 14;

        /// <summary>
        /// The session block closes at 69, directly below GAMESESSION_COMMAND_START at 70.
        /// </summary>
        public const Int32 SESSIONMNGR_COMMAND_END = SESSIONMNGR_COMMAND_START + 19;

        // [CGameSession]
        public const Int32 GAMESESSION_COMMAND_START = 70;

        // Client

        public const Int32 GAMESESSION_PLAYER_REQUESTING_TO_JOIN_SESSION = GAMESESSION_COMMAND_START + 3;

        /// <summary>
        /// Session-join offsets begin at +3 for the request (73), so 71 and 72 are unassigned and
        /// acceptance is 74.
        /// </summary>
        public const Int32 GAMESESSION_PLAYER_ACCEPTED_TO_JOIN_SESSION = GAMESESSION_COMMAND_START + 4;
        
        public const Int32 GAMESESSION_PLAYER_DENIED_TO_JOIN_SESSION = GAMESESSION_COMMAND_START + 5;

        public const Int32 GAMESESSION_PLAYER_REQUESTING_TO_LEAVE_SESSION = GAMESESSION_COMMAND_START + 6;

        public const Int32 GAMESESSION_PLAYER_SUCCESSFULLY_REMOVED_FROM_SESSION = GAMESESSION_COMMAND_START + 7;

        public const Int32 GAMESESSION_PLAYER_DENIED_TO_LEAVE_SESSION = GAMESESSION_COMMAND_START + 8;

        public const Int32 GAMESESSION_PLAYER_PLAYERLIST_AUTO_UPDATE_ENABLED = GAMESESSION_COMMAND_START + 9;
        public const Int32 GAMESESSION_PLAYER_PLAYERLIST_AUTO_UPDATE_DISABLED = GAMESESSION_COMMAND_START + 10;

        public const Int32 GAMESESSION_PLAYER_READY_TO_PLAY_ENABLE = GAMESESSION_COMMAND_START + 11;
        public const Int32 GAMESESSION_PLAYER_READY_TO_PLAY_DISABLE = GAMESESSION_COMMAND_START + 12;

        /// <summary>
        /// The game-session block closes at 89, directly below ZONEMNGR_COMMAND_START at 90.
        /// </summary>
        public const Int32 GAMESESSION_COMMAND_END = GAMESESSION_COMMAND_START + 19;


        // [ZoneMngr]
        public const Int32 ZONEMNGR_COMMAND_START = 90;

        // Client
        public const Int32 ZONEMNGR_PLAYER_REQUESTING_TO_JOIN_ZONE = ZONEMNGR_COMMAND_START + 1;

        public const Int32 ZONEMNGR_PLAYER_ACCEPTED_TO_JOIN_ZONE = ZONEMNGR_COMMAND_START + 2;

        public const Int32 ZONEMNGR_PLAYER_DENIED_TO_JOIN_ZONE = ZONEMNGR_COMMAND_START + 3;

        public const Int32 ZONEMNGR_PLAYER_REQUESTING_TO_LEAVE_ZONE = ZONEMNGR_COMMAND_START + 4;

        public const Int32 ZONEMNGR_PLAYER_SUCCESSFULLY_LEAVED_THE_ZONE = ZONEMNGR_COMMAND_START + 5;

        public const Int32 ZONEMNGR_PLAYER_DENIED_TO_LEAVE_ZONE = ZONEMNGR_COMMAND_START + 6;

        public const Int32 ZONEMNGR_PLAYER_REQUESTING_PLAYERLIST = ZONEMNGR_COMMAND_START + 7;

        public const Int32 ZONEMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_ENABLED = ZONEMNGR_COMMAND_START + 8;
        public const Int32 ZONEMNGR_PLAYER_PLAYERLIST_AUTO_UPDATE_DISABLED = ZONEMNGR_COMMAND_START + 9;

        /// <summary>
        /// The zone block closes at 90 + 19 = 109. Nothing is assigned from 110 up to
        /// ERRORMNGR_COMMAND_START at 160.
        /// </summary>
        public const Int32 ZONEMNGR_COMMAND_END = ZONEMNGR_COMMAND_START + 19;



        // [Error Manager]
        public const Int32 ERRORMNGR_COMMAND_START = 160;

        public const Int32 ERRORMNGR_MANAGER_REACHES_ONMAX_ACCEPT_FAIL = ERRORMNGR_COMMAND_START + 1;
        public const Int32 ERRORMNGR_MANAGER_PLAYER_REACHED_RECEIVER_MAX_BUFFER_OVERRUN = ERRORMNGR_COMMAND_START + 2;
        public const Int32 ERRORMNGR_MANAGER_REACHED_SENDER_MAX_BUFFER_OVERRUN = ERRORMNGR_COMMAND_START + 3;
        public const Int32 ERRORMNGR_MANAGER_REACHED_MESSAGE_MAX_BUFFER_OVERRUN = ERRORMNGR_COMMAND_START + 4;

        /// <summary>
        /// Offset +5 (165) is skipped, so player disconnect codes run 166 to 171.
        /// </summary>
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_ONMAX_SEND_FAIL = ERRORMNGR_COMMAND_START + 6;
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_ONMAX_READ_FAILS = ERRORMNGR_COMMAND_START + 7;
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_ONMAX_GARBAGE_FAILS = ERRORMNGR_COMMAND_START + 8;
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_ONMAX_IDLETIME_FAILS = ERRORMNGR_COMMAND_START + 9;
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_REACHES_MAX_RESEND_COUNT = ERRORMNGR_COMMAND_START + 10;
        public const Int32 ERRORMNGR_PLAYER_DISCONNECTED_ON_PINGPONG_TIMEOUT = ERRORMNGR_COMMAND_START + 11;

        /// <summary>
        /// These jump to offsets +39 and +40, that is 199 and 200.
        /// </summary>
        public const Int32 ERRORMNGR_SESSION_COUNTS_REACHES_MILLION = ERRORMNGR_COMMAND_START + 39;
        public const Int32 ERRORMNGR_LOBBY_PLAYER_REACHES_MILLION = ERRORMNGR_COMMAND_START + 40;

        /// <summary>
        /// END is 160 + 40 = 200, the same value as ERRORMNGR_LOBBY_PLAYER_REACHES_MILLION. In
        /// every other block, END lies beyond the last assigned code.
        /// </summary>
        public const Int32 ERRORMNGR_COMMAND_END = ERRORMNGR_COMMAND_START + 40;
    }

    /// <summary>
    /// OnLobby is 0 and the rest follow as 1 to 3. That is one lower than the matching
    /// PlayerListType members: OnGame is 1, while GamePlayerList is 2.
    /// </summary>
    public enum SendFilter
    {
        OnLobby = 0,

        OnGame,

        OnSession,

        OnZone
    }

    /// <summary>
    /// Normal is 0, so an unset SendScheme is Normal; the rest follow as 1 to 3.
    /// </summary>
    public enum SendScheme
    {
        Normal = 0,

        Priority,

        Immediate,

        Announce
    }

    /// <summary>
    /// Numbered from 1 like SAcceptorMode, with AsyncIOCP = 2 and AsyncOVERLAPPED = 3 in both, so 0
    /// names no sender mode.
    /// </summary>
    public enum SenderMode
    {
        Synchronous = 1,

        AsyncIOCP = 2,

        AsyncOVERLAPPED = 3,
    }
}
