namespace EVLETIX.Net.Enum
{
    public static class NetCommon
    {
        // System message codes the client lists raise (same values as CSysCommand)
        public static class USRD_CODE
        {
            public const int GAME_ADDED = CSysCommand.GAMEMNGR_SESSION_CREATED;
            public const int GAME_MODIFIED = CSysCommand.GAMEMNGR_SESSION_STATUS_UPDATED;
            public const int GAME_LEFT = CSysCommand.GAMEMNGR_SESSION_CLOSED_AND_REMOVED_FROM_GAME;
            public const int PLAYER_JOIN = CSysCommand.SESSIONMNGR_PLAYER_JOINED;
            public const int PLAYER_INFO = CSysCommand.SESSIONMNGR_PLAYER_STATUS_UPDATED;
            public const int PLAYER_LEFT = CSysCommand.SESSIONMNGR_PLAYER_LEFT_AND_REMOVE_FROM_SESSION;
            public const int NET_ERROR_ON_MAXREADFAIL = CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_MAXREADFAIL;
        }
    }
}
