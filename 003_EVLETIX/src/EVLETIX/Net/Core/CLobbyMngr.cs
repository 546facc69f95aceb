/*
 * Runs a client's lobby connection. Connect checks the client state and, when idle, starts a
 * background thread that resolves the server endpoint, opens the socket asynchronously, starts the
 * receiver, obtains a player UID and logs on, in that order. Connect returns before any of this
 * finishes, so callers poll ConnectionResult() for the outcome. The manager keeps no socket of its
 * own. It reads and writes flags and objects on the owning LobbyClient, which the connect thread
 * and the socket completion callback both use. Disconnect leaves any session and room, asks the
 * server to disconnect, then shuts the socket down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
namespace EVLETIX.Net.Core
{
	public sealed class CLobbyMngr
    {
        /// <summary>
        /// Owning client whose flags and socket every method here reads and writes. Dispose sets it
        /// to null, and the connect thread treats null as a signal to stop.
        /// </summary>
        private LobbyClient _client; // pointer to base class;
        /// <summary>
        /// Created in the constructor and kept until Dispose. ResetList and the PlayerList property
        /// dereference it without a null check, so they must not run after Dispose.
        /// </summary>
        internal CLPlayerList ZU000000055 = null; // client side console player list object
        /// <summary>
        /// Captured by each Connect call that actually starts a thread. The connect thread reads it
        /// for the address, port, DNS flag and credentials.
        /// </summary>
        private ConnectionConfig _connectionConfig; // main connection config data for this class
        /// <summary>
        /// Set true by Connect before the thread starts, so that a second Connect call in the
        /// meantime is ignored. Every exit path of the connect thread sets it back to false, except
        /// the early return at the very top.
        /// </summary>
        private bool _isConnecting = false; // used by connect() thread signaling that it is actively estabishing connection to server.
        /// <summary>
        /// Starts as ESTABLISHING_CONNECTION. Connect and the connect thread overwrite it, and
        /// ConnectionResult() returns whatever value it holds last.
        /// </summary>
        private EVLETIX.Net.Enum.CConnectResult _connectResult = EVLETIX.Net.Enum.CConnectResult.ESTABLISHING_CONNECTION; // connection result object for async connection process
        private System.Threading.Thread _connectThread = null; // persistence for this class threads...
        internal CLobbyMngr(LobbyClient client)
        {
            this._client = client; // POINT TO BASE
            this.ZU000000055 = new CLPlayerList(client);
            // Clears the new list immediately so the manager starts with an empty player list.
            ResetList();
        }
        internal void ResetList()
        {
            ZU000000055.ResetList(); // RESET PLAYER LIST DATA
        }
        /// <summary>
        /// Alias that only forwards to Dispose.
        /// </summary>
        internal void m_Dispose() { Dispose(); }
        internal void Dispose()
        {            
            // Disconnect must run before the list below is disposed, because Disconnect ends in
            // ResetList. ResetList would dereference the nulled list and fail.
            if (_client.m_boConnected) Disconnect();
            if (ZU000000055 != null)
            {
                ZU000000055.Dispose();
                ZU000000055 = null;
            }
            if (_connectThread != null)
            {
                // Join(1000) waits at most one second. If the thread is still running afterward,
                // it keeps running. Once _client is set to null below, its loop checks return.
                _connectThread.Join(1000); // the client is aborting: the connect thread's loops end (Thread.Abort is not supported on .NET 10)
                _connectThread = null;
            }
            _client = null;
        }      
        /// <summary>
        /// Non-blocking snapshot of the asynchronous connect outcome. It stays
        /// ESTABLISHING_CONNECTION while the thread works, then holds a success or a specific
        /// failure value.
        /// </summary>
        public EVLETIX.Net.Enum.CConnectResult ConnectionResult()
        {
            return (_connectResult);
        }
        public void Connect(ConnectionConfig connectionCfg)
		{
			// Four mutually exclusive cases, checked in order: service not started gives an
			// immediate failure, a connect already in progress is ignored with the result
			// unchanged, an existing connection reports success, and otherwise a new connect
			// thread is launched.
			if (_client.m_boClientServiceStarted == false)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("W|CLIENT|LobbyMngr.Connect() | Calling Connect() while client service is not yet started.");
                    _client.ZU000000030.InsertMessage("W|CLIENT|LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                }
                _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                _isConnecting = false;
            }
            else if (_isConnecting == true)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("W|CLIENT|LobbyMngr.Connect() | Calling Connect() while already or still establishing lobby connection to server...");
                }
            }
            else if (_client.m_boConnected == true)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("W|CLIENT|LobbyMngr.Connect() | Calling Connect() while already connected to the lobby server!");
                }
                _connectResult = EVLETIX.Net.Enum.CConnectResult.SUCCESS_CONNECTED_AND_ACCEPTED_FOR_LOBBYING;
            }
            else
            {
                // Marked busy before the thread exists, so a re-entrant Connect hits the "already
                // establishing" branch instead of launching a second thread.
                _isConnecting = true;
                _connectResult = EVLETIX.Net.Enum.CConnectResult.ESTABLISHING_CONNECTION;
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M|CLIENT|LobbyMngr.Connect()| Establishing lobby connection to server...");
                }
                _client.m_boConnected = false;
                // ZU000000038 is cleared here because the connect thread returns at once while it
                // is true, and Disconnect sets it true.
                _client.ZU000000038 = false;
                _connectionConfig = connectionCfg;
                try
                {
                    _connectThread = null;
                    _connectThread = new Thread(new ThreadStart(this.ConnectThreadProc));
                    _connectThread.Start();
                }
                catch
                {
                    // A thread-start failure surfaces to the caller as an exception. In that case
                    // _isConnecting stays true and the result stays ESTABLISHING_CONNECTION.
                    throw new Exception("Unable to start connection thread...");
                }                
            }
		}
        private void ConnectThreadProc()
        {
            // Exits without touching _isConnecting or _connectResult when the client is gone,
            // aborting, or flagged by ZU000000038 before any attempt.
            if (_client == null || _client.m_boAborting == true || _client.ZU000000038 == true) return;
            bool lbError = false;
            EVLETIX.Net.Enum.CConnectResult loConnResult;
            // Up to 10 attempts. A new attempt only happens when the previous socket connect
            // failed with an address-in-use error, which OnConnectCompleted marks through
            // m_boReconnecting. Any success or other outcome leaves the loop after one pass.
            for (int xx = 0; xx < 10; xx++)
            {
                lbError = false;
                if (_client == null || _client.m_boAborting == true || _client.ZU000000038  == true) return;
                _client.FindAppropriatePort();
                // Wipes per-connection state on the client before every attempt, so a retry does
                // not inherit flags or data from the failed one.
                ResetConnectionState();
                _client.m_ServerInfo.m_boUsingDNS = _connectionConfig.UsingDNS;
                _client.m_ServerInfo.m_sServerAddress = _connectionConfig.ServerAddress;
                _client.m_ServerInfo.m_nServerPort = _connectionConfig.ServerPort;
                // All three endpoint fields are nulled so that a failed resolution cannot leave an
                // endpoint from an earlier attempt in use.
                _client.m_ServerInfo.m_ServerIPEndPoint = null;
                _client.m_ServerInfo.m_ServerDnsEndPoint = null;
                _client.m_ServerInfo.m_ServerEndPoint = null;
                if (_client.m_ServerInfo.m_boUsingDNS == true)
                {
                    bool lbIPError = false;
                    // An empty or null host name is rejected up front. DnsEndPoint's constructor
                    // throws ArgumentException for an empty host, and that exception would
                    // otherwise be the only signal.
                    if (_client.m_ServerInfo.m_sServerAddress == null || _client.m_ServerInfo.m_sServerAddress == "") lbIPError = true;
                    if (lbIPError == false)
                    {
                        try
                        {
                            // The address family follows the client setting ZU000000031: IPv6 when
                            // true, IPv4 otherwise. DnsEndPoint does no lookup here; it throws
                            // only on bad arguments, such as a port outside 0 to 65535.
                            _client.m_ServerInfo.m_ServerDnsEndPoint = new System.Net.DnsEndPoint(_client.m_ServerInfo.m_sServerAddress, _client.m_ServerInfo.m_nServerPort, _client.m_Setting.ZU000000031 == true ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork);
                        }
                        catch
                        {
                            lbIPError = true;
                        }                        
                    }
                    if (lbIPError == false)
                    {
                        if (_client.m_ServerInfo.m_ServerDnsEndPoint == null)
                        {
                            lbIPError = true;
                        }
                    }
                    if (lbIPError == true)
                    {
                        if (_client.ZU000000030.ZU000000027)
                        {
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | Unable to resolve DNS name = " + _client.m_ServerInfo.m_sServerAddress);
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                        }
                        // DNS endpoint failures end the whole procedure rather than retrying,
                        // because the configured address would be the same on the next attempt.
                        _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                        _isConnecting = false;
                        // the connect thread ends at the return below (Thread.Abort is not supported on .NET 10)
                        _connectThread = null;
                        return;
                    }
                    try
                    {
                        _client.m_ServerInfo.m_ServerEndPoint = _client.m_ServerInfo.m_ServerDnsEndPoint;
                    }
                    catch
                    {
                        if (_client.ZU000000030.ZU000000027)
                        {
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | Unable to connect using DNS name = " + _client.m_ServerInfo.m_sServerAddress);
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                        }
                        _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                        _isConnecting = false;
                        // the connect thread ends at the return below (Thread.Abort is not supported on .NET 10)
                        _connectThread = null;
                        return;
                    }
                }
                else
                {
                    try
                    {
                        _client.m_ServerInfo.m_ServerIPAddress = System.Net.IPAddress.Parse(_client.m_ServerInfo.m_sServerAddress);
                        _client.m_ServerInfo.m_ServerIPEndPoint = new IPEndPoint(_client.m_ServerInfo.m_ServerIPAddress, _client.m_ServerInfo.m_nServerPort);
                        _client.m_ServerInfo.m_ServerEndPoint = _client.m_ServerInfo.m_ServerIPEndPoint;
                    }
                    catch
                    {
                        if (_client.ZU000000030.ZU000000027)
                        {
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | Unable to resolve hard coded lobby server IP address.");
                            _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                        }
                        _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                        _isConnecting = false;
                        // the connect thread ends at the return below (Thread.Abort is not supported on .NET 10)
                        _connectThread = null;
                        return;
                    }                    
                }                
                // Cleared before the connect starts. OnConnectCompleted sets it true as its last
                // step, and the wait loop below polls it.
                _client.ZU000000106 = false;
                System.Net.Sockets.SocketAsyncEventArgs lo_sock_conn_arg = new System.Net.Sockets.SocketAsyncEventArgs();
                lo_sock_conn_arg.RemoteEndPoint = _client.m_ServerInfo.m_ServerEndPoint;
                lo_sock_conn_arg.Completed += new EventHandler<SocketAsyncEventArgs>(OnConnectCompleted);
                try
                {
                    // When ConnectAsync finishes synchronously, the Completed event is not raised.
                    // Without this direct call, ZU000000106 would never become true and the wait
                    // would run into its timeout.
                    if (!_client.m_Setting.ZU000000129.ConnectAsync(lo_sock_conn_arg)) OnConnectCompleted(_client.m_Setting.ZU000000129, lo_sock_conn_arg); // completed at once: handle it now
                }
                catch
                {
                    lbError = true;
                }
                if (lbError == true)
                {
                    // The handler is detached and the args disposed so that a late completion
                    // cannot run the callback against a failed attempt.
                    lo_sock_conn_arg.Completed -= OnConnectCompleted;
                    lo_sock_conn_arg.Dispose();
                    lo_sock_conn_arg = null;
                    if (_client.ZU000000030.ZU000000027)
                    {
                        _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | Unable to contact server or server not available at this time.");
                        _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                    }
                    _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                    _isConnecting = false;
                    // the connect thread ends at the return below (Thread.Abort is not supported on .NET 10)
                    _connectThread = null;
                    return;
                }
                // Deadline of 10000 ms after the current tick. Polling every 32 ms gives roughly
                // 312 checks before the attempt is declared failed.
                int liTimeOut = System.Environment.TickCount + 10000;
                while (_client != null && _client.ZU000000106 == false)
                {
                    // Abort, a Disconnect-set ZU000000038, or the deadline all end the procedure
                    // as a failure. The handler is detached so a completion arriving later is
                    // ignored.
                    if (_client.m_boAborting == true || _client.ZU000000038 == true || System.Environment.TickCount > liTimeOut)
                    {
                        _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                        lo_sock_conn_arg.Completed -= OnConnectCompleted;
                        lo_sock_conn_arg.Dispose();
                        lo_sock_conn_arg = null;
                        _isConnecting = false;
                        // the connect thread ends at the return below (Thread.Abort is not supported on .NET 10)
                        _connectThread = null;
                        return;
                    }
                    System.Threading.Thread.Sleep(32);
                }
                // A connect failure that is not an address clash leaves m_boReconnecting false and
                // stops retrying. After 10 clashes in a row, the loop ends with m_boConnected
                // still false.
                if (_client.m_boConnected == true)
                {
                    break;
                }
                else
                {
                    if (_client.m_boReconnecting == false)
                    {
                        break;
                    }
                }
            }
            // Only a socket-level success continues past this point. The flag is cleared again at
            // the end of the procedure, so m_boConnected is also true at the final step.
            if (_client.m_boConnected == false)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | Unable to contact server.");
                }
                _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                _isConnecting = false;
                _connectThread = null;
                return;
            }
            else
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | SUCCESSFULLY CONTACTED LOBBY SERVER.");
                }
            }
            // In Thread receiver mode, any previous receiver thread is stopped first through
            // isAborted and a one-second join. The flag is then cleared so the new ReceiveLoop
            // does not exit immediately. In other modes, no thread is started here.
            _client.ZU000000034.isAborted = false;
            if (_client.m_Setting.ZU000000115 == EVLETIX.Net.Enum.CReceiverMode.Thread)
            {
                if (_client.ZU000000034.receiverThread != null)
                {
                    _client.ZU000000034.isAborted = true;
                    try
                    {
                        _client.ZU000000034.receiverThread.Join(1000); // stop flag set above: the receiver loop ends (Thread.Abort is not supported on .NET 10)
                        _client.ZU000000034.receiverThread = null;
                    }
                    catch
                    {
                    }
                }
            }
            _client.ZU000000034.isAborted = false;
            if (_client.m_Setting.ZU000000115 == EVLETIX.Net.Enum.CReceiverMode.Thread)
            {
                try
                {
                    _client.ZU000000034.receiverThread = new System.Threading.Thread(new System.Threading.ThreadStart(_client.ZU000000034.ReceiveLoop));
                    _client.ZU000000034.receiverThread.Start();
                }
                catch
                {
                    lbError = true;
                }
            }
            // lbError can only be true here because the receiver failed to start, since the retry
            // loop returns on its own errors. isAborted is raised again so that no receiver keeps
            // running for a connection being given up.
            if (lbError == true)
            {
                _client.ZU000000034.isAborted = true;
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("E|CLIENT.LobbyMngr.Connect() | Unable to start client RECEIVER DEVICE.");
                    _client.ZU000000030.InsertMessage("W|CLIENT|LobbyMngr.Connect() | UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                }
                _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION;
                _isConnecting = false;
                _connectThread = null;
                return;
            }
            if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | Acquiring network UID from server...");
            // The UID request and the logon run strictly in sequence after the receiver is
            // started. Each failure stops the procedure with its own result,
            // FAILED_UNABLE_TO_ACQUIRE_PLAYER_UID or the value LogOn reports.
            if (AcquireNetworkUid() == false)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect()| Unable to acquire network UID from server!");
                    _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect()| UNABLE TO STABLISH LOBBY SERVER CONNECTION!");
                }               
                _connectResult = EVLETIX.Net.Enum.CConnectResult.FAILED_UNABLE_TO_ACQUIRE_PLAYER_UID;
                _isConnecting = false;
                _connectThread = null;
                return;
            }
            else
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | SUCCESSFULLY ACQUIRED NETWORK PLAYER UID.");
                    _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | Logging on to server, authenticating user name and password...");
                }
            }
            if (LogOn(_connectionConfig.UserName, _connectionConfig.UserPassword, out loConnResult) == false)
            {
                if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("W| LobbyMngr.Connect()| UNABLE TO LOG-ON FOR LOBBY CONNECTION!");
                // On logon failure, the player identity fields are reset to a "Not connected"
                // state. m_boConnected is not cleared here.
                _client.ZU000000098.playerName = "Not connected";
                _client.ZU000000098.isSessionCreator = false;
                _client.ZU000000098.ZU000000179 = 0;
                _connectResult = loConnResult;
                _isConnecting = false;
                _connectThread = null;
                return;
            }
            else
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M| LobbyMngr.Connect() | SUCCESSFULLY LOGGED-IN AND AUTHENTICATED FROM LOBBY SERVER");
                }
            }
            // Only after a successful logon are the name and password stored on the client and the
            // result set to success. _isConnecting is released last, so a new Connect then sees
            // the connected state.
            _client.ZU000000098.playerName = _connectionConfig.UserName;
            _client.ZU000000105 = _connectionConfig.UserPassword;
            _client.ZU000000098.isSessionCreator = false;
            _client.ZU000000098.ZU000000179 = 0;
            _client.m_boConnected = true;
            _client.ZU000000038 = false;
            _connectResult = EVLETIX.Net.Enum.CConnectResult.SUCCESS_CONNECTED_AND_ACCEPTED_FOR_LOBBYING;
            _isConnecting = false;
        }        
        private void OnConnectCompleted(object sender, SocketAsyncEventArgs e)
        {
            // The handler detaches itself so each SocketAsyncEventArgs reports at most once.
            e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnConnectCompleted);
            if (e.SocketError == SocketError.Success)
            {
                _client.m_boConnected = true;
            }
            else
            {
                _client.m_boConnected = false;
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("E|CLIENT|LobbyMngr.Connect() |OnConnectCompleted | " + e.SocketError.ToString());
                }
                // Only a local address clash, reported as AddressAlreadyInUse or, on Linux,
                // AddressNotAvailable, sets m_boReconnecting. That makes the connect thread pick a
                // port again and retry. Every other socket error ends the retries.
                if (e.SocketError.ToString() == "AddressAlreadyInUse" || e.SocketError == SocketError.AddressNotAvailable) // Linux reports the local port clash as AddressNotAvailable
                {
                    _client.m_boReconnecting = true;
                }
                else
                {
                    _client.m_boReconnecting = false;
                }
            }
            // Set last, after the connection flags, because the waiting connect thread stops
            // polling as soon as it reads true.
            _client.ZU000000106 = true;
        }
        private void ResetConnectionState()
        {
            // Clears identity, connection and logon flags, and resets the two state objects, the
            // ack processor and the object list. Each connect attempt then begins from the same
            // blank state.
            _client.ZU000000098.ZU000000180 = 0;
            _client.ZU000000098.playerName = "";
            _client.ZU000000098.ZU000000179 = 0;
            _client.ZU000000098.isSessionCreator = false;
            _client.m_boConnected = false;
            _client.ZU000000106 = false;
            _client.ZU000000038 = false;
            _client.m_boLoggedIn = false;     
            _client.ZU000000062.ResetState();
            _client.ZU000000064.ResetState();
            _client.ZU000000101.DataReset(); // RESET ACK PROCESSOR STATES
            _client.ZU000000099.ResetList(); // RESET OBJECT LIST DATA.        
        }        
        private bool AcquireNetworkUid()
        {
            Message loSvrMsg = null;
            string lsIP = "";
            lsIP = "XXX.XXX.XXX.XXX";
            // Flag ZU000000181 is false while the request is pending and becomes true only when a
            // valid UID reply is stored.
            _client.ZU000000064.ZU000000181 = false;
            int liCID = _client.ZU000000062.ZU000000063.GenerateMessageUniqueID();
            // The request is a pipe-delimited text frame. With unique ID 42, it reads
            // "[BEGCCON|42|XXX.XXX.XXX.XXX|0|CCONEND]", encoded as UTF-8 bytes.
            string s = "[BEGCCON|" + liCID.ToString() + "|" + lsIP + "|0|" + "CCONEND]";
            byte[] lby = System.Text.Encoding.UTF8.GetBytes(s.ToCharArray());
            loSvrMsg = _client.SendSysMessage("CON", liCID, lby);
            // A null reply from SendSysMessage, or any reply command other than 2, counts as
            // failure. The UID is then left at the 0 written by ResetConnectionState.
            if (loSvrMsg == null)
            {
                return false;
            }
            if (loSvrMsg.Command != 2)
            {
                return false;
            }
            else
            {
                SysData loSD = (SysData)loSvrMsg.DATA;
                // The server-assigned playerUid from the reply's SysData becomes the client's UID
                // field ZU000000180.
                _client.ZU000000098.ZU000000180 = loSD.playerUid;
                _client.ZU000000064.ZU000000181 = true;
                return true;
            }
        }
        private bool LogOn(string userName, string password, out EVLETIX.Net.Enum.CConnectResult result)
        {
            // The default result is the generic logon failure, so any path that does not match a
            // known reply still reports a failure.
            result = EVLETIX.Net.Enum.CConnectResult.FAILED_UNABLE_TO_LOGON_TO_LOBBY_SERVER;
            string s = "";
            byte[] lby = new byte[1];
            int liCID = _client.ZU000000062.ZU000000063.GenerateMessageUniqueID();
            // Credentials go into the frame as plain fields. For user "user1", password "pw" and
            // ID 7, the frame is "[BEGCLOG|7|user1|pw|CLOGEND]".
            s = "[BEGCLOG|" + liCID.ToString() + "|" + userName + "|" + password + "|" + "CLOGEND]";
            lby = System.Text.Encoding.UTF8.GetBytes(s.ToCharArray());
            _client.ZU000000064.ZU000000183 = false;
            Message loSvrMsg = _client.SendSysMessage("LOG", liCID, lby);
            if (loSvrMsg == null)
            {
                result = EVLETIX.Net.Enum.CConnectResult.FAILED_UNABLE_TO_LOGON_TO_LOBBY_SERVER;
                return false;
            }
            else
            {
                // ZU000000183 turns true whenever any reply arrives, including denials. It marks a
                // completed exchange, not a successful logon.
                _client.ZU000000064.ZU000000183 = true;
            }
            SysData loSD = (SysData)loSvrMsg.DATA;
            // Reply command codes map to results as follows: 5 is access denied, 6 is a banned
            // account, 7 is a banned IP, and 4 is success. Any other code, such as 3, gives the
            // generic logon failure.
            if (loSvrMsg.Command == 5)
            {
                result = EVLETIX.Net.Enum.CConnectResult.FAILED_ACCESS_DENIED;
                return false;
            }
            if (loSvrMsg.Command == 6)
            {
                result = EVLETIX.Net.Enum.CConnectResult.FAILED_BANNED_ACCOUNT;
                return false;
            }
            if (loSvrMsg.Command == 7)
            {
                result = EVLETIX.Net.Enum.CConnectResult.FAILED_BANNED_IP;
                return false;
            }
            if (loSvrMsg.Command == 4)
            {
                result = EVLETIX.Net.Enum.CConnectResult.SUCCESS_CONNECTED_AND_ACCEPTED_FOR_LOBBYING;
                return true;
            }
            else
            {
                result = EVLETIX.Net.Enum.CConnectResult.FAILED_UNABLE_TO_LOGON_TO_LOBBY_SERVER;
                return false;
            }
        }
        /// <summary>
        /// Reads the client's flag directly. The flag turns true when the socket connects, before
        /// UID and logon complete, so it can be true during a connect that later fails.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return (_client.m_boConnected);
            }
        }
        /// <summary>
        /// Same guard order as Connect. A service that is not started, or a client that is not
        /// connected, only produces a log message and changes nothing.
        /// </summary>
        public void Disconnect()
        {
            if (_client.m_boClientServiceStarted == false)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M|  LobbyMngr.Disconnect() | Calling method while lobby client service not yet started.");
                }
            }
            else if (_client.m_boConnected == false)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    _client.ZU000000030.InsertMessage("M|  LobbyMngr.Disconnect() | Calling method while lobby client is not connected.");
                }
            }
            else
            {
                // Teardown order matters: the session is left first, then the game room, then the
                // server is asked to disconnect. Each step runs only while the client is not
                // aborting and is still connected, since leaving may change that.
                if (_client.IsAborting == false)
                {
                    if (_client.LobbyMngr.IsConnected == true)
                    {
                        if (_client.SessionMngr.SESSIONJOINED == true)
                        {
                            if (_client.SessionMngr.PlayerList.IsPlayerListAutoUpdate == true)
                            {
                                // Auto-update of the player list is switched off before leaving,
                                // so no further list requests go out for a session being left.
                                _client.SessionMngr.PlayerList.SetPlayerListAutoUpdate(false);
                            }
                            _client.SessionMngr.Leave();
                        }
                    }                    
                }
                if (_client.IsAborting == false)
                {
                    if (_client.LobbyMngr.IsConnected == true)
                    {
                        if (_client.GameMngr.m_boRoomJoined == true)
                        {
                            if (_client.GameMngr.PlayerList.IsPlayerListAutoUpdate == true)
                            {
                                _client.GameMngr.PlayerList.SetPlayerListAutoUpdate(false);
                            }
                            if (_client.GameMngr.SessionList.IsSessionListAutoUpdate == true)
                            {
                                _client.GameMngr.SessionList.SetSessionListAutoUpdate(false);
                            }
                            _client.GameMngr.Leave();
                        }
                    }                       
                }
                if (_client.IsAborting == false)
                {
                    if (_client.LobbyMngr.IsConnected == true)
                    {
                        SendDisconnectRequest();
                    }
                }
                // ZU000000038 stops any connect thread still waiting, and isAborted tells the
                // receiver loop to end. Both are set before the socket is closed.
                _client.ZU000000038 = true;
                _client.ZU000000034.isAborted = true;
                ZCommon.CommonHelper.DoBlockingDelay(256);
                if (_client.m_Setting.ZU000000129 != null)
                {
                    try
                    {
                        // Shutdown, Close and Dispose each have their own empty catch, so a
                        // failure in one still lets the next run.
                        _client.m_Setting.ZU000000129.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                    try
                    {
                        _client.m_Setting.ZU000000129.Close();
                    }
                    catch
                    {
                    }
                    try
                    {
                        _client.m_Setting.ZU000000129.Dispose();
                    }
                    catch
                    {
                    }
                }
                // Clears the player list before marking the client disconnected.
                ResetList();
                _client.m_boConnected = false;
            }            
        }
        internal void SendDisconnectRequest()
        {
            int liCID = _client.ZU000000062.ZU000000063.GenerateMessageUniqueID();
            string s = "[BEGCDIS|" + liCID.ToString() + "|" + "CDISEND]";
            byte[] lby = System.Text.Encoding.UTF8.GetBytes(s.ToCharArray());
            // ZU000000184 is false only while the disconnect request is outstanding. It is set
            // back to true whether or not a reply came.
            _client.ZU000000064.ZU000000184 = false;
            Message loSvrMsg = _client.SendSysMessage("DIS", liCID, lby);
            _client.ZU000000064.ZU000000184 = true;
            // A missing reply is only logged. The caller's socket teardown proceeds regardless.
            if (loSvrMsg == null)
            {
                if (_client.ZU000000030.ZU000000027)
                {
                    if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("M|  LobbyMngr.Disconnect() | Unable to contact server for gracefully disconnection.");
                }
            }
            return;
        }
        /// <summary>
        /// Exposes the list object created in the constructor. It returns null after Dispose.
        /// </summary>
        public CLPlayerList PlayerList
        {
            get
            {
                return (ZU000000055);
            }
        }       
    }
}
