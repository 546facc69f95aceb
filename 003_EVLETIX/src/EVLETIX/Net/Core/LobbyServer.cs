/*
 * Hosts a lobby server. The constructor copies an SNetSetting into a _Z_ServerConfig, builds the
 * manager objects (each is handed this instance) and preallocates the game table.
 * StartLobbyService then applies a ServerConfig, sizes buffers from the MTU and validates the
 * caster choice before hosting begins. Each Update call refreshes a once-a-second flag. Once
 * isServicing is true, Update also drives the announcer, receiver, record manager, game sessions
 * and sender in that order. Dispose, also reached through StopLobbyService, raises isAborting,
 * cleans up and nulls the managers, after which Update does nothing.
 */
using System;
using System.Net;
using System.Text;
using System.Resources;
using System.Runtime.InteropServices;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Owns every manager and shared flag. The managers receive this instance in their
    /// constructors. Public properties expose the managers, and several internal properties return
    /// the same objects under other names.
    /// </summary>
    public class LobbyServer : IDisposable
    {
        internal _Z_ServerConfig serverSettings;  
        internal _Z_Lobby lobby;
        /// <summary>
        /// Null when MaxNumberOfGames is zero or less. Update skips individual entries that are
        /// null.
        /// </summary>
        internal SGame[] games;
        internal SAcceptorMngr acceptorMngr;
        internal SAnnouncerListenerMngr announcerListenerMngr; 
        internal SSenderMngr senderMngr;
        internal _Z_SReceiver receiver;
        internal _Z_SMessenger messenger;
        internal DownloadMngr downloadMngr;
        internal _Z_SRecordMngr recordMngr;
        internal SListMmngr listMngr;
        internal NetLogger netLogger;

        public string ServerName;
        internal bool isServicing;
        internal bool isAborting;
        internal bool isDisposed;
        /// <summary>
        /// Environment.TickCount, captured on each Update call that gets past the disposed and
        /// aborting checks.
        /// </summary>
        internal int currentTick;
        internal bool isInitialized;
        internal bool isAvailable;
        internal int reservedSize = 64;
        /// <summary>
        /// Starts at 0, so the first Update with a positive tick count reports a second elapsed.
        /// </summary>
        internal int nextSecondTick = 0;
        /// <summary>
        /// Set true on an Update call once at least 1000 ms have passed since the last boundary,
        /// and false on every other call.
        /// </summary>
        internal bool secondElapsed = false;

        /// <summary>
        /// Last UID handed out; the first call to _Z_GetNewPlayerUID returns 1.
        /// </summary>
        private uint lastPlayerUID = 0;

        // The same objects and flags under the names the other server files use
        internal NetLogger ZU000000030 { get { return netLogger; } }
        internal NetLogger _Z_General { get { return netLogger; } }
        internal NetLogger DebugLog { get { return netLogger; } }
        internal NetLogger SecNetEventWriter { get { return netLogger; } }
        internal NetLogger _ServerLogger { get { return netLogger; } }
        internal NetLogger debugger { get { return netLogger; } }
        /// <summary>
        /// Returned by ref, so an assignment through Config, Settings, settings or InitedData
        /// writes into serverSettings itself.
        /// </summary>
        internal ref _Z_ServerConfig Config { get { return ref serverSettings; } }
        internal ref _Z_ServerConfig Settings { get { return ref serverSettings; } }
        internal ref _Z_ServerConfig settings { get { return ref serverSettings; } }
        internal ref _Z_ServerConfig InitedData { get { return ref serverSettings; } }
        internal _Z_Lobby ZU000000099 { get { return lobby; } }
        internal _Z_Lobby _Z_Lobby { get { return lobby; } }
        internal _Z_Lobby Lobby { get { return lobby; } }
        internal _Z_Lobby playerMngr { get { return lobby; } }
        internal SSenderMngr ZU000000062 { get { return senderMngr; } }
        internal SSenderMngr Sender { get { return senderMngr; } }
        internal _Z_SMessenger ZU000000064 { get { return messenger; } }
        internal _Z_SMessenger Messenger { get { return messenger; } }
        internal _Z_SMessenger messageMngr { get { return messenger; } }
        internal _Z_SMessenger ProcMsgMngr { get { return messenger; } }
        internal _Z_SMessenger GarbageMonitor { get { return messenger; } }
        internal _Z_SReceiver ZU000000034 { get { return receiver; } }
        internal _Z_SReceiver Receiver { get { return receiver; } }
        internal _Z_SReceiver CallerMngr { get { return receiver; } }
        internal SAnnouncerListenerMngr ZU000000103 { get { return announcerListenerMngr; } }
        internal SAnnouncerListenerMngr announcer { get { return announcerListenerMngr; } }
        internal bool IsRunning { get { return isServicing; } }
        internal bool ZU000000038 { get { return isAborting; } }
        internal bool isShutdown { get { return isAborting; } }
        internal bool IsShuttingDown { get { return isAborting; } }
        /// <summary>
        /// Reads true only while isAvailable is false; the constructor sets isAvailable to true.
        /// </summary>
        internal bool IsResetting { get { return !isAvailable; } }
        internal bool IsAdvancedProduct { get { return isInitialized; } }
        /// <summary>
        /// Becomes true as soon as Dispose starts, because isAborting is raised first, and stays
        /// true afterwards.
        /// </summary>
        internal bool NetworkOperationDisabled { get { return isAborting || isDisposed; } }
        /// <summary>
        /// Set once the counter first passes 9999999. From then on, every UID request searches for
        /// an unused value instead of counting up.
        /// </summary>
        private bool playerUIDWrapped = false; 

        /// <summary>
        /// SendingFrequency must be nonzero and both key strings non-null, otherwise the division
        /// or ToCharArray throws. A default SNetSetting that skipped SetDefault would fail here.
        /// </summary>
        public LobbyServer(SNetSetting netSetting)
        {

            serverSettings = new _Z_ServerConfig();

            serverSettings.ZU000000082 = netSetting.Frequencies.SendingFrequency;
            // Integer interval: a frequency of 200 gives 1000 / 200 = 5, and remainders are
            // dropped, so 300 gives 3.
            serverSettings.ZU000000083 = 1000 / netSetting.Frequencies.SendingFrequency;

            serverSettings.ZU000000551 = netSetting.Intervals.MaxPlayerIdleTime;
            serverSettings.ZU000000552 = netSetting.Intervals.PlayerRemovalCountDown;
            serverSettings.ZU000000553 = netSetting.Intervals.SelectPollReadWait;

            serverSettings.ZU000000076 = (int)netSetting.MTU.MTU;
            serverSettings.ZU000000077 = netSetting.MTU.MTU_SocketBufferMultiplier;
            serverSettings.ZU000000078 = netSetting.MTU.MTU_ReceiverBufferMultiplier;

            serverSettings.ZU000000521 = netSetting.Thresholds.ConnQueTblSize;
            serverSettings.ZU000000079 = netSetting.Thresholds.SendQueTblSize;
            serverSettings.ZU000000080 = netSetting.Thresholds.ReceivedQueTblSize;
            serverSettings.ZU000000081 = netSetting.Thresholds.MessageQueTblSize;
            serverSettings.ZU000000554 = netSetting.Thresholds.MaxNumberOfGames;
            serverSettings.ZU000000555 = netSetting.Thresholds.MaxConcurrentAsyncSend;

            serverSettings.ZU000000556 = netSetting.FailsAlerts.MaxMassesReceiverFailsCount;
            serverSettings.ZU000000557 = netSetting.FailsAlerts.MaxPlayerSenderFailsCount;
            serverSettings.ZU000000558 = netSetting.FailsAlerts.MaxPlayerReceiverFailsCount;
            serverSettings.ZU000000559 = netSetting.FailsAlerts.MaxPlayerMessengerFailsCount;

            serverSettings.ZU000000519 = netSetting.TableSizeAlerts.MaxSenderTableSizeOverrunAlert;
            serverSettings.ZU000000560 = netSetting.TableSizeAlerts.MaxReceiverTableSizeOverrunAlert;
            serverSettings.ZU000000561 = netSetting.TableSizeAlerts.MaxMessageTableSizeOverrunAlert; 
            serverSettings.ZU000000562 = netSetting.LoggerDebugger.EnableNetLogger;
            serverSettings.ZU000000092 = netSetting.LoggerDebugger.ShowReceivePacketInfo;
            serverSettings.ZU000000091 = netSetting.LoggerDebugger.ShowSendPacketInfo;

            serverSettings.ZU000000563 = netSetting.Keys.DataEncryptionKey;
            serverSettings.ZU000000564 = netSetting.Keys.DataEncryptionIV;
            // The key and IV are kept both as strings and as their UTF-8 bytes.
            serverSettings.ZU000000565 = Encoding.UTF8.GetBytes(serverSettings.ZU000000563.ToCharArray());
            serverSettings.ZU000000566 = Encoding.UTF8.GetBytes(serverSettings.ZU000000564.ToCharArray());
             
            // Every manager is built before netLogger is assigned, so the logger is still null
            // while these constructors run.
            lobby = new _Z_Lobby(this);
            acceptorMngr = new SAcceptorMngr(this);
            announcerListenerMngr = new SAnnouncerListenerMngr(this);
            senderMngr = new SSenderMngr(this);
            receiver = new _Z_SReceiver(this);
            messenger = new _Z_SMessenger(this); 
            downloadMngr = new DownloadMngr(this);
            listMngr = new SListMmngr(this);
            recordMngr = new _Z_SRecordMngr(this);
            netLogger = new NetLogger();
            netLogger.ZU000000027 = serverSettings.ZU000000562;
            
            isInitialized = true;
            
            // With MaxNumberOfGames of 3 this creates games numbered 1 to 3, named "Game 1" to
            // "Game 3". Each also records its array index, 0 to 2, in ZU000000574.
            if (serverSettings.ZU000000554 > 0)
            {
                games = new SGame[serverSettings.ZU000000554];
                for (int I = 0; I < games.Length; I++)
                {
                    games[I] = new SGame(this);
                    games[I].ZU000000067 = (uint)(I + 1);
                    games[I].mGameName = "Game " + games[I].ZU000000067.ToString();
                    games[I].ZU000000574 = I;
                }  
            }    
             
            isServicing = false;
            isAborting = false;
            isDisposed = false;
            isInitialized = true;
            isAvailable = true;
            ServerName = "Server";
        } 

        /// <summary>
        /// Falls back to the same Dispose(true) path when the object was never disposed. A disposed
        /// instance has already called GC.SuppressFinalize.
        /// </summary>
        ~LobbyServer()
        {
            if(!isDisposed)
            {
                Dispose(true);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing when pDisposing is false or the server is already disposed. Otherwise it
        /// raises isAborting first so Update returns early. It then cleans and nulls, in order, the
        /// games, announcer, acceptor, receiver, sender, messenger, lobby, download and record
        /// managers. listMngr and netLogger are left in place, so LoggerMngr still returns the
        /// logger afterwards.
        /// </summary>
        protected virtual void Dispose(bool pDisposing)
        {
            if (!pDisposing)return;
            if(isDisposed)return;
            isAborting = true; 
            if (games != null)
            {
                for (int I = 0; I < games.Length; I++)
                {
                    games[I]._Z_CleanUp(); 
                    games[I] = null;
                }       
                games = null;
            }
            if (announcerListenerMngr != null)
            {
                announcerListenerMngr._Z_CleanUp();
                announcerListenerMngr = null;
            } 
            if (acceptorMngr != null)
            {
                acceptorMngr.Dispose();
                acceptorMngr = null;
            }
            if (receiver != null)
            {
                receiver._Z_CleanUp();
                receiver = null;
            } 
            if (senderMngr != null)
            {
                senderMngr._Z_CleanUp();
                senderMngr = null;
            }
            if (messenger != null)
            {
                messenger._Z_CleanUp();
                messenger = null;
            }  
            if (lobby != null)
            {
                lobby._Z_CleanUp();
                lobby = null;
            }
            if (downloadMngr != null)
            {
                downloadMngr._Z_CleanUp();
                downloadMngr = null;
            }
            if (recordMngr != null)
            {
                recordMngr._Z_CleanUp();
                recordMngr = null;
            } 
            // Set only after every manager has been released, so later calls and the finalizer
            // skip the teardown.
            isDisposed = true;
            GC.SuppressFinalize(this);
            GC.Collect();
        }

        public bool IsDisposed
        {
            get
            {
                return isDisposed;
            }
        }

        /// <summary>
        /// Delegates to NetHelper.GetLocalIP for the requested IP version.
        /// </summary>
        public string GetMachineLocalIP(IPVersion ipv)
        {
            return NetHelper.GetLocalIP(ipv);
        }
    
        /// <summary>
        /// The one-second flag is updated even when not servicing; the method returns before any
        /// manager work unless isServicing is true.
        /// </summary>
        public void Update()
        {
            if (isDisposed) return;
            if (isAborting) return;
            currentTick = Environment.TickCount;
            // Example: at tick 5000 with nextSecondTick 0, the flag is set and the next boundary
            // becomes 6000. A call at 5500 clears the flag, and the first call after 6000 sets it
            // again.
            if (currentTick > nextSecondTick)
            {
                nextSecondTick = currentTick + 1000;
                secondElapsed = true; 
            }
            else
            {
                secondElapsed = false;
            }
            if (!isServicing) return;
            
            // While logging is enabled, any queued log messages are cleared on every servicing
            // tick.
            if (LoggerMngr.ZU000000027 && LoggerMngr._messages.Count > 0)
            {
                LoggerMngr.ClearAll();
            } 

            // Incoming data is received before the record manager adds, updates and removes
            // players. Games are swept next, and the sender runs last in the tick.
            announcerListenerMngr.Update();
            receiver._Z_Update();
            recordMngr._Z_DoPlayerAdder();
            recordMngr._Z_DoPlayerUpdater();
            recordMngr._Z_DoPlayerRemover();

            if (serverSettings.ZU000000554 > 0)
            {
                int I;
                SGame game;
                SGameSession session;
                for (int J = 0; J < games.Length; J++)
                {   
                    game = games[J];
                    if(game == null)
                    {
                        continue;
                    }
                    // Walks each game's session list backward from the stored count, so RemoveAt
                    // on a null entry does not shift entries not yet visited. After a removal, the
                    // stored count is reset to the list's new size.
                    I = game.ZU000000101.ZU000000318 - 1;
                    while(I > -1)
                    {
                        session = game.ZU000000101.fSessionList[I];
                        if (session == null)
                        {
                            game.ZU000000101.fSessionList.RemoveAt(I);
                            game.ZU000000101.ZU000000318 = game.ZU000000101.fSessionList.Count;
                            I--;
                            continue;
                        }
                        // A session whose ZU000000318 reads 0 is closed by its ZU000000179 value;
                        // the walk then continues to lower indices.
                        if (session.ZU000000318 == 0)
                        {
                            game.ZU000000101.CloseSession(session.ZU000000179);
                        }
                        I--;
                    }                
                }                
            }          
           
            senderMngr._Z_Update();
        }


        /// <summary>
        /// Adds an inbound allow rule with edge traversal for one application path to the Windows
        /// Firewall policy. The rule and policy COM objects are created from the CLSIDs passed in.
        /// Returns 0 and logs a message when creation, the rule scan or the add throws. Returns 2
        /// when an existing rule already names the same application path, and 1 when the new rule
        /// is added.
        /// </summary>
        public int AppEdgeTraversalRegistration(string appFullPathName, string appDescription, string appName, string appGroup, Guid ruleGuid, Guid policyGuid)
        {
          NetFwTypeLib.INetFwPolicy2 iNetFwPolicy2 = null;
          NetFwTypeLib.INetFwRule iNetFwRule = null;
          bool flag = false;
          try
          {
            iNetFwRule = (NetFwTypeLib.INetFwRule) Activator.CreateInstance(Type.GetTypeFromCLSID(ruleGuid));
            iNetFwRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            iNetFwRule.ApplicationName = appFullPathName;
            iNetFwRule.Description = appDescription;
            iNetFwRule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            iNetFwRule.EdgeTraversal = true;
            iNetFwRule.Enabled = true;
            iNetFwRule.Grouping = appGroup;
            iNetFwRule.Name = appName;
            iNetFwRule.Protocol = 6;
            iNetFwPolicy2 = (NetFwTypeLib.INetFwPolicy2) Activator.CreateInstance(Type.GetTypeFromCLSID(policyGuid));
            // The duplicate check compares only ApplicationName, so a rule for the same path with
            // a different name or direction still counts as existing.
            foreach(NetFwTypeLib.INetFwRule rule in iNetFwPolicy2.Rules)
            {
              if(rule.ApplicationName == appFullPathName)
              {
                  flag = true;
                  break;
              }
            }
          }
          catch
          {
            netLogger.InsertMessage("AppEdgeTraversalRegistration(...) | Cannot initialize edge traversal object for registration to some reason!");
            return 0;
          }
          if(flag)
              return 2;
          try
          {
            iNetFwPolicy2.Rules.Add(iNetFwRule);
          }
          catch
          {
              netLogger.InsertMessage("AppEdgeTraversalRegistration(...) | Cannot register rule for edge traversal to some reason!");
              return 0;
          }
          return 1;
        }

        /// <summary>
        /// Copies the ServerConfig into the settings, sizes the sender and receiver buffers, and
        /// validates caster type and group before starting to host. Returns false on a rejected
        /// combination; the settings written before the check stay as written.
        /// </summary>
        public bool StartLobbyService(ServerConfig serverConfig)
        {
            serverSettings.ZU000000545 = serverConfig.ApplicationName;
            serverSettings.ZU000000049 = serverConfig.LobbyName;
            serverSettings.ZU000000029 = serverConfig.ConnectionType;
            serverSettings.ZU000000113 = serverConfig.EnableNagleAlgorithm;
            serverSettings.ZU000000031 = serverConfig.EnableIPv6;
            serverSettings.ZU000000112 = Protocol.TCP;
            serverSettings.ZU000000119 = serverConfig.IPAddress;
            serverSettings.ZU000000532 = serverConfig.ListenerPortStarting;
            serverSettings.ZU000000578 = serverConfig.EnableNatTraversal;
            serverSettings.ZU000000579 = serverConfig.CasterType;
            serverSettings.Port = serverConfig.CasterPort;
            serverSettings.ZU000000542 = serverConfig.CasterGroup;
            serverSettings.ZU000000523 = serverConfig.AcceptorMode;
            serverSettings.ZU000000115 = serverConfig.ReceiverMode;
            serverSettings.ZU000000116 = serverConfig.SenderMode;
            serverSettings.ZU000000580 = serverConfig.SenderMode == SenderMode.Synchronous ? false : true;

            acceptorMngr.ZU000000523 = serverConfig.AcceptorMode;
            senderMngr.ZU000000116 = serverConfig.SenderMode;
            receiver.ZU000000115 = serverConfig.ReceiverMode;

            // When the port is not fixed, the starting port is replaced by NetHelper.GetFreePort's
            // result for ListenerPortCount ports beginning at ListenerPortStarting.
            if(!serverConfig.ListenerPortIsFixed)
            {
                serverSettings.ZU000000532 = NetHelper.GetFreePort(serverConfig.ListenerPortStarting, serverConfig.ListenerPortCount); 
            }

            // The fixed reservations add up to 20 + 20 + 64 + 152 = 256 bytes, so an MTU value of
            // 1500 leaves a remaining budget of 1244.
            int B_left = 20;
            int B_right = 20;
            int B_send = 64;
            int B_recv = 44 + 108;

            int B_remaining = serverSettings.ZU000000076 - (B_left + B_right + B_send + B_recv);
            senderMngr.ZU000000063.ZU000000120 = B_remaining;
            senderMngr.ZU000000063.ZU000000121 = B_recv;
            // Floor of 16: a SendingFrequency of 10 stores 16, while the default 200 is kept.
            if (serverSettings.ZU000000082 < 16)
            {
                senderMngr.ZU000000063.ZU000000122 = 16;
            }
            else
            {
                senderMngr.ZU000000063.ZU000000122 = serverSettings.ZU000000082;
            }
            ReceiverMngr.pollTimeout = serverSettings.ZU000000553;  
            // Buffer sizes scale with the MTU value. 1500 with the default multipliers 16 and 4
            // gives 24000 for the socket buffer and 6000 for the receiver buffer. The sender's
            // ZU000000125 is twice the MTU, 3000.
            ReceiverMngr.ZU000000035 = serverSettings.ZU000000076 * serverSettings.ZU000000077;
            ReceiverMngr.ZU000000123 = serverSettings.ZU000000076 * serverSettings.ZU000000078;

            senderMngr.ZU000000063.ZU000000035 = serverSettings.ZU000000076 * serverSettings.ZU000000077;
            senderMngr.ZU000000063.ZU000000125 = serverSettings.ZU000000076 * 2;
            // Multicast is used only for CasterType.Multicast; every other caster type turns it
            // off.
            announcerListenerMngr._useMulticast = serverConfig.CasterType == CasterType.Multicast ? true : false;

            // IPv6 rejects Broadcast outright. It then rejects any group equal to BROADCAST,
            // IPv4_WORKGROUP or one of the listed IPv4 groups; any other group passes.
            if (serverConfig.EnableIPv6)
            {
                if(serverConfig.CasterType == CasterType.Broadcast)
                {
                    if(netLogger.ZU000000027)
                    {
                        netLogger.InsertMessage("LobbyMngr.StartLobbyService() | Broadcast is not supported in IPv6 use Multicast instead, INVALID PARAMETER FOUND!");
                    }
                    return false;
                }
                if (!(serverSettings.ZU000000542 != CasterGroup.BROADCAST && serverSettings.ZU000000542 != CasterGroup.IPv4_EIGRP && serverSettings.ZU000000542 != CasterGroup.IPv4_IGMP &&
                    serverSettings.ZU000000542 != CasterGroup.IPv4_OSPF && serverSettings.ZU000000542 != CasterGroup.IPv4_OSPF_ROUTER && serverSettings.ZU000000542 != CasterGroup.IPv4_RIPV2 &&
                    serverSettings.ZU000000542 != CasterGroup.IPv4_ROUTER && serverSettings.ZU000000542 != CasterGroup.IPv4_VRRP) || serverSettings.ZU000000542 == CasterGroup.IPv4_WORKGROUP)
                {
                    if(netLogger.ZU000000027)
                    {
                        netLogger.InsertMessage("LobbyMngr.StartLobbyService() | IPv6 with Multicast should be using one of MulticastGroup.IPv6_XXXXX CasterGroupIP, INVALID PARAMETER FOUND!");
                    }
                    return false;
                }
            }
            else
            {
                // With IPv4, Broadcast requires the BROADCAST group. Any other caster type is
                // rejected for BROADCAST, IPv6_WORKGROUPSITE or the listed IPv6 groups. The
                // ServerConfig defaults, Multicast with IPv4_WORKGROUP, pass this branch.
                if (serverConfig.CasterType == CasterType.Broadcast)
                {

                    if(serverConfig.CasterGroup != CasterGroup.BROADCAST)
                    {
                        if (netLogger.ZU000000027)
                        {
                            netLogger.InsertMessage("LobbyMngr.StartLobbyService() | Broadcast CasterType should be using only BROADCAST CasterGroupIP! INVALID PARAMETER FOUND!");
                        }
                        return false;
                    }
                }
                else
                {
                    if (!(serverSettings.ZU000000542 != CasterGroup.BROADCAST && serverSettings.ZU000000542 != CasterGroup.IPv6_DHCP && serverSettings.ZU000000542 != CasterGroup.IPv6_NIS &&
                    serverSettings.ZU000000542 != CasterGroup.IPv6_ROUTER && serverSettings.ZU000000542 != CasterGroup.IPv6_WORKGROUPSEGMENT) || serverSettings.ZU000000542 == CasterGroup.IPv6_WORKGROUPSITE)
                    {
                        if (netLogger.ZU000000027)
                        {
                            netLogger.InsertMessage("LobbyMngr.StartLobbyService() | IPv4 with Multicast should be using one of MulticastGroup.IPv4_XXXXX CasterGroupIP! INVALID PARAMETER FOUND!");
                        }
                        return false;
                    }
                }
            }
            // The lobby starts hosting, and its result becomes this method's result.
            return lobby._Z_StartHosting(); 
        }

        /// <summary>
        /// Stopping disposes the whole server and nulls its managers, so serving again needs a new
        /// LobbyServer.
        /// </summary>
        public void StopLobbyService()
        {
            Dispose(true);
        }

        //Property
        public NetLogger LoggerMngr
        {
            get
            {
                return netLogger;
            }
        }
   
        public bool IsLobbyServicing
        {
            get
            {
                return isServicing;
            }
        }

        public bool IsAborting
        {
            get
            {
                return isAborting;
            }
        }

        /// <summary>
        /// Reads through lobby, so after Dispose has nulled lobby this getter throws.
        /// </summary>
        public SLobbyMngr LobbyMngr
        {
            get
            {
                return lobby.ZU000000450;
            }
        }

        public SGame[] GAMES
        {
            get
            {
                return games;
            }
        }

        public SAcceptorMngr AcceptorMngr
        {
            get
            {
                return acceptorMngr;
            }
        }

        public SAnnouncerListenerMngr AnnouncerListenerMngr
        {
            get
            {
                return announcerListenerMngr;
            }
        }

        public SSenderMngr SenderMngr
        {
            get
            {
                return senderMngr;
            }
        }
        /// <summary>
        /// The receiver manager that StartLobbyService configures with the poll timeout and buffer
        /// sizes; it is reached through receiver, which Dispose nulls.
        /// </summary>
        public SReceiverMngr ReceiverMngr
        {
            get
            {
                return receiver.receiverMngr;
            }
        }
        public MessageMngr MessageMngr
        {
            get
            {
                return messenger.ZU000000135;
            }
        }
        public DownloadMngr DownloadMngr
        {
            get
            {
                return downloadMngr;
            }
        }
        public SListMmngr ListMngr
        {
            get
            {
                return listMngr;
            }
        }

        /// <summary>
        /// Wraps the text in a SYSDATA MessageState, carried in the playerName field with
        /// ZU000000270 set to 999, and hands it straight to the message manager.
        /// </summary>
        internal void SendSystemMessage(string message)
        {
            MessageState packetData = new MessageState();
            packetData.ZU000000262 = MessageType.SYSDATA;
            packetData.ZU000000270 = 999;
            packetData.ZU000000284.playerName = message;
            MessageMngr.ProcessMessage(packetData);
        } 

        //Helper
        internal uint _Z_GetNewPlayerUID()
        {
            // Counts up from 1 until the counter passes 9999999. After that, on every call, it
            // restarts at 1 and returns the first value up to 999999 that no lobby entry's
            // ZU000000180 holds, or 0 when all are taken. For example, if 1 and 2 are in use, the
            // result is 3.
            lastPlayerUID++;
            if(playerUIDWrapped || lastPlayerUID > 9999999)
            {
                if(!playerUIDWrapped)
                {
                    playerUIDWrapped = true;
                }
                lastPlayerUID = 0;
                bool exist = false;
                while(true)
                {
                    lastPlayerUID++;
                    if(lastPlayerUID > 999999)return 0;
                    exist = false;

                    for (int I = 0; I < lobby.ZU000000450.ZU000000318; I++)
                    {
                        // An entry that throws while being read, such as a null slot, is skipped
                        // and does not mark the value as used.
                        try
                        {
                            if (lobby.ZU000000450.ZU000000319[I].ZU000000098.ZU000000180 == lastPlayerUID)
                            {
                                exist = true;
                                break;
                            }
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    if(!exist)
                    {
                        break;
                    }
                }
            }
            return lastPlayerUID;
        } 
    }
}

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// The default SendingFrequency of 200 becomes 1000 / 200 = 5 in the LobbyServer constructor.
    /// </summary>
    public struct SFrequencies
    {
        public int SendingFrequency;
        public int IdlePlayerChecking;

        internal void _Z_SetDefault()
        {
            SendingFrequency = 200;
            IdlePlayerChecking = 0;
        }
    }

    /// <summary>
    /// SelectPollReadWait becomes the receiver manager's pollTimeout in StartLobbyService; the
    /// other two values are copied into the server settings by the constructor.
    /// </summary>
    public struct SIntervals
    {
        public int SelectPollReadWait;
        public int PlayerRemovalCountDown;
        public int MaxPlayerIdleTime;

        internal void _Z_SetDefault()
        {
            SelectPollReadWait = 20000;
            PlayerRemovalCountDown = 5000;
            MaxPlayerIdleTime = 0;
        }
    }

    /// <summary>
    /// MaxNumberOfGames sets the length of the game table; the default of 1 yields a single game
    /// named "Game 1".
    /// </summary>
    public struct SThresholds
    {
        public int ConnQueTblSize;
        public int SendQueTblSize;
        public int ReceivedQueTblSize;
        public int MessageQueTblSize;
        public int MaxNumberOfGames;
        public int MaxConcurrentAsyncSend;

        internal void _Z_SetDefault()
        {
            MaxNumberOfGames = 1;
            ConnQueTblSize = 16;
            SendQueTblSize = 96;
            MessageQueTblSize = 64;
            ReceivedQueTblSize = 32;
            MaxConcurrentAsyncSend = 0;
        }
    }

    public struct STableSizeOverrunAlert
    {
        public int MaxAcceptorTableSizeOverrunAlert;
        public int MaxSenderTableSizeOverrunAlert;
        public int MaxReceiverTableSizeOverrunAlert;
        public int MaxMessageTableSizeOverrunAlert;

        internal void _Z_SetDefault()
        {
            MaxAcceptorTableSizeOverrunAlert = 32;
            MaxSenderTableSizeOverrunAlert = 256;
            MaxReceiverTableSizeOverrunAlert = 64;
            MaxMessageTableSizeOverrunAlert = 64;
        }
    }

    /// <summary>
    /// Fail-count limits that the LobbyServer constructor copies into the server settings.
    /// </summary>
    public struct SMaximumFailsAlert
    {
        public int MaxPlayerSenderFailsCount;
        public int MaxPlayerReceiverFailsCount;
        public int MaxPlayerMessengerFailsCount;
        public int MaxMassesReceiverFailsCount;

        internal void _Z_SetDefault()
        {
            MaxMassesReceiverFailsCount = 16;
            MaxPlayerSenderFailsCount = 6;
            MaxPlayerReceiverFailsCount = 8;
            MaxPlayerMessengerFailsCount = 16;
        }
    }

    /// <summary>
    /// EnableNetLogger also sets the logger's ZU000000027 flag. That flag gates the validation
    /// messages in StartLobbyService and the log clearing in Update.
    /// </summary>
    public struct SLogger
    {
        public bool EnableNetLogger;
        public bool ShowReceivePacketInfo;
        public bool ShowSendPacketInfo;

        internal void _Z_SetDefault()
        {
            EnableNetLogger = true;
            ShowReceivePacketInfo = false;
            ShowSendPacketInfo = false;
        }
    }

    /// <summary>
    /// Both strings must be non-null when the LobbyServer constructor runs, since it converts them
    /// to UTF-8 bytes.
    /// </summary>
    public struct SKeys
    {
        public string DataEncryptionKey;
        public string DataEncryptionIV;

        internal void _Z_SetDefault()
        {
            DataEncryptionKey = "Key";
            DataEncryptionIV = "Vector";
        }
    }

    /// <summary>
    /// The two multipliers scale the MTU value into the socket and receiver buffer sizes in
    /// StartLobbyService.
    /// </summary>
    public struct MTUSetting
    {
        public MTU MTU;
        public int MTU_SocketBufferMultiplier;
        public int MTU_ReceiverBufferMultiplier;

        internal void _Z_SetDefault()
        {
            MTU = MTU.Ethernet_1500MTU;
            MTU_SocketBufferMultiplier = 16;
            MTU_ReceiverBufferMultiplier = 4;
        }
    }

    /// <summary>
    /// A default-constructed value has a zero frequency and null keys, which the LobbyServer
    /// constructor cannot accept. Call SetDefault first, or set those fields.
    /// </summary>
    public struct SNetSetting
    {
        public SFrequencies Frequencies;
        public SIntervals Intervals;
        public SThresholds Thresholds;
        public MTUSetting MTU;
        public STableSizeOverrunAlert TableSizeAlerts;
        public SMaximumFailsAlert FailsAlerts;
        public SLogger LoggerDebugger;
        public SKeys Keys;
        public void SetDefault()
        {
            Thresholds._Z_SetDefault();
            Frequencies._Z_SetDefault();
            Intervals._Z_SetDefault();
            TableSizeAlerts._Z_SetDefault();
            FailsAlerts._Z_SetDefault();
            LoggerDebugger._Z_SetDefault();
            Keys._Z_SetDefault();
            MTU._Z_SetDefault();
        }
    }

    /// <summary>
    /// Read by StartLobbyService, which copies the address, ports, caster, modes and the Nagle and
    /// IPv6 switches into the settings. That method always stores Protocol.TCP, whatever this
    /// struct's Protocol holds.
    /// </summary>
    public struct ServerConfig
    {
        public string ApplicationName;
        public string LobbyName;
        public int MaxGames;
        public ConnectionType ConnectionType;
        public bool EnableNagleAlgorithm;
        public bool EnableIPv6;
        public Protocol Protocol;
        public string IPAddress;
        public bool EnableNatTraversal;
        public int ListenerPortStarting;
        public int ListenerPortCount;
        public bool ListenerPortIsFixed;
        public CasterType CasterType;
        public int CasterPort;
        public CasterGroup CasterGroup;
        public SAcceptorMode AcceptorMode;
        public SenderMode SenderMode;
        public SReceiverMode ReceiverMode;

        /// <summary>
        /// These defaults pass StartLobbyService validation as IPv4 multicast with IPv4_WORKGROUP.
        /// Because the port is not fixed, they search 128 ports from 60055 for a free listener
        /// port.
        /// </summary>
        public void SetDefault()
        {
            ApplicationName = "FENREVIA-Communicator";
            LobbyName = "Sample Lobby";
            MaxGames = 0;
            ConnectionType = ConnectionType.Local;
            EnableNagleAlgorithm = true;
            EnableIPv6 = false;
            IPAddress = "";
            ListenerPortStarting = 60055;
            ListenerPortCount = 128;
            ListenerPortIsFixed = false; 
            EnableNatTraversal = true;
            CasterPort = 60057;
            CasterType = CasterType.Multicast;
            CasterGroup = CasterGroup.IPv4_WORKGROUP;
            AcceptorMode = SAcceptorMode.AsyncIOCP;
            SenderMode = SenderMode.AsyncOVERLAPPED;
            ReceiverMode = SReceiverMode.TcpThreadPollOVERLAPPED;

        }
    }
}

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// All five methods have empty bodies, so calling them has no effect.
    /// </summary>
    public class GameLogic
    {
        public void Initialize()
        {

        }
        public void Start()
        {
        }
        public void Update()
        {
        }
        public void Close()
        {

        }
        public void Dispose()
        {

        }
    }
}
