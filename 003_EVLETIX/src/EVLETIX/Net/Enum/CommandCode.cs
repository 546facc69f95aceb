/*
 * Holds command codes as string constants, grouped as ping, pong and connection steps, lobby
 * resync, game enter and leave, session control, and dynamic key exchange.
 */
namespace EVLETIX.Net.Enum
{
    internal static class CommandCode
    {
        /// <summary>
        /// Every code here is exactly three upper-case letters, and no two codes are equal, so one
        /// code cannot be mistaken for another by its text.
        /// </summary>
        public const string CMD_PINGESTABLISHMENT = "PIN";
        public const string CMD_PONGESTABLISHMENT = "PON";
        public const string CMD_CLIENTSTARTCONNECT = "CON";
        public const string CMD_CLIENTLOGONTOHOST = "LOG";
        public const string CMD_CLIENTREQUESTDISCONNECTION = "DIS";

        public const string CMD_RESYNCLOBBY = "RLU";

        public const string CMD_ENTERGAME = "JOG";
        public const string CMD_LEAVEGAME = "LFG";

        public const string CMD_CREATESESSION = "CNS";

        public const string CMD_STARTSESSION = "SGS";
        public const string CMD_STOPSESSION = "GSS";
        public const string CMD_CLOSESESSION = "EGS";
        public const string CMD_CANCELGAMESESSION = "CGS";

        public const string CMD_ENTERSESSION = "JOS";
        public const string CMD_LEAVESESSION = "LFS";

        public const string CMD_DYNAMICKEYREQUEST = "RTP";
        public const string CMD_NEWDYANMICKEYRECEIVED = "KAD";
        public const string CMD_NEWDYNAMICKEYCONFIRMED = "OKA";
    }
}
