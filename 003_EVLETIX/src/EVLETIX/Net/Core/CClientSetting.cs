/*
 * Holds one client's network settings as plain fields that other code reads and writes directly:
 * modes, MTU figures, queue capacities, timing, alert limits, debug flags, addressing and the
 * socket. Some fields are also exposed through read-only properties, and the socket through a
 * read-write one. m_Dispose releases the socket, if one is held, and clears the two endpoints.
 * m_LoadDefault only calls m_Dispose. The class has no locking of its own, so callers must order
 * any concurrent access.
 */
using System.Net;
using System.Net.Sockets;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    internal class CClientSetting 
    {
        internal CReceiverMode              m_ReceiverMode;
        internal EVLETIX.Net.Enum.SenderMode   m_SenderMode;
        internal int                        m_nMTU;
        internal int                        m_nMTUSocketBufferMultiplier;
        internal int                        m_nMTUReceiverBufferMultiplier;
        internal int                        m_nSenderQueTableInitialCapacity;
        internal int                        m_nReceiverQueTableInitialCapacity;
        internal int                        m_nMessageQueTableInitialCapacity;
        internal int                        m_nSendingFrequency;
        internal int                        m_nSleepTime;
        internal int                        m_nCriticalSendMaxWait;
        internal int                        m_nMaxSenderMngrContinuesFailsCount;
        internal int                        m_nMaxReceiverMngrContinuesFailsCount;
        internal int                        m_nMaxGarbageMessageContinuesFailsCount;
        internal int                        m_nMaxSenderTableSizeOverrunAlert;
        internal int                        m_nMaxReceiverTableSizeOverrunAlert;
        internal int                        m_nMaxMessageTableSizeOverrunAlert;
        internal bool                       m_boShowSendPacket;
        internal bool                       m_boShowReceivePacket;
        internal bool                       m_boShowMessagePacket;
        internal ConnectionType             m_ConnectionType;
        internal Protocol                   m_protocol;
        internal IPAddress                  m_IPAddress;
        internal string                     m_sIPAddrInString;
        internal bool                       m_boConfigEnableIPv6;
        internal bool                       m_NagleAlgorithm;
        internal IPEndPoint                 m_localEP;
        internal EndPoint                   m_ConnectableEP;
        internal int                        m_nClientPortStartUp;
        internal int                        m_nPortNumber;
        /// <summary>
        /// The socket is owned here: m_Dispose shuts it down, closes it, disposes it and sets it to
        /// null, and ZU000000129 can replace it.
        /// </summary>
        internal Socket                     m_NetSocket;
        internal bool                       m_boNetworkMessageExchangeIsTCP_UDP;
        /// <summary>
        /// Each property reads its field on every call, so a later write to the field shows through
        /// the property.
        /// </summary>
        internal ConnectionType             ZU000000029 { get { return m_ConnectionType; } }
        internal bool                       ZU000000031 { get { return m_boConfigEnableIPv6; } }
        internal int                        ZU000000036 { get { return m_nPortNumber; } }
        internal int                        ZU000000079 { get { return m_nSenderQueTableInitialCapacity; } }
        internal int                        ZU000000080 { get { return m_nReceiverQueTableInitialCapacity; } }
        internal int                        ZU000000081 { get { return m_nMessageQueTableInitialCapacity; } }
        internal int                        ZU000000082 { get { return m_nSendingFrequency; } }
        internal bool                       ZU000000091 { get { return m_boShowSendPacket; } }
        internal bool                       ZU000000092 { get { return m_boShowReceivePacket; } }
        internal CReceiverMode              ZU000000115 { get { return m_ReceiverMode; } }
        /// <summary>
        /// The setter stores the given socket as is and does not shut down or dispose any socket
        /// held before; a later m_Dispose acts only on the new one.
        /// </summary>
        internal Socket                     ZU000000129 { get { return m_NetSocket; } set { m_NetSocket = value; } }
        /// <summary>
        /// After this call the socket and both endpoints are null, and every other field keeps its
        /// value.
        /// </summary>
        internal void m_LoadDefault()
        {
            m_Dispose();
        }
        internal void m_Dispose()
        {
            // The null check makes a repeated call harmless: after the first call the socket is
            // null, so this block is skipped.
            if (this.m_NetSocket != null)
            {
                // Shutdown throws on a socket that is not connected. Each direction is wrapped on
                // its own, so a failure on Send still lets the Receive shutdown, Close and Dispose
                // run.
                try { this.m_NetSocket.Shutdown(System.Net.Sockets.SocketShutdown.Send); } catch { }
                try { this.m_NetSocket.Shutdown(System.Net.Sockets.SocketShutdown.Receive); } catch { }
                this.m_NetSocket.Close();
                this.m_NetSocket.Dispose();
                this.m_NetSocket = null;
                // Runs a forced, blocking collection of every generation, only on the path where a
                // socket was held.
                System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
            }
            // The endpoints are cleared whether or not a socket was held.
            if (this.m_localEP != null)
            {
                this.m_localEP = null;
            }
            if (this.m_ConnectableEP != null)
            {
                this.m_ConnectableEP = null;
            }
        }
    }
}
