/*
 * Discovers peers on the local subnet by periodically sending a text announce over UDP broadcast
 * or multicast, and by receiving other peers' announces on a second UDP socket. StartServices
 * checks the caster configuration against the connection's IP version and then creates the
 * listener and announcer sockets. StartAnnouncing and StartListening only switch on the periodic
 * work. That work is done by ProcessAnnouncer and ProcessListener, reached through
 * m_InitializeReceiverAgents and m_EventReceived, with each call doing at most one step. Each
 * announce is the prebuilt bytes from BuildAnnounceData plus a per-send counter trailer, and
 * receivers drop repeats by hashing the sender endpoint with that counter. Matching announces are
 * queued as BroadcastMessage objects for ReadListenerMessages, other datagrams go to the client's
 * receivePool, and CheckFailures stops everything after too many consecutive receive failures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using EVLETIX.Net.Enum;
using ZCommon;
using System.Reflection;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// CAnnouncerListenerMngr: Announcer and Listener manager of the 
    /// LobbyClient object. This class includees the following :
    ///     - Announcer
    ///          - announce the availability of the LobbyClient peer
    ///          - self port start up and port to announce are configurable
    ///     - Listener
    ///          - receive all of the incoming announce from the network.
    /// </summary>
    public sealed class CAnnouncerListenerMngr
    {
        // ======================
        // ANNOUNCER-LISTENER MGR
        // ======================
        internal bool isAnnouncerStarted = false;
        /// <summary>
        /// The two started flags record whether StartServices built each socket; they block
        /// rebuilding a socket on a second StartServices call, and StopServices resets them.
        /// </summary>
        internal bool isListenerStarted = false;
        /// <summary>
        /// Owning client: its settings pick IPv4 or IPv6 and the bind address, its ZU000000030
        /// takes the log lines, and its ZU000000034 gives the buffer size and the receivePool.
        /// </summary>
        private LobbyClient client; // this object manager
        /// <summary>
        /// Stored by StartServices; CasterType here also decides, on every send, whether the
        /// connected BeginSend or the addressed BeginSendTo path is used.
        /// </summary>
        internal CasterConfig config; // configurable parameters
        /// <summary>
        /// Resolved once per instance and embedded as the node-name field of every announce built
        /// by BuildAnnounceData.
        /// </summary>
        private string hostName = System.Net.Dns.GetHostName();
        internal bool isAnnouncing = false;
        /// <summary>
        /// Read-only mirror of isAnnouncing.
        /// </summary>
        internal bool ZU000000006 { get { return isAnnouncing; } }
        /// <summary>
        /// Each call runs one announce step, which sends only when the announcing interval has
        /// passed.
        /// </summary>
        internal void m_InitializeReceiverAgents() { ProcessAnnouncer(); }
        /// <summary>
        /// Each call may start one asynchronous receive if none is outstanding.
        /// </summary>
        internal void m_EventReceived() { ProcessListener(); }
        internal void m_Dispose() { Terminate(); }

        /// <summary>
        /// Guards isReceiving, which is touched both by the caller of ProcessListener and by the
        /// socket's completion callback thread.
        /// </summary>
        private Object receiveLock = new Object();
        /// <summary>
        /// True while a BeginReceiveFrom is outstanding, so that at most one receive is pending at
        /// a time.
        /// </summary>
        private bool isReceiving = false; // single threaded dope
        /// <summary>
        /// Only announces whose descriptor field equals this value are queued; StartListening sets
        /// it.
        /// </summary>
        private string listenerDescriptor = "";


        /// <summary>
        /// Tick count 256 ms after the last BeginReceiveFrom; OnReceiveCompleted uses it to tell a
        /// late error from an early one.
        /// </summary>
        private int receiveEndTime = 0; // end timer
        /// <summary>
        /// Consecutive failure count kept by CheckFailures and reset to 0 by any success it sees.
        /// </summary>
        internal int failsCount = 0; // number of failures;
        /// <summary>
        /// Set by the receive path just before each CheckFailures call to say whether that step
        /// failed.
        /// </summary>
        internal bool hasFailure = false; // announcer listener failures.


        // =========
        // ANNOUNCER
        // =========
        private Socket announcerSocket = null;
        /// <summary>
        /// The local end point is the address and AnnouncerSelfPortStartUp port the announcer binds
        /// to; the remote end point is the group or broadcast address and AnnouncerPortToAnnounce
        /// port it sends to.
        /// </summary>
        private IPEndPoint announcerLocalEndPoint = null;
        private EndPoint announcerRemoteEndPoint = null;
        /// <summary>
        /// Minimum milliseconds between announces, compared against Environment.TickCount in
        /// ProcessAnnouncer.
        /// </summary>
        private int announcingFreq = 256;
        /// <summary>
        /// User payload placed in the last field of the announce; empty or null is stored back as
        /// "0".
        /// </summary>
        private string announcerData = "";
        /// <summary>
        /// Descriptor sent in the fourth field; listeners accept only announces whose descriptor
        /// matches their own listenerDescriptor.
        /// </summary>
        private string announcerDescriptor = "";
        /// <summary>
        /// Increased before every periodic announce and sent in the trailer, so each datagram from
        /// one sender carries a distinct counter for receiver de-duplication.
        /// </summary>
        private int announceCounter = 0; // counter
        /// <summary>
        /// Holds the announce text without the counter trailer; ProcessAnnouncer copies it into a
        /// new buffer on every send.
        /// </summary>
        private byte[] announceBytes = null; // announce data + publication data
        /// <summary>
        /// Set to the current tick by StartAnnouncing, so the first announce goes out one interval
        /// after announcing starts rather than at once.
        /// </summary>
        private int lastAnnounceTime = 0; // last announce time

        /// <summary>
        /// Only prepares state; no socket exists until StartServices runs.
        /// </summary>
        internal CAnnouncerListenerMngr(LobbyClient client)
        {
            this.client = client;
            this.isAnnouncing = false;
            this.announcingFreq = 256;
            this.announcerData = "";
            this.announcerDescriptor = "";
            this.announceCounter = 0;
            this.lastAnnounceTime = 0;
            this.announceBytes = null;
            this.isListening = false;
            this.listenerLock = new Object();
            // The queue and the hash holder are created only here, and Terminate sets both to
            // null.
            this.listenerMessages = new Queue<BroadcastMessage>();
            // Hash holder of recent announce keys; OnReceiveCompleted consults it to drop
            // datagrams it has already queued.
            this.receivedHashCodes = new CycleHolderInt(64);
            this.listenerBuffer = null;
            // With 32, services stop on the 33rd consecutive failure, because CheckFailures tests
            // failsCount > maxFailsCount.
            this.maxFailsCount = 32; // max fails count
            this.timerTick = 0;
        }

        /// <summary>
        /// Full shutdown: stops both activities, closes and nulls both sockets, then drops the
        /// buffers, queue and hash holder.
        /// </summary>
        internal void Terminate()
        {
            StopListening();
            StopAnnouncing();
            // StopServices already closes both sockets and clears the started flags; the two Close
            // calls that follow then find null sockets and only clear the end points.
            StopServices();
            CloseAnnouncerSocket();
            CloseListenerSocket();

            this.announceBytes = null;
            this.listenerBuffer = null;

            if (receivedHashCodes != null)
            {
                // values is cleared before the holder reference is dropped.
                this.receivedHashCodes.values = null;
                this.receivedHashCodes = null;
            }

            if (listenerMessages != null)
            {
                this.listenerMessages.Clear();
                this.listenerMessages = null;
            }

            // ZU000000027 on LoggerMngr gates the log line here, while the rest of the class uses
            // ZU000000030.
            if (client.LoggerMngr.ZU000000027)
                client.LoggerMngr.InsertMessage(
                    "M|CLIENT|AnnouncerListenerMngr| Successfully cleaned-up, shutdown and terminated.");
        }

        /// <summary>
        /// Tears down the announcer socket in three steps. Each step has its own empty catch, so a
        /// throw from Disconnect (for example on an unconnected UDP socket) does not skip Close or
        /// Dispose.
        /// </summary>
        private void CloseAnnouncerSocket()
        {
            if (this.announcerSocket != null)
            {
                try
                {
                    this.announcerSocket.Disconnect(false);
                }
                catch {}

                try
                {
                    // Close(1) gives queued data up to one second before the socket closes.
                    this.announcerSocket.Close(1);
                }
                catch {}

                try
                {
                    this.announcerSocket.Dispose();
                }
                catch {}
            }

            // Fields are nulled even when there was no socket, so later null checks see a fully
            // stopped announcer.
            this.announcerSocket = null;
            this.announcerLocalEndPoint = null;
            this.announcerRemoteEndPoint = null;
        }

        /// <summary>
        /// Same three-step teardown for the listener socket, each step isolated so one failure does
        /// not skip the rest.
        /// </summary>
        private void CloseListenerSocket()
        {
            if (this.listenerSocket != null)
            {
                try
                {
                    this.listenerSocket.Disconnect(false);
                }
                catch {}

                try
                {
                    this.listenerSocket.Close(1);
                }
                catch {}

                try
                {
                    this.listenerSocket.Dispose();
                }
                catch {}
            }

            this.listenerSocket = null;
            this.listenerLocalEndPoint = null;
            this.listenerRemoteEndPoint = null;
        }

        /// <summary>
        /// Validates the configuration, then builds the listener socket and then the announcer
        /// socket. Any rejected combination logs and returns before either socket is touched. Each
        /// socket is built only if its started flag is false, and a failed build closes just that
        /// socket while the other may still start.
        /// </summary>
        public void StartServices(CasterConfig casterConfig)
        {
            this.config = casterConfig;

            // Only the local-subnet connection type is served; for an Internet connection the
            // config is stored but no socket is created.
            if (this.client.m_Setting.ZU000000029 == ConnectionType.Internet)
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices()| " +
                                                          "Announcer and listener works only on Local subnet connection type!");
                }
                return;
            }
            else
            {
                // ZU000000031 selects the IPv6 branch here and in every later socket choice.
                if (client.m_Setting.ZU000000031)
                {
                    // IPv6 Connection

                    if (!System.Net.Sockets.Socket.OSSupportsIPv6)
                    {
                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices()| " +
                                                               "EnableIPv6 | Your OS does not support TCP/IP Version 6.");
                            client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices()| " +
                                                                "FAILED TO START SERVICES!");
                        }

                        return;
                    }

                    // IPv6 has no broadcast, so only multicast is accepted on this branch.
                    if (config.CasterType == CasterType.Broadcast)
                    {
                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage(
                                "W|CLIENT|AnnouncerListenerMngr.StartServices() | CasterType | " +
                                "Broadcast is not supported on IPv6, use Multicast instead.");

                            client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices() | " +
                                                                "FAILED TO START  SERVICE!");
                        }

                        return;
                    }

                    // Rejects the broadcast group and every IPv4 multicast group listed, leaving
                    // the IPv6 groups.
                    if (   config.CasterGroupIP == CasterGroup.BROADCAST
                        || config.CasterGroupIP == CasterGroup.IPv4_EIGRP
                        || config.CasterGroupIP == CasterGroup.IPv4_IGMP
                        || config.CasterGroupIP == CasterGroup.IPv4_OSPF
                        || config.CasterGroupIP == CasterGroup.IPv4_OSPF_ROUTER
                        || config.CasterGroupIP == CasterGroup.IPv4_RIPV2
                        || config.CasterGroupIP == CasterGroup.IPv4_ROUTER
                        || config.CasterGroupIP == CasterGroup.IPv4_VRRP
                        || config.CasterGroupIP == CasterGroup.IPv4_WORKGROUP)
                    {
                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices() | " +
                                                                "CasterGroup | IPv6 with Multicast should be using one " +
                                                                "of MulticastGroup.IPv6_XXXXX CasterGroupIP!");

                            client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr.StartServices() | " +
                                                                "FAILED TO START CLIENT SERVICE!");
                        }

                        return;
                    }
                }
                else
                {
                    // IPv4 Connection
                    if (config.CasterType == CasterType.Broadcast)
                    {
                        // IPv4 broadcast must pair with the BROADCAST group; any multicast group
                        // is refused.
                        if (config.CasterGroupIP != CasterGroup.BROADCAST)
                        {
                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage(
                                    "W|CLIENT|AnnouncerListenerMngr.StartServices() | CasterGroup | " +
                                    "Broadcast CasterType should be using only BROADCAST CasterGroupIP!");

                                client.ZU000000030.InsertMessage(
                                    "W|CLIENT|AnnouncerListenerMngr.StartServices() | " +
                                    "FAILED TO START SERVICES!");
                            }

                            return;
                        }
                    }
                    else
                    {
                        // IPv4 multicast refuses the BROADCAST pseudo-group and the listed IPv6
                        // groups.
                        if (   config.CasterGroupIP == CasterGroup.BROADCAST
                            || config.CasterGroupIP == CasterGroup.IPv6_DHCP
                            || config.CasterGroupIP == CasterGroup.IPv6_NIS
                            || config.CasterGroupIP == CasterGroup.IPv6_ROUTER
                            || config.CasterGroupIP == CasterGroup.IPv6_WORKGROUPSEGMENT
                            || config.CasterGroupIP == CasterGroup.IPv6_WORKGROUPSITE)
                        {
                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage(
                                    "W|CLIENT|AnnouncerListenerMngr.StartServices() | CasterGroup | " +
                                    "IPv4 with Multicast should be using one of MulticastGroup.IPv4_XXXXX CasterGroupIP!");

                                client.ZU000000030.InsertMessage(
                                    "W|CLIENT|AnnouncerListenerMngr.StartServices() | " +
                                    "FAILED TO START SERVICES!");
                            }

                            return;
                        }
                    }
                }

                // if we get here... we can start the services.

                string strCasterGroupIP = NetHelper.GetCasterGroupAddress(config.CasterGroupIP);

                // Parse throws if GetCasterGroupAddress returns text that is not an IP address;
                // that throw happens before any socket is created.
                IPAddress ipPingBroadCast = System.Net.IPAddress.Parse(strCasterGroupIP); // caster

                // One flag is reused for both sockets and reset before each block, so a listener
                // failure does not stop the announcer from being built.
                bool failed = false;

                // LISTENER
                // Listener is for Receiving incoming announce from other LobbyClient peer.

                failed = false;

                // Skipped when the listener socket already exists, so calling StartServices again
                // does not rebuild it.
                if (!isListenerStarted)
                {
                    if (config.CasterType == CasterType.Multicast)
                    {
                        if (client.m_Setting.ZU000000031)
                        {
                            try
                            {
                                this.listenerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetworkV6,
                                    System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);

                                // Binds to every IPv6 interface on the listener group port, so
                                // datagrams sent to the joined group on that port reach the
                                // socket.
                                this.listenerLocalEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.IPv6Any, 
                                    config.ListenerGroupPort);

                                // Binding must come before the group join on this socket.
                                this.listenerSocket.Bind(listenerLocalEndPoint);

                                //to subscribe this device to the multicast group 
                                this.listenerSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership,
                                    new IPv6MulticastOption(ipPingBroadCast));

                                // Specify the Time to Live (TTL)
                                // Set the maximum number of local losal network segments. 
                                this.listenerSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, 1);

                                //establish the target IP and port to which to send the multicast data
                                this.listenerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.ListenerGroupPort);
                            }
                            catch
                            {
                                // Any throw in socket creation, bind or option setting is only
                                // recorded; the socket is closed later in the shared failed
                                // branch.
                                failed = true;
                            }

                            // Logged whether or not the creation succeeded; the outcome is logged
                            // separately after the failed check.
                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage(
                                    "E|SERVER|AnnouncerListenerMngr.StartServices()| LISTENER CREATION | " +
                                    "IPV6: " + client.m_Setting.m_sIPAddrInString + " | " +
                                    "MULTICAST: " + ipPingBroadCast + " | " +
                                    "G-PORT: " + config.ListenerGroupPort);
                            }
                        }
                        else
                        {
                            try
                            {
                                this.listenerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                    System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);

                                // Both ExclusiveAddressUse = false and ReuseAddress are set before
                                // Bind so several sockets on this host can share the group port.
                                this.listenerSocket.ExclusiveAddressUse = false;

                                // Binds to the client's configured IPv4 address rather than to any
                                // address.
                                this.listenerLocalEndPoint = new System.Net.IPEndPoint(client.m_Setting.m_IPAddress, config.ListenerGroupPort);

                                this.listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                                // The multicast join that follows needs the socket already bound.
                                this.listenerSocket.Bind(listenerLocalEndPoint);

                                // Subscribe this device to the multicast group.
                                this.listenerSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                                                                 new MulticastOption(ipPingBroadCast, IPAddress.Any));

                                // The listener never sends; this end point is only the ref
                                // argument that BeginReceiveFrom and EndReceiveFrom overwrite with
                                // each sender's address.
                                this.listenerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.ListenerGroupPort);
                            }
                            catch
                            {
                                failed = true;
                            }

                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage(
                                    "E|SERVER|AnnouncerListenerMngr.StartServices()| LISTENER CREATION | " +
                                    "IPV4: " + client.m_Setting.m_sIPAddrInString + " | " +
                                    "MULTICAST: " + ipPingBroadCast + " | " +
                                    "G-PORT: " + config.ListenerGroupPort);
                            }
                        }
                    }
                    else
                    {
                        // Broadcast  (IPv4)

                        try
                        {
                            this.listenerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);

                            this.listenerLocalEndPoint = new System.Net.IPEndPoint(IPAddress.Any, // a socket bound to one address gets no broadcast on Linux
                                                                         config.ListenerGroupPort);

                            this.listenerSocket.Bind(listenerLocalEndPoint);

                            // As in the multicast branches, this end point is overwritten by each
                            // receive with the sender's address.
                            this.listenerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.ListenerGroupPort);
                        }
                        catch
                        {
                            failed = true;
                        }

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage(
                                "E|SERVER|AnnouncerListenerMngr.StartServices()| LISTENER CREATION | " +
                                (client.m_Setting.ZU000000031 ? "IPV6" : "IPV4") + " | " +
                                "BROADCAST: " + ipPingBroadCast + " | " +
                                "G-PORT: " + config.ListenerGroupPort);
                        }
                    }

                    // A failed build leaves isListenerStarted false, so a later StartServices call
                    // tries the listener again.
                    if (failed)
                    {
                        CloseListenerSocket();

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("E|CLIENT|AnnouncerListenerMngr.StartAnnouncerListenerService()| " +
                                                                "LISTENER | Unable to initialize listener device for servicing!");
                        }
                    }
                    else
                    {
                        // server successfully initialized and ready for servicing.
                        isListenerStarted = true;
                        // Receive buffer size matches the per-receive array size that BeginReceive
                        // allocates from the same setting.
                        this.listenerSocket.ReceiveBufferSize = client.ZU000000034.ZU000000035;
                        this.listenerSocket.ReceiveTimeout = 512;

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("E|CLIENT|AnnouncerListenerMngr.StartAnnouncerListenerService()| " +
                                                                "LISTENER | Device successfully initialized and ready for servicing!");
                        }
                    }
                }


                // ANNOUNCER
                // Announcer is for Sending Our LobbyClient peer IP address to announce
                // it's availability on all same network.

                failed = false;

                // The announcer block runs whatever the listener outcome was, so either service
                // can start without the other.
                if (!isAnnouncerStarted)
                {
                    if (config.CasterType == CasterType.Multicast)
                    {
                        if (client.m_Setting.ZU000000031)
                        {
                            try
                            {
                                this.announcerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetworkV6,
                                                                               System.Net.Sockets.SocketType.Dgram,
                                                                               System.Net.Sockets.ProtocolType.Udp);

                                // The announcer binds its own AnnouncerSelfPortStartUp port,
                                // separate from the port it announces to.
                                this.announcerLocalEndPoint = new System.Net.IPEndPoint(IPAddress.IPv6Any, config.AnnouncerSelfPortStartUp);

                                this.announcerSocket.Bind(announcerLocalEndPoint);

                                // to subscribe this device to the multicast group 
                                this.announcerSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership,
                                                               new IPv6MulticastOption(ipPingBroadCast));

                                // Specify the Time to Live (TTL)
                                // Set the maximum number of local losal network segments. 
                                this.announcerSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, 1);

                                // establish the target IP and port to which to send the multicast data
                                this.announcerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.AnnouncerPortToAnnounce);

                                // Connecting fixes the destination, which is why multicast sends
                                // use BeginSend without an address and OnSendCompleted must call
                                // EndSend for them.
                                this.announcerSocket.Connect(announcerRemoteEndPoint);
                            }
                            catch
                            {
                                failed = true;
                            }

                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage("E|SERVER|AnnouncerListenerMngr.StartServices()| ANNOUNCER | " +
                                                                    (client.m_Setting.ZU000000031 ? "IPV6" : "IPV4") + " | " +
                                                                    "MULTICAST: " + ipPingBroadCast + " | " +
                                                                    "LGPORT " + config.AnnouncerPortToAnnounce);
                            }
                        }
                        else
                        {
                            try
                            {
                                this.announcerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                                               System.Net.Sockets.SocketType.Dgram, 
                                                                               System.Net.Sockets.ProtocolType.Udp);

                                // The IPv4 multicast announcer binds the client's configured
                                // address, unlike the broadcast announcer, which binds any
                                // address.
                                this.announcerLocalEndPoint = new System.Net.IPEndPoint(client.m_Setting.m_IPAddress, 
                                                                            config.AnnouncerSelfPortStartUp);

                                this.announcerSocket.Bind(announcerLocalEndPoint);

                                // Subscribe this device to the multicast group.
                                this.announcerSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                                                               new MulticastOption(ipPingBroadCast));

                                // TTL 1 keeps announces on the local segment, as on the IPv6 path.
                                this.announcerSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);

                                this.announcerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.AnnouncerPortToAnnounce);

                                // Connected like the IPv6 announcer; every multicast send path
                                // relies on this.
                                this.announcerSocket.Connect(announcerRemoteEndPoint);
                            }
                            catch
                            {
                                failed = true;
                            }

                            if (client.ZU000000030.ZU000000027)
                            {
                                client.ZU000000030.InsertMessage("E|SERVER|AnnouncerListenerMngr.StartServices()| ANNOUNCER | " +
                                                                    (client.m_Setting.ZU000000031 ? "IPV6" : "IPV4") + " | " +
                                                                    "MULTICAST: " + ipPingBroadCast + " | " +
                                                                    "PORT " + config.AnnouncerPortToAnnounce);
                            }
                        }
                    }
                    else
                    {
                        // Broadcast  (IPv4)

                        try
                        {
                            this.announcerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                                               System.Net.Sockets.SocketType.Dgram,
                                                                               System.Net.Sockets.ProtocolType.Udp);

                            // EnableBroadcast is required before sending to a broadcast address;
                            // this socket stays unconnected and uses BeginSendTo with
                            // announcerRemoteEndPoint.
                            this.announcerSocket.EnableBroadcast = true;

                            this.announcerLocalEndPoint = new System.Net.IPEndPoint(IPAddress.Any, config.AnnouncerSelfPortStartUp);

                            this.announcerSocket.Bind(announcerLocalEndPoint);

                            this.announcerRemoteEndPoint = new IPEndPoint(ipPingBroadCast, config.AnnouncerPortToAnnounce);
                        }
                        catch
                        {
                            failed = true;
                        }

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("E|SERVER|AnnouncerListenerMngr.StartServices()| ANNOUNCER | " +
                                                                    (client.m_Setting.ZU000000031 ? "IPV6" : "IPV4") + " | " +
                                                                    "BROADCAST: " + ipPingBroadCast + " | " +
                                                                    "LGPORT " + config.AnnouncerPortToAnnounce);
                        }
                    }

                    // On failure only the announcer socket is closed, and isAnnouncerStarted stays
                    // false.
                    if (failed)
                    {
                        CloseAnnouncerSocket();

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("E|CLIENT|AnnouncerListenerMngr.StartAnnouncerListenerService()| " +
                                                                "ANOUNCER | Unable to initialize device for servicing!");
                        }
                    }
                    else
                    {
                        // server successfully initialized and ready for servicing.
                        isAnnouncerStarted = true;

                        if (client.ZU000000030.ZU000000027)
                        {
                            client.ZU000000030.InsertMessage("E|CLIENT|AnnouncerListenerMngr.StartAnnouncerListenerService()| " +
                                                                "ANNOUCER | Device successfully initialized and ready for servicing!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns off both activities, closes both sockets and clears both started flags, so
        /// StartServices can rebuild them. CheckFailures calls this when the failure limit is
        /// passed.
        /// </summary>
        public void StopServices()
        {
            StopAnnouncing();
            StopListening();
            CloseAnnouncerSocket();
            CloseListenerSocket();
            this.isAnnouncerStarted = false;
            this.isListenerStarted = false;
        }

        public bool IsAnnouncerServiceStarted { get { return this.isAnnouncerStarted; } }

        public bool IsListenerServiceStarted { get { return this.isListenerStarted; } }

        /// <summary>
        /// The setter rebuilds announceBytes at once, so the next periodic announce carries the new
        /// data.
        /// </summary>
        public string AnnouncerData
        {
            get { return this.announcerData; }
            set
            {
                this.announcerData = value;
                // BuildAnnounceData may rewrite announcerData, so after setting "" the getter
                // returns "0".
                BuildAnnounceData();
            }
        }

        public string AnnouncerDescriptor { get { return this.announcerDescriptor; } }

        /// <summary>
        /// No bounds check: 0 or a negative value lets every ProcessAnnouncer call whose tick is
        /// past the last send go out.
        /// </summary>
        public int AnnouncingFreq
        {
            get { return this.announcingFreq; }
            set { this.announcingFreq = value; }
        }

        /// <summary>
        /// Returns false and changes nothing unless StartServices built the announcer. Otherwise it
        /// stores the descriptor, rebuilds the bytes, and turns on periodic announcing.
        /// </summary>
        public bool StartAnnouncing(string announcerDescriptor)
        {
            if (!isAnnouncerStarted)
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage("W|CLIENT| AnnouncerListenerMngr.StartAnnouncing() | Cannot start " +
                                                          "announcing while announcer device is not yet started!");
                }

                return false;
            }
            else
            {
                this.announcerDescriptor = announcerDescriptor;
                // Built before isAnnouncing is set, so ProcessAnnouncer never sees null
                // announceBytes once announcing is on.
                BuildAnnounceData();
                this.isAnnouncing = true;
                this.lastAnnounceTime = Environment.TickCount;
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "M|CLIENT| AnnouncerListenerrMngr.StartAnnouncing() | Client is now announcing accross local area network...");
                }
                return true;
            }
        }

        /// <summary>
        /// Only clears the flag, which ProcessAnnouncer and SendBytesToAnnouncer check; the socket
        /// stays open. Calling it again does nothing and logs nothing.
        /// </summary>
        public void StopAnnouncing()
        {
            if (!isAnnouncing)
                return;

            isAnnouncing = false;

            if (client.ZU000000030.ZU000000027)
                client.ZU000000030.InsertMessage("M|CLIENT|AnnouncerListenerMngr.StopAnnouncing()| Announcer stop announcing.");
        }

        public bool IsAnnouncing { get { return this.isAnnouncing; } }

        /// <summary>
        /// Rebuilds the cached announce prefix from the current IP, descriptor, data and settings.
        /// Called from both the AnnouncerData setter and StartAnnouncing, so whichever changes last
        /// is reflected.
        /// </summary>
        private void BuildAnnounceData()
        {
            // The empty payload is written as "0" so the field is never empty; the receiver turns
            // "0" back into "".
            if (announcerData == null || announcerData == "")
            {
                announcerData = "0";
            }
            else
            {
                // Only non-empty data goes through ReplaceReserved before it is embedded in the
                // '|'-separated text.
                NetHelper.ReplaceReserved(ref announcerData);
            }

            // Gives nine '|'-separated fields; ProcessAnnouncer appends counter, "NETBROADCAST"
            // and "Z]", making the twelve fields OnReceiveCompleted requires.
            string str = "[Z|NETBROADCAST|" + client.m_Setting.m_sIPAddrInString + "|" + announcerDescriptor + "|" +
                         System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "|" + 
                         "Client"  + "|" + hostName + "|" + client.m_Setting.ZU000000036 + "|" + announcerData;

            announceBytes = Encoding.UTF8.GetBytes(str.ToCharArray());
        }

        /// <summary>
        /// Sends the caller's bytes as they are, with no prefix or counter, on the same connected
        /// or addressed path as the periodic announce. It sends nothing unless the client service
        /// is started, ZU000000038 is false, the announcer is started, and announcing is on.
        /// </summary>
        internal void SendBytesToAnnouncer(byte[] data)
        {
            if (!(client.m_boClientServiceStarted && !client.ZU000000038 && this.isAnnouncerStarted) || !isAnnouncing)
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage("W|CLIENT| AnnouncerListenerMngr | " +
                                                          "SendBytesToAnnouncer | Sending announce message " +
                                                          "while Announcer is not yet started servicing!");
                }

                return;
            }

            try
            {
                // The Begin call must match the socket mode: the connected multicast socket takes
                // BeginSend, the unconnected broadcast socket takes BeginSendTo.
                if (config.CasterType == CasterType.Multicast)
                    this.announcerSocket.BeginSend(data, 0, data.Length, SocketFlags.None,
                                               new AsyncCallback(this.OnSendCompleted), null);
                else
                    this.announcerSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, announcerRemoteEndPoint,
                                                 new AsyncCallback(this.OnSendCompleted), null);
            }
            catch
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage("W|CLIENT| AnnouncerListenerMngr | " +
                                                          "SendBytesToAnnouncer | Failed to begin sending " +
                                                          "announce message!");
                }
            }
        }

        /// <summary>
        /// One announce step: sends only once announcingFreq milliseconds have passed since the
        /// last send and builds a fresh buffer each time, so an earlier send still in progress
        /// keeps its own bytes.
        /// </summary>
        internal void ProcessAnnouncer()
        {
            if (!isAnnouncerStarted || !isAnnouncing)
                return; 

            int t = Environment.TickCount;

            // Example with announcingFreq 256 and lastAnnounceTime 1000: a tick of 1256 returns
            // without sending, a tick of 1257 sends and stores 1257.
            if ((t > (this.lastAnnounceTime + announcingFreq)))
            {
                this.lastAnnounceTime = t;
            }
            else
            {
                return;
            }

            // The counter rises before the send is attempted, so a failed begin still uses up that
            // number.
            announceCounter++;

            // With counter 5 the trailer is "|5|NETBROADCAST|Z]", which supplies split fields 9 to
            // 11 on the receiving side.
            string strCounter = "|" + announceCounter + "|NETBROADCAST|Z]";

            byte[] counterBytes = System.Text.Encoding.UTF8.GetBytes(strCounter.ToCharArray());

            // The buffer is the cached prefix followed by the trailer, copied in that order.
            byte[] buffer = new byte[this.announceBytes.Length + counterBytes.Length];

            System.Buffer.BlockCopy(this.announceBytes, 0, buffer, 0, this.announceBytes.Length);

            System.Buffer.BlockCopy(counterBytes, 0, buffer, this.announceBytes.Length, counterBytes.Length);

            try
            {
                if (config.CasterType == CasterType.Multicast)
                {
                    this.announcerSocket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None,
                                                new AsyncCallback(this.OnSendCompleted), null);
                }
                else
                {
                    this.announcerSocket.BeginSendTo(buffer, 0, buffer.Length, SocketFlags.None, announcerRemoteEndPoint,
                                                new AsyncCallback(this.OnSendCompleted), null);
                }
            }
            catch
            {
                // error and continue announcing
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage("W|CLIENT|AnnouncerListenerMngr| Failed to begin sending " +
                                                        "announce message!");
                }
            }
        }

        /// <summary>
        /// Completion for both send paths; it must call EndSend or EndSendTo to match the Begin
        /// call, which is chosen from the same CasterType. Failures are only logged and do not
        /// count toward CheckFailures.
        /// </summary>
        private void OnSendCompleted(IAsyncResult result)
        {
            try
            {
                if (config.CasterType == CasterType.Multicast)
                {
                    this.announcerSocket.EndSend(result);
                }
                else
                {
                    this.announcerSocket.EndSendTo(result);
                }
            }
            catch
            {
                // error
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "E|CLIENT|AnnouncerListenerMngr| Failed to end sending announce message!");
                }
            }
        }

        // --------
        // LISTENER
        // --------

        internal bool isListening;
        /// <summary>
        /// Receives on the listener socket are asynchronous. The remote end point field is passed
        /// by ref, so after each completion it holds that datagram's sender, which the
        /// de-duplication key uses.
        /// </summary>
        private Socket listenerSocket = null;
        private IPEndPoint listenerLocalEndPoint = null;
        private EndPoint listenerRemoteEndPoint = null;
        private byte[] listenerBuffer = null;
        /// <summary>
        /// Shared by OnReceiveCompleted, which enqueues on the socket callback thread, and
        /// ReadListenerMessages, which dequeues on the caller's thread.
        /// </summary>
        internal Object listenerLock;
        internal Queue<BroadcastMessage> listenerMessages;
        internal CycleHolderInt receivedHashCodes;

        /// <summary>
        /// Requires isAnnouncerStarted, not the listener flag. Sets the descriptor that incoming
        /// announces must match and turns listening on; receives then start through
        /// ProcessListener.
        /// </summary>
        public bool StartListening(string announcerEndDescriptor)
        {
            if (!isAnnouncerStarted)
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "W|CLIENT| AnnouncerListenerMngr.StartListening() | Cannot start listener " +
                        "while listener service is not yet started!");
                }

                return false;
            }
            else
            {
                listenerDescriptor = announcerEndDescriptor;

                // Sized from the same setting as the per-receive arrays in BeginReceive.
                listenerBuffer = new byte[client.ZU000000034.ZU000000035];

                this.isListening = true;
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "M|CLIENT|AnnouncerListenerMngr.StartListening() | Listener " + 
                        "successfully started servicing.");
                }
                return true;
            }
        }

        /// <summary>
        /// Only clears isListening; a receive already pending still completes, and
        /// OnReceiveCompleted then discards its data.
        /// </summary>
        public void StopListening()
        {
            if (!isListening)
                return;
            if (client.ZU000000030.ZU000000027)
            {
                client.ZU000000030.InsertMessage(
                    "M|CLIENT|AnnouncerListenerMngr.StopListening() | Listener successfully " +
                    "stop servicing.");
            }
            this.isListening = false;
        }

        /// <summary>
        /// Returns the oldest queued announce, or null when the queue is empty, taking one message
        /// per call.
        /// </summary>
        public BroadcastMessage ReadListenerMessages()
        {
            BroadcastMessage message = null;

            lock (this.listenerLock)
            {
                if (listenerMessages.Count > 0)
                {
                    message = listenerMessages.Dequeue();
                }
            }

            return message;
        }

        /// <summary>
        /// Starts a receive only when none is outstanding and listening is on. The flag read here
        /// is only a hint; BeginReceive checks it again under the lock.
        /// </summary>
        internal void ProcessListener()
        {
            if (!(client.m_boClientServiceStarted && !client.ZU000000038) || !isAnnouncerStarted)
                return;


            bool iamBeginning = false;

            // Reads isReceiving under the same lock that the completion callback uses to clear it.
            lock (this.receiveLock)
            {
                if (!this.isReceiving)
                {
                    iamBeginning = true;
                }
            }

            if (iamBeginning && isListening)
            {
                this.BeginReceive();
            }
        }

        /// <summary>
        /// Starts one asynchronous receive with a fresh buffer. isReceiving is set under the lock
        /// before the socket call, so a second concurrent caller returns true without starting
        /// another receive.
        /// </summary>
        private bool BeginReceive()
        {
            if (!(client.m_boClientServiceStarted && !client.ZU000000038) || !isAnnouncerStarted)
                return false;

            lock (this.receiveLock)
            {
                // Another receive already pending counts as success.
                if (this.isReceiving)
                    return true;

                this.isReceiving = true; // still under beginning
            }


            // A new StreamUnit and array are made per receive, so a buffer handed to receivePool
            // is not reused by the next receive.
            StreamUnit args = new StreamUnit();

            args.ResetState();

            args.Flagged = true; // peeking

            args.Data = new byte[client.ZU000000034.ZU000000035];

            try
            {
                // Sets the 256 ms window that OnReceiveCompleted compares against when a receive
                // ends in an error.
                this.receiveEndTime = Environment.TickCount + 256;

                this.listenerSocket.BeginReceiveFrom(args.Data, 0, args.Data.Length, SocketFlags.None,
                                                    ref this.listenerRemoteEndPoint, new AsyncCallback(this.OnReceiveCompleted), args);
            }
            catch
            {
                // The flag is cleared again on failure, so the next ProcessListener call retries.
                lock (this.receiveLock)
                {
                    this.isReceiving = false;
                }

                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage(
                        "W|CLIENT|AnnouncerListenerMngr| Failed to begin listener message receiver!");

                // A failure to begin counts toward the limit, and CheckFailures may stop all
                // services here.
                hasFailure = true;
                CheckFailures();
                args.Recycle();
                args = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Completes one receive. It clears isReceiving first so the next receive can start, then
        /// discards, counts a failure, queues a parsed announce, or forwards the bytes to
        /// receivePool.
        /// </summary>
        private void OnReceiveCompleted(IAsyncResult result)
        {
            StreamUnit newArgs = (StreamUnit)result.AsyncState;

            bool error = false;
            try
            {
                // ZU000000046 receives the byte count, and listenerRemoteEndPoint is updated to
                // the sender.
                newArgs.ZU000000046 = this.listenerSocket.EndReceiveFrom(result, ref this.listenerRemoteEndPoint);
            }
            catch 
            { 
                error = true; 
            }

            // Cleared before any processing, so ProcessListener can start the next receive while
            // this datagram is parsed.
            lock (this.receiveLock)
            {
                this.isReceiving = false;
            }

            if (error)
            {
                // An error after the 256 ms window returns here without logging or counting. An
                // earlier error continues and, while listening, counts as a failure.
                if (Environment.TickCount > this.receiveEndTime) // receive time limit passed
                    return;
            }

            // Once StopListening has run, completed data is dropped without counting success or
            // failure.
            if (!isListening)
            {
                newArgs.Recycle();
                newArgs = null;
            }
            else if (error)
            {
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "W|CLIENT|AnnouncerMngr| Failed to end receiving announce message!");
                }

                hasFailure = true;
                CheckFailures();
                newArgs.Recycle();
                newArgs = null;
            }
            else if (newArgs.ZU000000046 < 1)
            {
                newArgs.Recycle();
                newArgs = null;
                hasFailure = false;
            }
            else
            {
                // our special handler...
                bool isSpecialMessage = false;

                // The 15-byte compare covers exactly "[Z|NETBROADCAST"; the length test is on the
                // allocated array, not on the received count.
                if (newArgs.Data.Length > 16)
                {
                    byte[] cmpBuffer = new byte[15];

                    System.Buffer.BlockCopy(newArgs.Data, 0, cmpBuffer, 0, 15);

                    string lpCompareData = System.Text.Encoding.UTF8.GetString(cmpBuffer, 0, cmpBuffer.Length);

                    if (lpCompareData == "[Z|NETBROADCAST")
                    {
                        isSpecialMessage = true;
                    }
                }

                if (isSpecialMessage)
                {
                    // The whole array is decoded, so the text runs past the received bytes into
                    // the array's unused zero bytes.
                    string strBuffer = Encoding.UTF8.GetString(newArgs.Data, 0, newArgs.Data.Length);

                    string[] strParts = strBuffer.Split('|');

                    // [Z|NETBROADCAST|IPADDRESS|ANNOUNCERDESCRIPTOR|ASSEMBLYNAME|PEERTYPE|NODENAME|TYPE|DATA|COUNTER|NETBROADCAST|Z]

                    if ((strParts.Length != 12) || (strParts[1] != strParts[10]))
                    {
                        newArgs.Recycle();
                        newArgs = null;
                        return;
                    }

                    string lpAnnouncerDescriptor = strParts[3];

                    // A descriptor mismatch drops the announce after logging the descriptor seen.
                    if (lpAnnouncerDescriptor != this.listenerDescriptor)
                    {
                    if (client.ZU000000030.ZU000000027)
                    {
                        client.ZU000000030.InsertMessage("Descriptor : " + lpAnnouncerDescriptor);
                    }
                        newArgs.Recycle();
                        newArgs = null;
                        return;
                    }

                    // The key is the sender end point text plus the counter field, for example the
                    // end point followed by "|7". The same sender repeating counter 7 is dropped,
                    // while another sender using 7 is kept.
                    int hashCodeBroadcast = (this.listenerRemoteEndPoint + "|" + strParts[9]).GetHashCode();

                    if (receivedHashCodes.IsExist(hashCodeBroadcast))
                    {
                        newArgs.Recycle();
                        newArgs = null;
                        return;
                    }

                    // Recorded before queuing, so a duplicate arriving later in a new receive is
                    // rejected.
                    receivedHashCodes.Insert(hashCodeBroadcast);

                    BroadcastMessage nodeMessage = new BroadcastMessage();

                    // Fields are copied by index from the 12-part split; parts 5 and 7 go through
                    // CommonHelper.StrToInt.
                    nodeMessage.bindIP = strParts[2];
                    nodeMessage.localIP = strParts[4];
                    nodeMessage.ZU000000049 = CommonHelper.StrToInt(strParts[5]);
                    nodeMessage.computerName = strParts[6];
                    nodeMessage.serverID = CommonHelper.StrToInt(strParts[7]);
                    nodeMessage.data = strParts[8];

                    // Undoes the "0" placeholder that BuildAnnounceData writes for an empty
                    // payload.
                    if (nodeMessage.data == "0")
                        nodeMessage.data = "";

                    lock (this.listenerLock)
                    {
                        listenerMessages.Enqueue(nodeMessage);
                    }
                }
                else
                {
                    // Datagrams without the announce prefix are handed on with their real byte
                    // count.
                    client.ZU000000034.receivePool
                        .Push(newArgs.Data, newArgs.ZU000000046, true);
                }

                // newArgs is not recycled on this path, because its array may now be held by
                // receivePool.
                newArgs = null;

                // Queued announces and forwarded datagrams both count as a success and reset the
                // failure run. Dropped announces return early and do not reach this.
                hasFailure = false;
                CheckFailures();
            }
        }

        /// <summary>
        /// Counts consecutive failures from hasFailure and stops all services once the count passes
        /// maxFailsCount. A maxFailsCount of 0 or below turns the check off completely.
        /// </summary>
        private void CheckFailures()
        {
            if (!(maxFailsCount > 0))
                return;

            if (hasFailure)
                failsCount++;
            else
                failsCount = 0;

            // Strictly greater: with the default 32, the stop happens on the 33rd failure in a
            // row.
            if (failsCount > maxFailsCount)
            {
                // StopServices closes both sockets and clears the started flags, so only a new
                // StartServices call can resume. failsCount is not reset here.
                StopServices();
                if (client.ZU000000030.ZU000000027)
                {
                    client.ZU000000030.InsertMessage(
                        "E|CLIENT| AnnouncerListenerMngr | Error reach MaxFailsCount " +
                                                         "announcer and listener stop the service operation!");
                }
            }
        }
        internal int maxFailsCount;
        internal int timerTick;
        /// <summary>
        /// Changing this at run time takes effect on the next CheckFailures call; setting it to 0
        /// or below turns the failure limit off.
        /// </summary>
        public int MaxFailsCount
        {
            get { return maxFailsCount; }
            set { maxFailsCount = value; }
        }
    }
}
