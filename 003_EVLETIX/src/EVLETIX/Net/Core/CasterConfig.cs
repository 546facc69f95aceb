/*
 * Holds the settings for a network caster: its type, its group address choice and its ports, with
 * SetDefault filling in multicast on the IPv4 workgroup group and port 60057.
 */
using System;
using System.Net.Sockets;
using EVLETIX;

namespace EVLETIX.Net.Core
{
    public struct CasterConfig
    {
        public Net.Enum.CasterType CasterType;
        public Net.Enum.CasterGroup CasterGroupIP;
        public Int32 AnnouncerSelfPortStartUp;
        public Int32 AnnouncerPortToAnnounce;
        public Int32 ListenerGroupPort;
        public void SetDefault()
        {
            CasterType = Net.Enum.CasterType.Multicast;
            CasterGroupIP = Net.Enum.CasterGroup.IPv4_WORKGROUP;
            AnnouncerSelfPortStartUp = 0;
            AnnouncerPortToAnnounce = 60057;
            ListenerGroupPort = 60057;
        }
    }
}
