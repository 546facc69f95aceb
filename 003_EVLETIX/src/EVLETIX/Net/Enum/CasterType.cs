/*
 * Broadcast is 0, and so the default, and Multicast is 1.
 */
namespace EVLETIX.Net.Enum
{
    public enum CasterType
    {
        Broadcast = 0,

        Multicast = 1
    }
}
