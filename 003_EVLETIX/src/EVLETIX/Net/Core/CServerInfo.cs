/*
 * Holds where a client connects: the server address as text, its IP address and endpoints, the
 * port, whether DNS is used, and the user name. m_Dispose drops every reference field.
 */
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
        /// <summary>
        /// Only references are set to null; m_boUsingDNS and m_nServerPort keep their values.
        /// </summary>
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
