namespace EVLETIX.Net.Core
{
    using EVLETIX.Net.Enum;
    using System;
    using System.Net;
    using System.Runtime.InteropServices;

    // A general purpose structure to hold a server 
    // parameter config. Used with ZNTcpSocket and 
    // ZNUdpSocket.
    internal struct _Z_ServerConfig
    {
        /// ***** Host/IP parameters

        // Listening IP
        internal string ListenIp;

        // Text IP
        internal string TextIp; 

        // True if this server is listening
        // It is used in ZNTcpSocket and ZNUdpSocket
        internal bool IsListening;  


        /// ***** Caster parameters

        // Setting of connection type
        internal ConnectionType ConnectionMode;

        // True if to use caster feature
        internal bool UseCaster;

        // Protocol used in caster
        internal Protocol CasterProtocol;

        // Group address, used in Multicast client
        internal string GroupAddress;

        // IPAddress object
        internal IPAddress IpAddress;

        // Listening port
        internal int Port;

        // Type of caster stream
        internal CasterType CasterKind;

        // Port of Multicast or Broadcast stream
        internal int CasterPort;

        // Multicast group
        internal CasterGroup Group;

        // Setting of S-Acceptor
        internal SAcceptorMode AcceptorMode;

        // Setting of OfflineReceiver
        internal SReceiverMode ReceiverMode;

        // Sender mode
        internal SenderMode SendMode;

        // True to allow re-usable address and port
        internal bool ReuseAddress;

        // True to allow server to receive broadcast signal
        internal bool AllowBroadcast;


        /// ***** Integer parameters

        // Fixed reserved memory for S-Sender pool
        internal int SenderPoolSize;

        // Fixed reserved memory for S-Receiver pool
        internal int ReceiverPoolSize;

        // The maximum size a packet can read when stream 
        // received from client (In bytes)
        internal int MaxReadSize;

        // How many packet will be sent per-Tick in S-Sender
        internal int PacketsPerTick;

        // Fixed reserved memory for S-Sender stream
        internal int SenderStreamSize;

        // Packet time-out
        internal int PacketTimeout;

        // Ping time-out
        internal int PingTimeout;

        // Maximum connection can handle by module
        internal int MaxConnections;

        // Maximum pooled socket can be stored
        internal int MaxPooledSockets;

        // Fixed reserved memory for S-Receiver stream
        internal int ReceiverStreamSize;

        // Maximum number of packets can be recorded in a bundle
        internal int MaxPacketsPerBundle;

        // Maximum number of bundle can be recorded in a stream
        internal int MaxBundlesPerStream;

        // Maximum number of socket in queue can be stored
        internal int MaxQueuedSockets;

        // Time-out in delaying
        internal int DelayTimeout;

        // Maximum number of delayed packet
        internal int MaxDelayedPackets;

        // Fixed reserved memory for a helper pool
        internal int ReservedPoolSizeA;

        // Fixed reserved memory for a second helper pool
        internal int ReservedPoolSizeB;

        // Sender read intervals
        internal int SenderReadInterval;

        // Listening backlog
        internal int ListenBacklog;

        // Maximum cluster object
        internal int MaxClusters;

        // Maximum early broadcast socket
        internal int MaxEarlyBroadcastSockets;


        /// ***** Bool parameters

        // Reserved memory flag
        internal bool UseReservedPool;

        // True to read stream from client
        internal bool ReadClientStream;

        // True to enable virtual packet bundling (fake bundling)
        internal bool VirtualBundling;


        /// ***** String parameters

        // Vendor ID 
        internal string VendorId;

        // Authenticator key
        internal string AuthenticatorKey;


        /// ***** Byte array parameters

        // Encoding machine key
        internal byte[] MachineKey;

        // Pre-defined border header
        internal byte[] BorderHeader;


        /// ***** Lobby server settings (set by LobbyServer from SNetSetting and ServerConfig)

        internal int ZU000000082;               // sending frequency (ms between sends)
        internal int ZU000000083;               // 1000 / sending frequency
        internal int ZU000000551;               // max player idle time
        internal int ZU000000552;               // player removal count down
        internal int ZU000000553;               // select/poll read wait
        internal int ZU000000076;               // MTU
        internal int ZU000000077;               // MTU socket buffer multiplier
        internal int ZU000000078;               // MTU receiver buffer multiplier
        internal int ZU000000521;               // connection queue table size
        internal int ZU000000079;               // send queue table size
        internal int ZU000000080;               // received queue table size
        internal int ZU000000081;               // message queue table size
        internal int ZU000000554;               // max number of games
        internal int ZU000000555;               // max concurrent async sends
        internal int ZU000000556;               // max masses receiver fails
        internal int ZU000000557;               // max player sender fails
        internal int ZU000000558;               // max player receiver fails
        internal int ZU000000559;               // max player messenger (garbage) fails
        internal int ZU000000519;               // sender table size overrun alert
        internal int ZU000000560;               // receiver table size overrun alert
        internal int ZU000000561;               // message table size overrun alert
        internal bool ZU000000562;              // net logger enabled
        internal bool ZU000000092;              // show received packets
        internal bool ZU000000091;              // show sent packets
        internal string ZU000000563;            // data encryption key
        internal string ZU000000564;            // data encryption IV
        internal byte[] ZU000000565;            // data encryption key bytes
        internal byte[] ZU000000566;            // data encryption IV bytes
        internal string ZU000000545;            // application name
        internal string ZU000000049;            // lobby name
        internal ConnectionType ZU000000029;    // connection type
        internal bool ZU000000113;              // Nagle algorithm
        internal bool ZU000000031;              // IPv6
        internal Protocol ZU000000112;          // protocol
        internal string ZU000000119;            // hosting IP address
        internal int ZU000000532;               // listener port
        internal bool ZU000000578;              // NAT traversal
        internal CasterType ZU000000579;        // caster type
        internal CasterGroup ZU000000542;       // caster group
        internal SAcceptorMode ZU000000523;     // acceptor mode
        internal SReceiverMode ZU000000115;     // receiver mode
        internal SenderMode ZU000000116;        // sender mode
        internal bool ZU000000580;              // asynchronous sender
        internal string InterfaceName;          // network interface of the announcer
        internal int LobbyServerID;             // id in the announcement

        // The same settings under the names other server files read
        internal int AgnosticBufferSize { get { return ZU000000080; } }
        internal int ConnParam { get { return ZU000000553; } }
        internal int DeletionDelay { get { return ZU000000552; } }
        internal int MaxGarbageFails { get { return ZU000000559; } }
        internal bool ShowReceivedPackets { get { return ZU000000092; } }
        internal bool ShowSentPackets { get { return ZU000000091; } }
        internal bool isDebugPackets { get { return ZU000000092; } }
        internal int maxConnections { get { return ZU000000521; } }
        internal int maxPacketSize { get { return ZU000000076; } }
        internal int packetsPerBlock { get { return ZU000000078; } }
        internal int receivePoolSize { get { return ZU000000080; } }
        internal SReceiverMode receiverMode { get { return ZU000000115; } }
        internal int SenderCapacity { get { return ZU000000079; } }
        internal int ReceiverCapacity { get { return ZU000000080; } }
        internal int MessengerCapacity { get { return ZU000000081; } }
        internal ConnectionType Connection { get { return ZU000000029; } }
        internal bool UseIPV6 { get { return ZU000000031; } }
        internal string LocalBindIP { get { return ZU000000119; } }
        internal IPAddress LocalBindAddress { get { return IPAddress.Parse(ZU000000119); } }
        internal string LocalIP { get { return (ZU000000119 == null || ZU000000119 == "") ? NetHelper.GetLocalIP(IPVersion.IPv4) : ZU000000119; } }
        internal int ServerPort { get { return ZU000000532; } }
    }
}
