using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Net;
using System.Net.Sockets;

using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    internal sealed class _Z_SReceiver
    {
        #region Constructor & Destructor

        internal _Z_SReceiver(LobbyServer host)
        {
            this.host = host;

            packetPool = new SendStreamPool(
                this.host.settings.receivePoolSize,
                this.host.settings.maxPacketSize * this.host.settings.packetsPerBlock);

            packetQueue = new ReceivedStreamQueue(
                this.host.settings.maxConnections * 4);

            receiverMngr = new SReceiverMngr(host);

            //  Default receiver mode is TCP.
            receiverMode = SReceiverMode.TcpThreadPollOVERLAPPED;

            isStopped = false;
            isPaused = false;
            announceSocket = null;
            announceEndPoint = null;
            announceRemote = null;
            receiveThread = null;
            threadMethodFlag = 0;

            receiverStatus = new ReceiverStatus(this.host, null);
        }

        internal void _Z_CleanUp()
        {
            //  Cancel 2 thread methods.
            if (receiveThread != null)
            {
                try
                {
                    isStopped = true; receiveThread.Join(1000); // the host is shutting down: the receive loop ends (Thread.Abort is not supported on .NET 10)
                    receiveThread = null;
                }
                catch
                {
                }
            }

            //  Erase receiver manager.
            if (receiverMngr != null)
            {
                receiverMngr = null; 
            }

            //  Erase addresses.
            if (announceRemote != null)
            {
                announceRemote = null;
            }
            if (announceEndPoint != null)
            {
                announceEndPoint = null;
            }

            //  Erase the message buffer.
            //  This is just in case the library 
            //  has a way-off overlooks on this vars.
            if (announceBuffer != null)
            {
                announceBuffer = null;
            }

            //  Erase data hosters.
            if (packetPool != null)
            {
                packetPool._Z_CleanUp();
                packetPool = null;
            }
            if (packetQueue != null)
            {
                packetQueue._Z_CleanUp();
                packetQueue = null;
            }
            if (host.debugger.isEnabled)
            {
                host.debugger.InsertMessage("Host | Receiver Manager | Successfully disposed, shutdown and terminated. ");
            }
        }

        public override string ToString()
        {
            return "Lobby server receiver manager";
        }

        #endregion

        #region Internal Variables

        private LobbyServer host;

        /// <summary>
        ///  This object keeps the manager data.
        ///  Data are event access for the first time by user 
        ///  and at the same time by this DLL another thread.
        /// </summary>
        internal SReceiverMngr receiverMngr;

        //  Receive thread's status.
        internal SReceiverMode receiverMode;

        //  Receive thread's operation flag status.
        internal bool isStopped;
        internal bool isPaused;

        //  To be received and check for obsolete packets.
        internal Socket announceSocket;
        internal IPEndPoint announceEndPoint;
        internal EndPoint announceRemote;

        //  Bind the receive thread.
        internal Thread receiveThread;

        //  This will work with receive thread, to find 
        //  out either master is sending Foo or S thread method.
        internal int threadMethodFlag;

        //  Every announcement packets data stored here.
        private byte[] announceBuffer;

        //  internal for stats manager.
        internal ReceiverStatus receiverStatus;

        //  coroutine
        private bool isCoroutinePending = false;
        private StreamUnit pendingBlock = null;
        private SLobbyPlayer pendingPlayer = null;

        internal SendStreamPool packetPool;
        internal ReceivedStreamQueue packetQueue;

        //  The same objects under the names the other server files use.
        internal SendStreamPool PacketPool { get { return packetPool; } }
        internal SendStreamPool AITagPool { get { return packetPool; } }
        internal SendStreamPool SocketTable { get { return packetPool; } }
        internal SendStreamPool CallerReport { get { return packetPool; } }
        internal ReceivedStreamQueue UDPInbox { get { return packetQueue; } }
        internal SReceiverMngr AsyncWorker { get { return receiverMngr; } }
        internal SReceiverMngr Limits { get { return receiverMngr; } }
        internal ReceiverStatus ReceiveStats { get { return receiverStatus; } }
        internal SReceiverMode ZU000000115 { get { return receiverMode; } set { receiverMode = value; } }

        #endregion

        #region Only Background Methods For Thread Usage

        /// <summary>
        /// 
        ///  Receiver thread for SELECT METHOD ONLY. FAST read performance but
        ///  on high concurrency environment, those request out of the select
        ///  will have a higher 'delay' time. Ideal only if user
        ///  usage (number of connections) are small.
        /// 
        /// </summary>
        internal bool _Z_StartTcpThreadSelectingOnly()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadSelectOnly);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadSelectOnly()
        {
            ArrayList readList = null;
            StreamUnit block = null;
            int playerCount = 0;
            int pollTimeout = host.receiver.receiverMngr.pollTimeout;

            while (!isStopped && !host.isShutdown)
            {
                lock (host.playerMngr.lobbyPlayers.syncRoot)
                {
                    playerCount = host.playerMngr.lobbyPlayers.playerCount;
                    readList = new ArrayList(host.playerMngr.lobbyPlayers.sockets);
                }

                //  Check to see whether players details table
                //  is empty before proceed.
                if (playerCount == 0 || readList.Count == 0)
                    continue;

                Socket.Select(readList, null, null, pollTimeout);

                foreach (Socket socket in readList)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    if (socket.Available < 1)
                        continue;

                    //  Create new data container.
                    block = host.receiver.packetPool._Z_SPopPoolObject();
                    block.ownerSocket = socket;
                    block.isAnnounced = false;

                    //  Now receive data from TCP socket.
                    try
                    {
                        block.length = socket.Receive(block.buffer, 0, block.buffer.Length,
                                                        SocketFlags.None);
                    }
                    catch
                    {
                        //  This situation require for worker fail-count to go
                        //  beyond it's acceptable limit.
                        for (int i = 0; i < playerCount; i++)
                        {
                            try
                            {
                                if (host.playerMngr.lobbyPlayers.players[i].connection.socket.Equals(socket))
                                {
                                    host.playerMngr.lobbyPlayers.players[i].connection._Z_IsReachReadFailsLimit();
                                    break;
                                }
                            }
                            catch { }
                        }

                        block._Z_SPushToPool();
                        block = null;

                        continue;
                    }

                    if (block.length > 0)
                    {
                        //  OK.
                        packetQueue._Z_EnQueue(block);
                    }
                }

                readList.Clear();
                readList = null;

                block = null;
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }

        /// <summary>
        /// 
        ///  Receiver thread for SELECT and BQ IOCP. 
        ///  SLOW turn around yet IS SCALABLE! 
        /// 
        ///  * Break receving operations into BQ.
        /// 
        /// </summary>
        internal bool _Z_StartTcpThreadSelectingIOCP()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadSelectBqIOCP);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadSelectBqIOCP()
        {
            ArrayList readList = null;
            SLobbyPlayer lobbyPlayer = null;

            int pollTimeout = host.receiver.receiverMngr.pollTimeout;
            bool isFailed = false;
            uint playerUid = 0;
            int index = 0;
            int playerCount = 0;

            while (!isStopped && !host.isShutdown)
            {
                lock (host.playerMngr.lobbyPlayers.syncRoot)
                {
                    playerCount = host.playerMngr.lobbyPlayers.playerCount;
                    readList = new ArrayList(host.playerMngr.lobbyPlayers.sockets);
                }

                //  Check to see whether players details table
                //  is empty before proceed.
                if (playerCount == 0 || readList.Count == 0)
                    continue;

                Socket.Select(readList, null, null, pollTimeout);
                index = 0;

                foreach (Socket socket in readList)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    if (socket.Available > 0)
                    {
                        //  Act on the polling list from select connections.
                        isFailed = false;

                        try
                        {
                            lobbyPlayer = host.LobbyMngr._Z_SGetPlayer(socket);
                            if (lobbyPlayer != null && !lobbyPlayer.connection.isReading)
                            {
                                lobbyPlayer.connection._Z_DoPollSelectReadAsyncIOCP();
                            }
                        }
                        catch
                        {
                            isFailed = true;
                        }
                        if (isFailed && lobbyPlayer != null)
                        {
                            //  Catch failed, then activate the fail-read-counter.
                            try
                            {
                                lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                            }
                            catch { }
                        }
                    }

                    index++;
                }

                readList.Clear();
                readList = null;
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }

        /// <summary>
        /// 
        ///  Receiver thread for SELECT and BQ OVERLAPPED. SLOW turn around but IS SCALABLE!
        /// 
        ///  * Breaks receving operations into BQ.
        /// 
        /// </summary>
        internal bool _Z_StartTcpThreadSelectingOVERLAPPED()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadSelectBqOVERLAPPED);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadSelectBqOVERLAPPED()
        {
            ArrayList readList = null;
            SLobbyPlayer lobbyPlayer = null;

            int pollTimeout = host.receiver.receiverMngr.pollTimeout;
            bool isFailed = false;
            uint playerUid = 0;
            int index = 0;
            int playerCount = 0;

            while (!isStopped && !host.isShutdown)
            {
                lock (host.playerMngr.lobbyPlayers.syncRoot)
                {
                    playerCount = host.playerMngr.lobbyPlayers.playerCount;
                    readList = new ArrayList(host.playerMngr.lobbyPlayers.sockets);
                }

                //  Check to see whether players details table
                //  is empty before proceed.
                if (playerCount == 0 || readList.Count == 0)
                    continue;

                Socket.Select(readList, null, null, pollTimeout);
                index = 0;

                foreach (Socket socket in readList)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    if (socket.Available > 0)
                    {
                        //  OK.
                        isFailed = false;

                        try
                        {
                            lobbyPlayer = host.LobbyMngr._Z_SGetPlayer(socket);
                            if (lobbyPlayer != null && !lobbyPlayer.connection.isReading)
                            {
                                lobbyPlayer.connection._Z_DoPollSelectReadAsyncOVERLAPPED();
                            }
                        }
                        catch
                        {
                            isFailed = true;
                        }
                        if (isFailed && lobbyPlayer != null)
                        {
                            //  Catch failed, then activate the fail-read-counter.
                            try
                            {
                                lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                            }
                            catch { }
                        }
                    }

                    index++;
                }

                readList.Clear();
                readList = null;
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }

        /// <summary>
        /// 
        ///  Receiver thread for NON-SELECT READ ONLY.
        ///  Just disables receiver engine in order to achive 
        ///  a fast turn around.
        /// 
        /// </summary>
        internal bool _Z_StartTcpTheadPollingOnly()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadPollOnly);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadPollOnly()
        {
            SLobbyPlayer lobbyPlayer = null;
            StreamUnit block = null;

            int index = 0;
            int playerCount = 0;
            int pollTimeout = host.receiver.receiverMngr.pollTimeout;

            bool isReadFailed = false;
            bool hasData = false;

            while (!isStopped && !host.isShutdown)
            {
                playerCount = host.playerMngr.lobbyPlayers.playerCount;
                index = 0;

                while (index < playerCount)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    //  Cross-thread by-pass user that possibly been removed from list while
                    //  this receive loop is still running.
                    try
                    {
                        lobbyPlayer = host.playerMngr.lobbyPlayers.players[index];

                        if (lobbyPlayer == null || lobbyPlayer.player == null || lobbyPlayer.connection == null ||
                            lobbyPlayer.player.isTagForLobbyRemoval)
                        {
                            index++;
                            continue;
                        }
                    }
                    catch
                    {
                        break;
                    }

                    //  Is Dev received ?
                    //  When unpolled, we cannot remove this player.
                    try
                    {
                        hasData = lobbyPlayer.connection.socket.Poll(pollTimeout, SelectMode.SelectRead);
                    }
                    catch
                    {
                        //  For received garbage.
                        try
                        {
                            lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                        }
                        catch { }

                        index++;
                        continue;
                    }
                    if (hasData)
                    {
                        //  Dev has data to send on the public line (TCP).
                        block = packetPool._Z_SPopPoolObject();

                        block.isAnnounced = false;
                        isReadFailed = false;

                        try
                        {
                            block.length = lobbyPlayer.connection.socket.Receive(block.buffer, 0,
                                                        block.buffer.Length, SocketFlags.None);
                        }
                        catch
                        {
                            isReadFailed = true;
                        }

                        if (isReadFailed || block.length < 1)
                        {
                            block._Z_SPushToPool();
                            block = null;
                            if (isReadFailed)
                            {
                                try
                                {
                                    lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            try
                            {
                                lobbyPlayer.connection.receiveQueue._Z_EnQueue(block);
                            }
                            catch
                            {
                                //  Possible overflow access.
                                block._Z_SPushToPool();
                            }

                            if (host.receiver.receiverStatus.isEnabled)
                            {
                                lock (receiverStatus.statusLock)
                                {
                                    host.receiver.receiverStatus.readCount++;
                                    host.receiver.receiverStatus.readBytes += block.length;
                                }
                            }
                            block = null;

                            //  Just in case user doesnt change the param
                            //  when done polling TCP read.
                            try
                            {
                                lobbyPlayer.connection.isPolling = false;
                            }
                            catch { }
                        }
                    }

                    index++;
                }
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }

        /// <summary>
        /// 
        ///  Receiver thread for NON-SELECT READ with BQ. CPU optimizer. 
        ///  
        ///  * Breaks selecting and polling operations into BQ.
        /// 
        /// </summary>
        internal bool _Z_StartTcpThreadPollingIOCP()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadPollBqIOCP);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadPollBqIOCP()
        {
            SLobbyPlayer lobbyPlayer = null;

            int index = 0;
            int playerCount = 0;
            int pollTimeout = host.receiver.receiverMngr.pollTimeout;

            while (!isStopped && !host.isShutdown)
            {
                playerCount = host.playerMngr.lobbyPlayers.playerCount;
                index = 0;

                while (index < playerCount)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    //  Cross-thread by-pass user that possibly been removed from list while
                    //  this receive loop is still running.
                    try
                    {
                        lobbyPlayer = host.playerMngr.lobbyPlayers.players[index];
                        if (lobbyPlayer != null && lobbyPlayer.player != null && lobbyPlayer.connection != null &&
                            !lobbyPlayer.connection.isReading && !lobbyPlayer.player.isTagForLobbyRemoval)
                        {
                            //  Is Dev received ?
                            //  When unpolled, we cannot remove this player.
                            try
                            {
                                if (lobbyPlayer.connection.socket.Poll(pollTimeout, SelectMode.SelectRead))
                                {
                                    lobbyPlayer.connection._Z_DoPollSelectReadAsyncIOCP();
                                }
                            }
                            catch
                            {
                                //  For received garbage.
                                try
                                {
                                    lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                                }
                                catch { }
                            }
                        }
                    }
                    catch
                    {
                        break;
                    }

                    index++;
                }
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }

        /// <summary>
        /// 
        ///  Receiver thread for NON-SELECT READ with BQ. CPU optimizer. 
        ///  
        ///  * breaks selecting and polling operations into BQ.
        /// 
        /// </summary>
        internal bool _Z_StartTcpThreadPollingOVERLAPPED()
        {
            //  If there are any buggy thread left , kill'em.
            if (receiveThread != null)
            {
                isStopped = true; receiveThread.Join(1000); isStopped = false; // ends the old receive loop (Thread.Abort is not supported on .NET 10)
                receiveThread = null;
            }

            try
            {
                receiveThread = new Thread(_Z_TcpThreadPollBqOVERLAPPED);
                receiveThread.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal void _Z_TcpThreadPollBqOVERLAPPED()
        {
            SLobbyPlayer lobbyPlayer = null;

            int index = 0;
            int playerCount = 0;
            int pollTimeout = host.receiver.receiverMngr.pollTimeout;

            while (!isStopped && !host.isShutdown)
            {
                playerCount = host.playerMngr.lobbyPlayers.players.Count;
                host.receiver.receiverMngr.busyPlayerCount = 0;

                //  This is for client to receive join reply as the attempt was too fast
                //  that the socket cannot response to all.
                if (playerCount < 3)
                {
                    Thread.Sleep(8);
                }

                index = 0;

                while (index < playerCount)
                {
                    //  Debug stats manager.
                    if (host.debugger.isEnabled &&
                        receiverStatus.isEnabled)
                    {
                        lock (receiverStatus.statusLock)
                        {
                            receiverStatus.pollCount++;
                        }
                    }

                    //  Cross-thread by-pass user that possibly been removed from list while
                    //  this receive loop is still running.
                    try
                    {
                        lobbyPlayer = host.playerMngr.lobbyPlayers.players[index];

                        if (lobbyPlayer != null && lobbyPlayer.player != null && lobbyPlayer.connection != null &&
                            !lobbyPlayer.player.isTagForLobbyRemoval)
                        {
                            if (lobbyPlayer.connection.isReading)
                            {
                                host.receiver.receiverMngr.busyPlayerCount++;
                            }
                            else
                            {
                                //  Is Dev received ?
                                //  When unpolled, we cannot remove this player.
                                try
                                {
                                    if (lobbyPlayer.connection.socket.Poll(pollTimeout, SelectMode.SelectRead))
                                    {
                                        lobbyPlayer.connection._Z_DoPollSelectReadAsyncOVERLAPPED();
                                    }
                                }
                                catch
                                {
                                    //  For received garbage.
                                    try
                                    {
                                        lobbyPlayer.connection._Z_IsReachReadFailsLimit();
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    catch
                    {
                        break;
                    }

                    index++;
                }
            }

            return; // the thread ends here (was receiveThread.Abort(), not supported on .NET 10)
        }
        #endregion

        #region Basic Methods

        /// <summary>
        /// 
        ///  Get player will search for users from the public list.
        ///  This method is ONLY for lobby server if user wants to 
        ///  announce on this engine.
        /// 
        /// </summary>
        internal SLobbyPlayer _Z_GetPlayerFromAnnounceBuffer(byte[] data)
        {
            uint playerUid = 0;
            return host.playerMngr.lobbyPlayers._Z_SGetPlayer(playerUid);
        }

        /// <summary>
        /// 
        ///  Called by host (worker thread) in the very
        ///  beginning of each update ticks.
        ///  Engine will check for received messages and packets.
        ///  Once found some, will process and inform as well as
        ///  store inside the belonging player's rcv port.
        /// 
        ///  lock None
        /// 
        /// </summary>
        internal void _Z_Update()
        {
            //  Coroutine.
            if (isCoroutinePending)
            {
                if (pendingPlayer != null && pendingPlayer.player != null && pendingPlayer.connection != null &&
                    !pendingPlayer.player.isTagForLobbyRemoval)
                {
                    _Z_Update2(pendingPlayer);
                    if (pendingBlock.length > pendingPlayer.receiveBuffer.BlockCapacity)
                    {
                        //  Keep the pending packet for the next update.
                        return;
                    }

                    pendingPlayer.receiveBuffer._Z_EnQueue(pendingBlock);
                    _Z_Update2(pendingPlayer);
                }

                pendingBlock._Z_SPushToPool();
                pendingBlock = null; 

                isCoroutinePending = false;
                pendingPlayer = null; 

                return;
            }

            //  Normal update routine.
            if (host.announcer.IsAnnouncerListenerServicing ||
                host.settings.receiverMode == EVLETIX.Net.Enum.SReceiverMode.TcpThreadSelectOnly ||
                host.settings.receiverMode == EVLETIX.Net.Enum.SReceiverMode.TcpThreadSelectIOCP ||
                host.settings.receiverMode == EVLETIX.Net.Enum.SReceiverMode.TcpThreadSelectOVERLAPPED)
            {
                StreamUnit block = null;
                SLobbyPlayer lobbyPlayer = null;

                int queuedCount = packetQueue._Z_Count();

                if (queuedCount == 0)
                    return;

                int index = 0;

                while (index < queuedCount)
                {
                    block = packetQueue._Z_DeQueue();
                    if (block == null)
                    {
                        break;
                    }

                    //  For debugging.
                    if (host.debugger.isEnabled &&
                        host.settings.isDebugPackets)
                    {
                        string packetText = System.Text.Encoding.UTF8.GetString(block.buffer, 0, block.length);
                        host.debugger.InsertMessage("M| MASSES RECEIVE PACKET | Size " + block.length.ToString() + " | DATA = " + packetText);
                    }

                    if (block.isAnnounced)
                    {
                        //  Announced package, for now no hackings.
                        lobbyPlayer = _Z_GetPlayerFromAnnounceBuffer(block.buffer);
                    }
                    else
                    {
                        if (block.ownerSocket != null)
                        {
                            lobbyPlayer = host.LobbyMngr._Z_SGetPlayer(block.ownerSocket);
                        }
                    }

                    if (lobbyPlayer == null || lobbyPlayer.player == null || lobbyPlayer.connection == null || lobbyPlayer.player.isTagForLobbyRemoval)
                    {
                        if (host.debugger.isEnabled)
                        {
                            host.debugger.InsertMessage("W| DROPPING PACKET | System cannot find packet owner or owner already been disconnected.");
                        }

                        block._Z_SPushToPool();
                    }
                    else
                    {
                        //  Call slower routine.
                        if (block.length >= lobbyPlayer.receiveBuffer.BlockCapacity)
                        {
                            //  because block is the mess we want.
                            pendingBlock = block;
                            isCoroutinePending = true;
                            pendingPlayer = lobbyPlayer;
                            return;
                        }

                        //  Continue.
                        lobbyPlayer.receiveBuffer._Z_EnQueue(block);
                        block._Z_SPushToPool();

                        _Z_Update2(lobbyPlayer);
                    }
                    index++;
                }
            }
        }
        private void _Z_Update2(SLobbyPlayer lobbyPlayer)
        {
            int length = 0;
            while (true)
            {
                length = lobbyPlayer.receiveBuffer._Z_ReadMessBlock();
                if (length == 0)
                    return;

                if (length == -1)
                {
                    lobbyPlayer.connection._Z_IsReachPlayerGarbageFailsLimit();
                }
                else
                    host.messageMngr._Z_ProcessMessBlockToMessData(
                        lobbyPlayer.receiveBuffer.messBlock, length, lobbyPlayer.player.playerUid);
            }
        }

        /// <summary>
        /// 
        ///  If engine is experiencing server overload, user might need
        ///  to shutdown every threads engine temporarily and execute 
        ///  receive manager clear command.
        /// 
        ///  If this flag is returned true, then user 
        ///  should consider decrease the receiver queue 
        ///  limit or increase the server up-time, or buy
        ///  some new system components.
        /// 
        ///  Resultant reason :
        ///  Heavy traffic and huge users list. Overload engine manager.
        /// 
        /// </summary>
        public void FreeAllQueuedPackets()
        {
            packetQueue._Z_Clear();

            lock (host.LobbyMngr.syncRoot)
            {
                for (int i = 0; i < host.LobbyMngr.playerCount; i++)
                {
                    try
                    {
                        host.LobbyMngr.players[i].connection.receiveQueue._Z_Clear();
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}
