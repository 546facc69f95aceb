/*
 * Numbers host notifications as Int32 constants from 2 to 18. They are grouped as connection,
 * session join, data payloads, disconnection, session leave and host loss, with 0 and 1 left
 * unassigned.
 */
using System;

namespace EVLETIX.Net.Enum
{
    public static class HostSend
    {
        public const Int32 SEND_CLIENT_UID = 2;

        public const Int32 CONNECTION_GRANTED = 3;
        public const Int32 CONNECTION_DENIED = 4;
        public const Int32 OTHER_PLAYER_CONNECTED = 5;

        public const Int32 JOINSESSION_GRANTED = 6;
        public const Int32 JOINSESSION_DENIED = 7;
        public const Int32 OTHER_PLAYER_JOINSESSION = 8;

        public const Int32 GAMEDATA = 9;
        public const Int32 TEXTDATA = 10;
        public const Int32 BYTESDATA = 11;
        public const Int32 ACKDATA = 12;

        public const Int32 DISCONNECTION_GRANTED = 13;
        public const Int32 OTHER_PLAYER_DISCONNECTED = 14;

        public const Int32 LEAVESESSION_GRANTED = 15;
        public const Int32 OTHER_PLAYER_LEAVESESSION = 16;

        public const Int32 HOST_DISCONNECTED = 17;

        /// <summary>
        /// UNKNOWN takes the highest value, 18, just after HOST_DISCONNECTED.
        /// </summary>
        public const Int32 UNKNOWN = 18;
    }
}
