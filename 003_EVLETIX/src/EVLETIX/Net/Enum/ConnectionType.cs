/*
 * Local is 0, and so the default, while Internet is 1.
 */
namespace EVLETIX.Net.Enum
{
    public enum ConnectionType
    {
        Local = 0,

        Internet = 1
    }
}
