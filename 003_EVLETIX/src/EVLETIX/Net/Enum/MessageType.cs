/*
 * Numbered 0 to 9 in order. SYSDATA is 0 and so the default, and UNKNOWN is last at 9.
 */
namespace EVLETIX.Net.Enum
{
    public enum MessageType
    {
        SYSDATA = 0,

        OBJDATA = 1,

        CMETADATA = 2,

        TEXTDATA = 3,

        BYTESDATA = 4,

        BMETADATA = 5,

        VOICEDATA = 6,

        LIVEENTITY = 7,

        CRITICAL = 8,

        UNKNOWN = 9
    }
}
