/*
 * Each member's value is its MTU in bytes, repeated in its name's suffix, listed from 17914 down
 * to 576.
 */
namespace EVLETIX.Net.Enum
{
    public enum MTU
    {
        TokenRingHigh_17914MTU = 17914,

        TokenRingLow_4464MTU = 4464,

        FDDI_4352MTU = 4352,

        Ethernet_1500MTU = 1500,

        IEEE_1492MTU = 1492,

        PPPoE_1480MTU = 1480,

        CustomNetworkMTU_1024MTU = 1024,

        CustomNetworkMTU_896MTU =  896,

        X25_576MTU = 576,
    }
}
