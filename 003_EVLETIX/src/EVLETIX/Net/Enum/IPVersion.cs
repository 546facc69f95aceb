/*
 * IPv4 is 0, so an unset IPVersion means IPv4; IPv6 is 1.
 */
namespace EVLETIX.Net.Enum
{
    public enum IPVersion
    {
        IPv4 = 0,

        IPv6 = 1

    }
}
