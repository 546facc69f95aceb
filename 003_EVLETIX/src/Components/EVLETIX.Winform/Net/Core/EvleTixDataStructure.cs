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
    }
}
