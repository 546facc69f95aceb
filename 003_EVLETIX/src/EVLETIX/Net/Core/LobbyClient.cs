/*
 * Owns one network client. It copies a CNetSetting into a CClientSetting, creates the lobby, game,
 * session, zone, announcer, sender, receiver and messenger managers with a back reference to
 * itself, and disposes them later in a fixed order. StartClientService must run first: it derives
 * packet and buffer sizes from the MTU and binds a local TCP socket picked by FindAppropriatePort.
 * Each Update call pumps the announcer, then sending, receiving and message dispatch while
 * connected. SendSysMessage is a blocking request/reply; while it waits, m_boCriticalSendPending
 * stops Update from pumping, so only the waiting call consumes the reply.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ZCommon;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    public class LobbyClient : System.IDisposable
    {
        #region === INTERNALS ===
        internal CClientSetting           m_Setting;
        internal CServerInfo              m_ServerInfo;
        internal CPlayer                  m_pMe;
        internal string                   m_sClientTag;
        internal CAnnouncerListenerMngr   m_AnnouncerListenerMngr;
        internal CSenderMngr              m_SenderMngr;
        internal CReceiverMngr            m_ReceiverMngr;
        internal CMessengerMngr           m_Messenger;
        internal NetLogger                m_Logger;
        internal CLobbyMngr               m_LobbyMngr;
        internal CGameMngr                m_GameMngr;
        internal CSessionMngr             m_SessionMngr;
        internal CZoneMngr                m_ZoneMngr;
        internal bool                     m_boClientServiceStarted;
        internal bool                     m_boConnected;
        internal bool                     m_boLoggedIn;
        internal bool                     m_boReconnecting;
        internal bool                     m_boAborting;  /// abort()
        internal bool                     m_boDisconnecting;
        /// <summary>
        /// Set only inside SendSysMessage and cleared on each of its exits. While it is true,
        /// Update skips sending, receiving and dispatch.
        /// </summary>
        internal bool                     m_boCriticalSendPending;
        internal bool                     m_boDisposed;  /// dispose()
        /// <summary>
        /// TickCount taken at the start of every Update call and compared by m_CheckClientSpeed.
        /// </summary>
        internal int                      m_nRenewNow;
        /// <summary>
        /// Earliest tick after which m_CheckClientSpeed opens a new one-second interval.
        /// </summary>
        internal int                      m_nRenewLast;
        /// <summary>
        /// True only for the Update call that opened a new one-second interval, false on the
        /// others.
        /// </summary>
        internal bool                     m_boMessageAvailableLastCheck;
        internal int                      m_nFrameNumber;
        internal bool                     ZU000000106;   /// connect attempt completed
        internal string                   ZU000000105;   /// password
        internal NetLogger                ZU000000030 { get { return this.m_Logger; } }
        internal CReceiverMngr            ZU000000034 { get { return this.m_ReceiverMngr; } }
        internal bool                     ZU000000038 { get { return this.m_boDisconnecting; } set { this.m_boDisconnecting = value; } }
        internal CSenderMngr              ZU000000062 { get { return this.m_SenderMngr; } }
        internal CMessengerMngr           ZU000000064 { get { return this.m_Messenger; } }
        internal CPlayer                  ZU000000098 { get { return this.m_pMe; } }
        internal CLobbyMngr               ZU000000099 { get { return this.m_LobbyMngr; } }
        internal CSessionMngr             ZU000000101 { get { return this.m_SessionMngr; } }
        internal CAnnouncerListenerMngr   ZU000000103 { get { return this.m_AnnouncerListenerMngr; } }
        internal NetLogger                ClientLogMngr { get { return this.m_Logger; } }
        #endregion

        #region === LOBBY CLIENT INIT ===
        /// <summary>
        /// Only copies settings and creates objects; no socket exists until StartClientService
        /// binds one.
        /// </summary>
        public LobbyClient(CNetSetting netSetting)
        {
            #region === NET_SETTING ASSIGNS ===
            this.m_Setting = new CClientSetting();
            this.m_Setting.m_nMTU                       = (int)netSetting.MTUSetting.MTU;
            this.m_Setting.m_nMTUSocketBufferMultiplier = netSetting.MTUSetting.MTU_SocketBufferMultiplier;
            this.m_Setting.m_nMTUReceiverBufferMultiplier = netSetting.MTUSetting.MTU_ReceiverBufferMultiplier;
            this.m_Setting.m_nSenderQueTableInitialCapacity = netSetting.Thresholds.SenderQueTableInitialCapacity;
            this.m_Setting.m_nReceiverQueTableInitialCapacity = netSetting.Thresholds.ReceiverQueTableInitialCapacity;
            this.m_Setting.m_nMessageQueTableInitialCapacity = netSetting.Thresholds.MessengerQueTableInitialCapacity;
            this.m_Setting.m_nSendingFrequency          = netSetting.Frequencies.SendingFrequency;
            // SendingFrequency 20 gives 50 ms; a frequency of 0 throws DivideByZeroException here.
            this.m_Setting.m_nSleepTime                 = 1000 / this.m_Setting.m_nSendingFrequency;
            // Sets a floor of 5000 ms: 3000 becomes 5000, while 8000 stays 8000. SendSysMessage
            // waits this long for a reply.
            this.m_Setting.m_nCriticalSendMaxWait       = (netSetting.Frequencies.CriticalSendMaxWait < 5000 ? 5000 : netSetting.Frequencies.CriticalSendMaxWait);
            this.m_Setting.m_nMaxSenderMngrContinuesFailsCount   = netSetting.FailsAlert.MaxSenderMngrContinuesFailsCount;
            this.m_Setting.m_nMaxReceiverMngrContinuesFailsCount = netSetting.FailsAlert.MaxReceiverMngrContinuesFailsCount;
            this.m_Setting.m_nMaxGarbageMessageContinuesFailsCount = netSetting.FailsAlert.MaxGarbageMessageContinuesFailsCount;
            this.m_Setting.m_nMaxSenderTableSizeOverrunAlert     = netSetting.TableSizeAlerts.MaxSenderTableSizeOverrunAlert;
            this.m_Setting.m_nMaxReceiverTableSizeOverrunAlert   = netSetting.TableSizeAlerts.MaxReceiverTableSizeOverrunAlert;
            this.m_Setting.m_nMaxMessageTableSizeOverrunAlert    = netSetting.TableSizeAlerts.MaxMessageTableSizeOverrunAlert;
            this.m_Setting.m_boShowSendPacket           = netSetting.DebugLogger.ShowSendPacket;
            this.m_Setting.m_boShowReceivePacket        = netSetting.DebugLogger.ShowReceivePacket;
            #endregion

            #region === INTERNAL ASSIGNS ===
            this.m_boClientServiceStarted                 = false;   
            this.m_boConnected                            = false;
            this.m_boAborting                             = false;  
            this.m_boDisconnecting                        = false;
            this.m_boCriticalSendPending                  = false;
            this.m_boDisposed                             = false;   /// dispose() flag
            #endregion

            #region === DATA INSTANCE CREATION ! ===
            // Every manager is created here and lives until Dispose, which nulls the references,
            // so the public accessors return null afterwards.
            this.m_ServerInfo                               = new CServerInfo();
            this.m_pMe                                      = new CPlayer();
            this.m_LobbyMngr                                = new CLobbyMngr(this);
            this.m_GameMngr                                 = new CGameMngr(this);
            this.m_SessionMngr                              = new CSessionMngr(this);
            this.m_ZoneMngr                                 = new CZoneMngr(this);
            this.m_AnnouncerListenerMngr                    = new CAnnouncerListenerMngr(this);
            this.m_SenderMngr                               = new CSenderMngr(this);
            this.m_ReceiverMngr                             = new CReceiverMngr(this);
            this.m_Messenger                                = new CMessengerMngr(this);
            this.m_Logger                                   = new NetLogger();
            #endregion
        }
        #endregion

        #region === IDisposable ===
        /// <summary>
        /// Disposes client service by destructing the client service object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        /// <summary>
        /// Disposes client service by destructing the client service object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit path does any work; Dispose(false) returns at once.
            if (disposing == false)
                return;

            // A second Dispose or StopClientService call does nothing.
            if (this.m_boDisposed == true)
                return;

            this.m_boAborting = true; /// avoid re-entrancy issues while client is being destructed.
            this.m_ReceiverMngr.m_boIsReceiverThreadAlive = true; /// just to prevent thread wait issues (in the below code) in-case if a race occurs by disposing the client just after starting it.
            // Update and SendSysMessage test m_boAborting on each pass and return early. This 1000
            // ms pause on the calling thread gives one that is running elsewhere the chance to see
            // the flag before the managers below are torn down.
            CommonHelper.DoBlockingDelay(1000);
            if (this.m_boConnected) this.m_LobbyMngr.Disconnect(); /// close the connection while the managers it uses are still there

            #region === CLIENT SERVICE DESTROY ===
            {
                // Order: announcer, receiver, sender and messenger first, then zone, session, game
                // and lobby managers, then server info and settings. Each reference is nulled
                // after its m_Dispose.
                if (this.m_AnnouncerListenerMngr != null)
                {
                    this.m_AnnouncerListenerMngr.m_Dispose();
                    this.m_AnnouncerListenerMngr = null;
                }

                if (this.m_ReceiverMngr != null)
                {
                    this.m_ReceiverMngr.m_Dispose();
                    this.m_ReceiverMngr = null;
                }

                if (this.m_SenderMngr != null)
                {
                    this.m_SenderMngr.m_Dispose();
                    this.m_SenderMngr = null;
                }

                if (this.m_Messenger != null)
                {
                    this.m_Messenger.m_Dispose();
                    this.m_Messenger = null;
                }

                if (this.m_ZoneMngr != null)
                {
                    this.m_ZoneMngr.m_Dispose();
                    this.m_ZoneMngr = null;
                }

                if (this.m_SessionMngr != null)
                {
                    this.m_SessionMngr.m_Dispose();
                    this.m_SessionMngr = null;
                }

                if (this.m_GameMngr != null)
                {
                    this.m_GameMngr.m_Dispose();
                    this.m_GameMngr = null;
                }

                if (this.m_LobbyMngr != null)
                {
                    this.m_LobbyMngr.m_Dispose();
                    this.m_LobbyMngr = null;
                }

                if (this.m_ServerInfo != null)
                {
                    this.m_ServerInfo.m_Dispose();
                    this.m_ServerInfo = null;
                }

                if (this.m_Setting != null)
                {
                    this.m_Setting.m_Dispose();
                    this.m_Setting = null;
                }

                // The logger is dropped by nulling the reference only; nothing is called on it.
                if (this.m_Logger != null)
                {
                    /// close logger
                    this.m_Logger = null;
                }
                // IsDisposed reads this flag, and the check at the top of Dispose depends on it.
                this.m_boDisposed = true;
            }
            #endregion

            /// request framework to avoid the finalizer getting executed on a garbage collection caused by 'finalisation'.
            /// because, by now this instance has been already disposed!
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region === IsDisposed ===
        public bool IsDisposed
        {
            get { return this.m_boDisposed; }
        }
        #endregion

        #region === GET PLAYER INSTANCE ===
        /// <summary>
        /// retrieves the side 'player' player instance. use this to get player information
        /// </summary>
        public CPlayer ME
        {
            get { return this.m_pMe; }
        }
        #endregion

        #region === GET ACCESS TO SUB SERVICES === 
        public CAnnouncerListenerMngr AnnouncerListenerMngr { get { return this.m_AnnouncerListenerMngr; } }
        public CSenderMngr            SenderMngr            { get { return this.m_SenderMngr; } }
        public CReceiverMngr          ReceiverMngr          { get { return this.m_ReceiverMngr; } }
        /// <summary>
        /// Unlike the other accessors, this one reads through m_Messenger, so after Dispose it
        /// throws NullReferenceException instead of returning null.
        /// </summary>
        public MessageMngr            MessageMngr           { get { return this.m_Messenger.m_MessageMngr; } }
        public NetLogger              LoggerMngr            { get { return this.m_Logger; } }
        public CLobbyMngr             LobbyMngr             { get { return this.m_LobbyMngr; } }
        public CGameMngr              GameMngr              { get { return this.m_GameMngr; } }
        public CSessionMngr           SessionMngr           { get { return this.m_SessionMngr; } }
        public CZoneMngr              ZoneMngr              { get { return this.m_ZoneMngr; } }
        #endregion

        #region === IsAborting ===
        public bool IsAborting
        {
            get { return this.m_boAborting; }
        }
        #endregion

        #region === START CLIENT SERVICE ===
        /// <summary>
        /// Starts the client service: applies the client configuration and binds a free local end point.
        /// </summary>
        public bool StartClientService(ClientConfig clientConfig)
        {
            // Once started, a further call only logs a warning and returns true; none of the new
            // clientConfig values are applied.
            if (this.m_boClientServiceStarted == true)
            {
                if (LoggerMngr.m_boLoggerEnabled == true)
                {
                    this.m_Logger.InsertMessage("NETLIB|W| StartClientService() | Client service already started!");
                }
                return true;
            }

            #region === PORT ASSIGN ===
            this.m_Setting.m_sIPAddrInString = NetHelper.GetMachineIP(clientConfig.EnableIPv6 ? IPVersion.IPv6 : IPVersion.IPv4);
            this.m_Setting.m_IPAddress       = IPAddress.Parse(this.m_Setting.m_sIPAddrInString);
            this.m_Setting.m_boConfigEnableIPv6        = clientConfig.EnableIPv6;
            this.m_Setting.m_ConnectionType            = clientConfig.ConnectionType;
            this.m_Setting.m_protocol                  = clientConfig.Protocol;
            this.m_Setting.m_NagleAlgorithm            = clientConfig.EnableNagleAlgorithm;
            this.m_Setting.m_nClientPortStartUp        = clientConfig.ClientPortStartUp;
            this.m_Setting.m_ReceiverMode              = clientConfig.ReceiverMode;
            this.m_Setting.m_SenderMode                = clientConfig.SenderMode;
            // True only for Protocol.TCP.
            this.m_Setting.m_boNetworkMessageExchangeIsTCP_UDP = (clientConfig.Protocol == Protocol.TCP);
            // Seeds the static port base that FindAppropriatePort adds to. Being static, it is
            // shared by every LobbyClient in the process.
            NetHelper.m_nLastBindPort                  = clientConfig.ClientPortStartUp;
            #endregion

            #region === IPv6 SUPPORT CHECK ===
            // The OS IPv6 check runs only when the protocol is TCP and IPv6 is enabled. A failure
            // returns before any buffer or socket is set up.
            if (this.m_Setting.m_protocol == Protocol.TCP)
            {
                if (this.m_Setting.m_boConfigEnableIPv6 == true)
                {
                    if (Socket.OSSupportsIPv6 == false)
                    {
                        if (this.m_Logger.m_boLoggerEnabled == true)
                        {
                            this.m_Logger.InsertMessage("E|CLIENT|StartClientService()| O/S does not supports IPv6!");
                            this.m_Logger.InsertMessage("W|CLIENT|StartClientService()| UNABLE TO START CLIENT LOBBY SERVICE!");
                        }
                        return false;
                    }
                }
            }
            #endregion

            #region === MTU ASSIGN ===
            int UDP_HEADER_OH = 20;
            int IPv4_HEADER_OH = 20;
            int IPSec_ESP_TUNNEL_HEADER_OH = 64;
            int IPSec_ESP_TRANSPORT_HEADER_OH = 152;
            // Subtracts 256 bytes of fixed overhead in total, so an MTU of 1500 gives a safe
            // payload of 1244.
            int MSS = this.m_Setting.m_nMTU - (UDP_HEADER_OH + IPv4_HEADER_OH + IPSec_ESP_TUNNEL_HEADER_OH + IPSec_ESP_TRANSPORT_HEADER_OH);

            this.m_SenderMngr.m_Transmitter.m_nSenderSafeMTU   = MSS;
            this.m_SenderMngr.m_Transmitter.m_nMTU_MSS_DEFICIT = IPSec_ESP_TRANSPORT_HEADER_OH;

            // Frequencies below 64 are raised to 64: 20 becomes 64, while 100 stays 100.
            if (this.m_Setting.m_nSendingFrequency < 64)
            {
                this.m_SenderMngr.m_Transmitter.m_nSenderFixedDelay = 64;
            }
            else
            {
                this.m_SenderMngr.m_Transmitter.m_nSenderFixedDelay = this.m_Setting.m_nSendingFrequency;
            }

            // With MTU 1500 and a multiplier of 4 this gives 6000 bytes. These sizes must exist
            // before FindAppropriatePort, which copies them onto the socket.
            ReceiverMngr.m_nSocketBufferSize = (this.m_Setting.m_nMTU * this.m_Setting.m_nMTUSocketBufferMultiplier);
            ReceiverMngr.m_nReceiverBufferSize = (this.m_Setting.m_nMTU * this.m_Setting.m_nMTUReceiverBufferMultiplier);
            ReceiverMngr.m_PacketStore = new StreamPoolQueue(this.m_Setting.m_nMTU, m_Logger);

            this.m_SenderMngr.m_Transmitter.m_nSocketBufferSize = (this.m_Setting.m_nMTU * this.m_Setting.m_nMTUSocketBufferMultiplier);
            // Twice the MTU, so 1500 gives 3000; the overflow buffer is allocated at that same
            // size.
            this.m_SenderMngr.m_Transmitter.m_nMTU_OverHeadSize = this.m_Setting.m_nMTU * 2;
            this.m_SenderMngr.m_pOverHeadedMessageBuffer = new byte[this.m_Setting.m_nMTU * 2];
            #endregion

            #region === SERVICE INIT ONE-BY-ONE ===
            // At this stage only the port search can fail, and its result alone decides the
            // outcome below.
            bool boSysErrorFound = false;
            #region === NETWORK ADAPTERS ===
            /// local end point setup
            if (this.FindAppropriatePort() == false)
            {
                boSysErrorFound = true;
            }
            #endregion

            #endregion

            if (boSysErrorFound == true)
            {
                if (this.m_Logger.m_boLoggerEnabled == true)
                {
                    this.m_Logger.InsertMessage("NETLIB|E| StartClientService() | Unable to initialize client network adapter!");
                    this.m_Logger.InsertMessage("NETLIB|E| StartClientService() | FAILED TO START CLIENT SERVICE!");
                }
                return false;
            }
            else
            {
                if (this.m_Logger.m_boLoggerEnabled == true)
                {
                    this.m_Logger.InsertMessage("NETLIB|M| StartClientService() | CLIENT SERVICE SUCCESSFULLY STARTED!");
                }
                // Becomes true only here, after a socket is bound. A failed start leaves it false,
                // so StartClientService can be tried again.
                this.m_boClientServiceStarted = true; /// client lib has been initialized
                return true;
            }
        }
        #endregion

        #region === FIND_APPROPRIATE_PORT ===
        /// <summary>
        /// Picks a local port in two phases. It trial-binds throwaway TCP sockets until one
        /// succeeds, then replaces any existing m_NetSocket with a new one bound to that endpoint
        /// and applies the Nagle and buffer settings. It returns false if no port in the 255-wide
        /// range binds or if the final bind throws.
        /// </summary>
        public bool FindAppropriatePort()
        {
            bool boPortError = false;
            var ipArr = this.GetLocalMachineIP(IPVersion.IPv4).Split('.');
            int sIPFinalSection = 0;
            for (int i = 0; i < ipArr.Length; i++)
                sIPFinalSection += CommonHelper.StrToInt(ipArr[i]);
            // With base 5000 and sum 371 the candidates run from 5371 to 5625. Each failed bind
            // waits 128 ms, so a complete miss blocks for about 32.6 s.
            for (int port = 0; port < 255; port++)
            {
                /// to avoid multi instance conflicts, client find the own port to use against given server 
                this.m_Setting.m_nPortNumber = NetHelper.m_nLastBindPort + sIPFinalSection + port;
                this.m_Setting.m_localEP = null;
                this.m_Setting.m_ConnectableEP = null;

                System.Net.Sockets.Socket PortTestSocket = null;

                try
                {
                    /// create appropriate local endpoint based on the protocol type
                    this.m_Setting.m_localEP = (this.m_Setting.m_boConfigEnableIPv6 == true)  ?
                                          new IPEndPoint(IPAddress.IPv6Any, this.m_Setting.m_nPortNumber) :
                                          new IPEndPoint(IPAddress.Any, this.m_Setting.m_nPortNumber);

                    /// create a copy of local end point which used in connecting to remote end point
                    this.m_Setting.m_ConnectableEP = this.m_Setting.m_localEP;

                    PortTestSocket = (this.m_Setting.m_boConfigEnableIPv6 == true) ?
                        new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp) :
                        new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // A successful Bind shows the port is free right now. The test socket is
                    // closed just after, and the port is bound again further down.
                    PortTestSocket.Bind(this.m_Setting.m_ConnectableEP);
                }
                catch
                {
                    if (PortTestSocket != null)
                    {
                        PortTestSocket.Close();
                        PortTestSocket = null;
                    }

                    CommonHelper.DoBlockingDelay(128);
                    boPortError = true;

                    /// continue searching for next free local end point
                    continue;
                }

                if (PortTestSocket != null)
                {
                    PortTestSocket.Close();
                    PortTestSocket = null;
                }

                // The winning port becomes the new static base, so the next search in this process
                // starts from it plus the octet sum again, not from the startup port.
                NetHelper.m_nLastBindPort = this.m_Setting.m_nPortNumber;
                CommonHelper.DoBlockingDelay(128);
                // Clearing the flag before the break means the check below fails only when all 255
                // attempts threw.
                boPortError = false;

                break;
            }

            /// cannot find a free local end point to bind to
            if (boPortError == true)
            {
                if (this.m_Logger.m_boLoggerEnabled == true)
                {
                    this.m_Logger.InsertMessage("E|StartClientService()| Unable to initialize client end point adapters!");
                    this.m_Logger.InsertMessage("E|StartClientService()| FAILED TO START CLIENT SERVICE!");
                }
                return false;
            }

            // Any existing socket is torn down step by step, ignoring each step's exception. A 512
            // ms wait follows before the new socket is created.
            if (this.m_Setting.m_NetSocket != null)
            {
                try { this.m_Setting.m_NetSocket.Disconnect(false); } catch { }
                try { this.m_Setting.m_NetSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both); }  catch { }
                try { this.m_Setting.m_NetSocket.Close(1); } catch { }
                try { this.m_Setting.m_NetSocket.Dispose(); } catch { }
                this.m_Setting.m_NetSocket = null;
                CommonHelper.DoBlockingDelay(128 * 4);
            }

            try
            {
                this.m_Setting.m_NetSocket = (this.m_Setting.m_boConfigEnableIPv6 == true) ?
                       new System.Net.Sockets.Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp) :
                            new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Binds the endpoint the test socket just released; if it is taken in between,
                // this throws and the start fails.
                this.m_Setting.m_NetSocket.Bind(this.m_Setting.m_ConnectableEP);
            }
            catch
            {
                if (this.m_Logger.m_boLoggerEnabled == true)
                {
                    this.m_Logger.InsertMessage("E|CLIENT|StartClientService()| Unable to create socket adapters!");
                    this.m_Logger.InsertMessage("E|CLIENT|StartClientService()| FAILED TO START CLIENT SERVICE!");
                }
                return false;
            }

            // NoDelay is the inverse of the Nagle setting, so enabling Nagle leaves NoDelay false.
            this.m_Setting.m_NetSocket.NoDelay = (this.m_Setting.m_NagleAlgorithm == true) ? false : true;
            this.m_Setting.m_NetSocket.SendBufferSize = SenderMngr.m_Transmitter.m_nSocketBufferSize;
            this.m_Setting.m_NetSocket.ReceiveBufferSize = ReceiverMngr.m_nSocketBufferSize;
           
            return true;
        }
        #endregion

        #region === STOP CLIENT SERVICE === 
        /// <summary>
        /// Identical to Dispose(). Afterwards the instance stays aborted and disposed: Update
        /// returns at once, and Join and Leave report FAILED_SERVICE_NOT_STARTED.
        /// </summary>
        public void StopClientService()
        {
            this.Dispose(true);
        }
        #endregion

        #region === IsClientServiceStarted ===
        public bool IsClientServiceStarted
        {
            get { return this.m_boClientServiceStarted; }
        }
        #endregion

        #region === UPDATE ===
        // live update function - this is the heart of the netlib
        /// <summary>
        ///  Hooks all submanagers' registered triggers and continues the main messaging task
        /// </summary>
        public void Update()
        {
            // Stamped before the early returns, so it is refreshed even on calls that do nothing
            // else.
            this.m_nRenewNow = System.Environment.TickCount;

            if (this.m_boDisposed == true || this.m_boAborting == true)
                return;

            if (this.m_boClientServiceStarted == false)
                return;

            #region === PROPER LOGGER OUT ===
            // Queued log lines are flushed only when logging is enabled and at least one is
            // waiting.
            if (this.m_Logger.m_boLoggerEnabled == true)
            {
                if (LoggerMngr.m_LogMessages.Count > 0)
                {
                    /// pass all unpassed messages to the logger consumer who is already registered with the event LoggerMngr.MessageArrived() 
                    LoggerMngr.ClearAll();
                }
            }
            #endregion

            #region === HOOK SUB SERVICES ===
            // The announcer is serviced on every call once the service has started, even while not
            // connected.
            this.m_AnnouncerListenerMngr.m_InitializeReceiverAgents(); /// announcer agent
            this.m_AnnouncerListenerMngr.m_EventReceived();            /// announcer agent
            #endregion

            #region === MESSAGE Sender/Receiver () ===
            // Sender, receiver and messenger run in that order, and only while connected with no
            // SendSysMessage waiting. Otherwise their work waits for a later Update.
            if (this.m_boConnected /// is connect to desired server
                && (this.m_boCriticalSendPending == false))
            {
                this.m_SenderMngr.m_ThreadMain();     /// send messages if any
                this.m_ReceiverMngr.m_ThreadMain();   /// recv messages if any
                this.m_Messenger.m_ThreadMain();      /// extract messages and trigger events
                this.m_CheckClientSpeed();
            }
            #endregion
        }
        #endregion

        #region === SPEED CHECK ===
        /// <summary> 
        /// Marks once per second whether a new check interval has begun
        /// </summary>
        private void m_CheckClientSpeed()
        {
            // For example, with m_nRenewLast at 0 a call at tick 10000 sets the flag and moves
            // m_nRenewLast to 11000. Calls up to tick 11000 clear the flag, and the first call
            // after it sets it again.
            if (this.m_nRenewNow > this.m_nRenewLast)
            {
                this.m_nRenewLast = this.m_nRenewNow + 1000;
                this.m_boMessageAvailableLastCheck = true;

            }
            else this.m_boMessageAvailableLastCheck = false;
        }
        #endregion

        #region === GetLocalMachineIP() ===
        /// <summary>
        /// Gets the local / the network ip which the client is currently connected to
        /// </summary>
        /// <returns>
        ///  Returns a string representation of the ip
        /// </returns>
        ///
        public string GetLocalMachineIP(IPVersion ipv)
        {
            return NetHelper.GetLocalMachineIP(ipv);
        }
        #endregion

        #region === PortOnConnected() ===
        /// <summary>
        /// Gets the port to which the client already connected / is attempting to connect to
        /// </summary>
        public int PortOnConnected()
        {
            // Returns the local port chosen by FindAppropriatePort, or 0 while not connected.
            if (this.m_boConnected == false)
                return 0;

            return this.m_Setting.m_nPortNumber;
        }

        /// <summary>
        /// Static: reports the shared port base, which is the startup port from the last
        /// StartClientService or the last port that bound successfully.
        /// </summary>
        public static int LastPortTried()
        {
            return NetHelper.m_nLastBindPort;
        }
        #endregion

        #region === SendSysMessage ===
        /// <summary>
        /// Queues the data and blocks the calling thread until the first SYSDATA message carrying
        /// data with the same main command and unique ID arrives. Returns null on dispose or abort,
        /// when queueing fails, or after m_nCriticalSendMaxWait ms.
        /// </summary>
        internal Message SendSysMessage(string mainCommand, int uniqueID, byte[] data)
        {
            if (this.m_boDisposed || this.m_boAborting) return null;

            this.m_boCriticalSendPending = true; /// must, since message is been polled from another thread now! this flag will be used on thread's sleep wait!
            // Reserves a pending-list entry before the data is queued.
            this.m_Messenger.m_MessageMngr.m_pendingList.ReserveFreeEntry();
            if (!this.m_SenderMngr._pushData_(data, data.Length, true))
            {
                this.m_boCriticalSendPending = false;
                return null;
            }

            Message pMessage = null;

            var currentTick = System.Environment.TickCount;
            var resendTick = currentTick + 1000;
            // Elapsed time is measured as cur - currentTick. With the 5000 ms floor, the request
            // goes out once and is repeated about four times before giving up.
            for (var cur = currentTick; (cur - currentTick) < m_Setting.m_nCriticalSendMaxWait; cur = System.Environment.TickCount)
            {
                if (m_boDisposed || m_boAborting)
                {
                    m_boCriticalSendPending = false;
                    return null;
                }

                if (cur > resendTick) { resendTick = cur + 1000; this.m_SenderMngr._pushData_(data, data.Length, true); } /// sent again each second until answered: the server answers a repeated request with its last reply
                m_ReceiverMngr.m_ThreadMain(); /// since send task already performed above (_pushData_()), recv can run even on the same thread

                // Drains everything the pending list yields; messages that are not the wanted
                // reply are popped and not returned from here.
                while (this.m_Messenger.m_MessageMngr.m_pendingList.CopyOut())
                {
                    pMessage = this.m_Messenger.m_MessageMngr.m_pendingList.PopHead();
                    if (pMessage == null)
                        break;

                    if (pMessage.MessageType == EVLETIX.Net.Enum.MessageType.SYSDATA)
                    {
                        if ((pMessage.HasData) 
                            && (pMessage.RecvINF_MainCommand == mainCommand) 
                            && (pMessage.RecvINF_SenderUniqueId == uniqueID))
                        {
                            m_boCriticalSendPending = false;
                            return pMessage;
                        }
                    }
                }
            }

            // On timeout the flag is cleared, so Update resumes pumping on its next call.
            m_boCriticalSendPending = false;
            return null;
        }
        #endregion
    }
}
