/*
 * Numbered from 1, so 0, the default, names no origin.
 */
namespace EVLETIX.Net.Enum
{
    public enum MessageOrigin
    {
        LobbyServer = 1,

        Announcer = 2,

        Peer = 3
    }
}
