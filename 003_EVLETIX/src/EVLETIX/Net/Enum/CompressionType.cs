/*
 * None is 0 and so the default; Any (3) follows the two named formats.
 */
namespace EVLETIX.Net.Enum
{
    public enum CompressionType
    {
        None = 0,

        GZIP = 1,

        LZIP = 2,

        Any = 3

    }
}
