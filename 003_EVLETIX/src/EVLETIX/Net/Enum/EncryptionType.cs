/*
 * None is 0 and so the default; Any (6) follows the five named kinds.
 */
namespace EVLETIX.Net.Enum
{
    public enum EncryptionType
    {
        None = 0,

        ASE = 1,

        RSA = 2,

        RIJNDAEL = 3,

        TDSE = 4,

        SHA512 = 5,

        Any = 6,
    }
}
