using System.Net;

namespace EVLETIX.Net.Core
{
    internal class CServerInfo
    {
        internal bool        m_boUsingDNS;
        internal string      m_sServerAddress;
        internal IPAddress   m_ServerIPAddress;
        internal int         m_nServerPort;
        internal IPEndPoint  m_ServerIPEndPoint;
        internal DnsEndPoint m_ServerDnsEndPoint;
        internal EndPoint    m_ServerEndPoint;
        internal string      m_sUserName;
        internal bool        ZU000000154 { get { return m_boUsingDNS; } set { m_boUsingDNS = value; } }
        internal string      ZU000000155 { get { return m_sServerAddress; } set { m_sServerAddress = value; } }
        internal IPAddress   ZU000000156 { get { return m_ServerIPAddress; } set { m_ServerIPAddress = value; } }
        internal int         ZU000000157 { get { return m_nServerPort; } set { m_nServerPort = value; } }
        internal IPEndPoint  ZU000000158 { get { return m_ServerIPEndPoint; } set { m_ServerIPEndPoint = value; } }
        internal DnsEndPoint ZU000000159 { get { return m_ServerDnsEndPoint; } set { m_ServerDnsEndPoint = value; } }
        internal EndPoint    ZU000000160 { get { return m_ServerEndPoint; } set { m_ServerEndPoint = value; } }
        internal string      ZU000000161 { get { return m_sUserName; } set { m_sUserName = value; } }
        internal void m_Dispose()
        {
            this.m_sServerAddress = null;
            this.m_ServerIPAddress = null;
            this.m_ServerIPEndPoint = null;
            this.m_ServerEndPoint = null;
            this.m_ServerDnsEndPoint = null;
            this.m_sUserName = null;
        }
    }
}
