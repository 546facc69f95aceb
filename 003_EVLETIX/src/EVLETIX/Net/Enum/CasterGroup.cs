/*
 * Lists caster groups numbered 1 to 14: broadcast first, then IPv4 groups 2 to 9 and IPv6 groups
 * 10 to 14. Value 0 matches no member.
 */
namespace EVLETIX.Net.Enum
{
    public enum CasterGroup
    {
        BROADCAST = 1,

        IPv4_WORKGROUP = 2,

        IPv4_ROUTER = 3,

        IPv4_OSPF = 4,

        IPv4_OSPF_ROUTER = 5,

        IPv4_RIPV2 = 6,

        IPv4_EIGRP = 7,

        IPv4_VRRP = 8,

        IPv4_IGMP = 9,

        IPv6_WORKGROUPSEGMENT = 10,

        IPv6_WORKGROUPSITE = 11,

        IPv6_ROUTER = 12,

        IPv6_DHCP = 13,

        IPv6_NIS = 14
    }
}
