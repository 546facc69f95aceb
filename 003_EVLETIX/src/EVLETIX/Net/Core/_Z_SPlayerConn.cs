/*
 * Holds one player's TCP connection state for the lobby server and offers four separate ways to
 * receive: a dedicated blocking thread, a self-re-posting BeginReceive chain, a self-re-arming
 * ReceiveAsync chain, and single poll-select reads that a caller starts one at a time. Every
 * receive path takes a buffer from lobby.Receiver.PacketPool, fills it from TcpSocket, and passes
 * non-empty data to AgnosticIO._Z_GarbageTest; otherwise it returns the buffer with
 * _Z_DestroyPacket. The two send completion handlers record stats and keep any unsent tail in
 * PendingSendBytes. Read, send and garbage failures each keep a consecutive-failure streak, and
 * exceeding its limit marks the player for deletion and queues a SYSDATA message. The constructor
 * runs _Z_Initialize, which needs lobby.Config and lobby.Sender.SendEngine, and _Z_CleanUp closes
 * the socket and releases the queue.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

//----------------------------------------
using EVLETIX.Net;
using EVLETIX.Net.Enum;
using EVLETIX.Net.Core;
using System.Runtime.InteropServices;

namespace EVLETIX.Net.Core
{
    //-----------------------------------------------------------
    internal class _Z_SPlayerConn
    {
        /// <summary>
        /// The lobby supplies config, packet pool, stats, debug log and message manager to every
        /// path, and the owning player's IsMarkedForDeletion flag stops reception and is set once a
        /// failure limit is exceeded.
        /// </summary>
        private LobbyServer lobby = null;
        private SPlayer player = null;
        //..............................
        internal System.Threading.Thread ReceiverThread = null;
        /// <summary>
        /// Every receive and send path below uses this one socket; _Z_CleanUp shuts it down and
        /// sets it to null, so no receive should be started after cleanup unless a new socket is
        /// assigned.
        /// </summary>
        internal Socket TcpSocket = null;
        internal EndPoint RemoteEndPoint = null;
        internal string ConnAddress = null;
        internal string ConnName = null;
        internal int ConnId = 0;
        /// <summary>
        /// One reusable SocketAsyncEventArgs serves both the ReceiveAsync chain and the overlapped
        /// poll-select read; each attaches its own Completed handler for a single read and detaches
        /// it when that read ends, so only one of the two may have a read outstanding.
        /// </summary>
        internal SocketAsyncEventArgs ReceiveArgs = null;
        internal SocketAsyncEventArgs SendArgs = null;
        //..............................
        internal byte[] PendingSendBytes = null;
        internal bool LastSendFailed = false;
        internal int SendFailsCount = 0;
        /// <summary>
        /// Both send completion handlers clear this on success and on failure alike.
        /// </summary>
        internal bool IsSending = false;
        /// <summary>
        /// Copied from lobby config and the send engine in _Z_Initialize; this class does not read
        /// them afterwards.
        /// </summary>
        internal int ServerParam = 0;
        internal int SenderParam = 0;
        //..............................
        internal ReceivedStreamQueue AgnosticIO = null;
        //..............................
        internal int LocalPort = 0;
        internal string Native_Application_UIDStr = null;
        internal uint Native_Application_ID_UInt = 0;
        /// <summary>
        /// Has no storage of its own: it reads and writes ConnName, so _Z_CleanUp and _Z_Initialize
        /// clear it as well.
        /// </summary>
        internal string Native_Application_ID { get { return ConnName; } set { ConnName = value; } }
        internal Socket socket { get { return TcpSocket; } }
        /// <summary>
        /// True only while a poll-select read is outstanding, from its start until its callback or
        /// failure path clears IsPollReading.
        /// </summary>
        internal bool isReading { get { return IsPollReading; } }
        internal bool isPolling { get { return PollSelectFlag; } set { PollSelectFlag = value; } }
        /// <summary>
        /// ZU000000036 and ZU000000129 are plain aliases for LocalPort and TcpSocket; setting
        /// ZU000000129 replaces the socket that every path uses.
        /// </summary>
        internal int ZU000000036 { get { return LocalPort; } set { LocalPort = value; } }
        internal Socket ZU000000129 { get { return TcpSocket; } set { TcpSocket = value; } }
        internal ReceivedStreamQueue receiveQueue { get { return AgnosticIO; } }
        //..............................
        //..............................
        internal bool StopReceiving = false;
        internal bool IsPollReading = false;
        internal bool PollSelectFlag = false;
        //..............................
        internal bool LastReadFailed = false;
        /// <summary>
        /// Together with LastReadFailed this counts consecutive read failures: each successful
        /// receive sets LastReadFailed to false, so the next failure starts the count again at 1.
        /// </summary>
        internal int ReadFailsCount = 0;
        //..............................
        internal bool LastGarbageFailed = false;
        /// <summary>
        /// Works like ReadFailsCount for garbage failures, but in this class only _Z_Initialize
        /// sets LastGarbageFailed back to false.
        /// </summary>
        internal int GarbageFailsCount = 0;
        internal bool StateFlag = false;
        internal int StateValue = 0;
        //....................................
        internal uint FirstMark = 0;
        internal bool FirstMarkSet = false;
        internal uint SecondMark = 0;
        internal bool SecondMarkSet = false;
        internal int MarkStep = 1;
        internal uint FirstInterval = 1000;
        internal uint SecondInterval = 1000;
        //....................................
        //----------------------------------------
        internal _Z_SPlayerConn(LobbyServer lobbyServer, SPlayer ownerPlayer)
        {
            // The lobby must be stored first, because both the queue size and _Z_Initialize read
            // lobby.Config; the two args objects are created once and reused for every overlapped
            // operation.
            lobby = lobbyServer;
            player = ownerPlayer;
            //Creating agnosticIO....
            AgnosticIO = new ReceivedStreamQueue(lobby.Config.AgnosticBufferSize);
            ReceiveArgs = new SocketAsyncEventArgs();
            SendArgs = new SocketAsyncEventArgs();
            // This overwrites the field defaults and requires lobby.Sender.SendEngine to exist
            // when the object is built.
            _Z_Initialize();
        }
        //----------------------------------------
        internal void _Z_CleanUp()
        {
            // Unlike _Z_StartTcpThreadPerPlayer, this does not join the thread; it drops the
            // reference right away, and the thread exits by itself once its blocking Receive
            // returns or throws and the loop sees StopReceiving.
            if (ReceiverThread != null)
            {
                try
                {
                    StopReceiving = true; // with the socket closed below, the receiver loop ends (Thread.Abort is not supported on .NET 10)
                    ReceiverThread = null;
                }
                catch { }
            }
            if (RemoteEndPoint != null)
            {
                RemoteEndPoint = null;
            }
            if (ConnAddress != null)
            {
                ConnAddress = null;
            }
            if (ConnName != null)
            {
                ConnName = null;
            }
            if (TcpSocket != null)
            {
                try
                {
                    // Shutdown followed by Close ends both directions and unblocks a thread
                    // waiting in Receive; any exception is swallowed so that the rest of the
                    // cleanup still runs.
                    TcpSocket.Shutdown(SocketShutdown.Both);
                    TcpSocket.Close();
                    TcpSocket = null;
                }
                catch { }
            }
            if (ReceiveArgs != null)
            {
                ReceiveArgs = null;
            }
            if (SendArgs != null)
            {
                SendArgs = null;
            }
            if (AgnosticIO != null)
            {
                // The queue is released last, after the socket has been closed.
                AgnosticIO._Z_CleanUp();
                AgnosticIO = null;
            }
        }
        //--------------------------------------------------
        internal void _Z_Initialize()
        {
            // Resets every connection field to fresh-connection values but keeps AgnosticIO,
            // ReceiveArgs and SendArgs, so the same object can serve a new connection; after
            // _Z_CleanUp those three stay null.
            TcpSocket = null;
            RemoteEndPoint = null;
            ConnAddress = null;
            ConnName = null;
            ConnId = 0;
            ReceiverThread = null;
            //.......................
            PendingSendBytes = null;
            LastSendFailed = false;
            IsSending = false;
            //.......................
            //.......................
            SendFailsCount = 0;
            //.......................
            StopReceiving = false;
            IsPollReading = false;
            PollSelectFlag = false;
            //....................................
            StateFlag = false;
            //....................................
            StateValue = 0;
            LastReadFailed = false;
            ReadFailsCount = 0;
            LastGarbageFailed = false;
            GarbageFailsCount = 0;
            //....................................
            FirstMark = 0;
            FirstMarkSet = false;
            SecondMark = 0;
            SecondMarkSet = false;
            MarkStep = 1;
            FirstInterval = (uint)1000;
            SecondInterval = (uint)1000;
            //....................................
            //....................................
            ServerParam = lobby.Config.ConnParam;
            SenderParam = lobby.Sender.SendEngine.EngineParam;
        }
        //-------------------------------------------------------------
        #region TCP_OIO_Thread_Receiver
        //---------------------------------------------......
        internal bool _Z_StartTcpThreadPerPlayer()
        {
            if (ReceiverThread != null)
            {
                // Waits up to 1000 ms for the old receiver. On timeout it returns false with
                // StopReceiving still true and the old thread still referenced. A thread blocked
                // in Receive only rechecks the flag once Receive returns, so on an idle socket
                // this join can time out.
                StopReceiving = true; if (!ReceiverThread.Join(1000)) return false; StopReceiving = false; // ends the old receiver loop (Thread.Abort is not supported on .NET 10)
                ReceiverThread = null;
            }
            try
            {
                // IsBackground is not set, so this is a foreground thread running
                // _Z_ThreadPlayerReceiver until its loop ends.
                ReceiverThread = new System.Threading.Thread(new ThreadStart(_Z_ThreadPlayerReceiver));
                ReceiverThread.Start();
            }
            catch
            {
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------------
        private void _Z_ThreadPlayerReceiver()
        {
            StreamUnit packet = null;
            //..............................................
            while (!player.IsMarkedForDeletion && !StopReceiving && lobby.IsRunning && !lobby.IsShuttingDown)
            {
                packet = lobby.Receiver.PacketPool.GetPacket();
                try
                {
                    // Receive returns the number of bytes read, at most Buffer.Length; a return of
                    // 0 means the peer closed its side.
                    packet.Size = TcpSocket.Receive(packet.Buffer, 0, packet.Buffer.Length, SocketFlags.None);
                }
                catch
                {
                    if (lobby.DebugLog.Enabled)
                    {
                        lobby.DebugLog.InsertMessage("E|SERVER| Failed on thread receiver | Player UID = " + player.UID.ToString() + ":" +
                            player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                    }
                    // A failed read destroys its packet and loops again. With MaxReadFails of 3,
                    // failures one to three retry and the fourth sets StopReceiving, and the limit
                    // check itself marks the player for deletion.
                    if (_Z_IsReachReadFailsLimit()) StopReceiving = true;
                    packet._Z_DestroyPacket();
                    packet = null;
                    continue;
                }
                //Check for net reset...
                if (lobby.IsResetting || lobby.IsShuttingDown || StopReceiving || !lobby.IsRunning) break;
                //Debug Lobby Activity
                if (lobby.DebugLog.Enabled)
                {
                    // Stats are counted only when both the debug log and the receive stats are
                    // enabled; the other receive paths follow the same rule.
                    if (lobby.Receiver.ReceiveStats.Enabled)
                    {
                        lobby.Receiver.ReceiveStats.PacketsCount++;
                        lobby.Receiver.ReceiveStats.BytesCount += packet.Size;
                    }
                }
                //Insert Incomming data to Garbage Test System....
                if (packet.Size > 0)
                {
                    // A non-empty packet is passed to the garbage test and not destroyed here; the
                    // local reference is simply dropped.
                    AgnosticIO._Z_GarbageTest(packet);
                }
                else
                {
                    // Zero bytes means the peer closed in an orderly way: the packet goes back to
                    // the pool and the loop ends without counting a failure.
                    packet._Z_DestroyPacket();
                    break;
                }
                // Getting here counts as a good read, so the next failure starts a new streak at
                // 1.
                LastReadFailed = false;
                packet = null;
            }
            return; // the thread ends here (was ReceiverThread.Abort(), not supported on .NET 10)
        }
        #endregion

        #region TCP_IOCP
        //------------------------------------------------------------
        internal bool _Z_StartTcpAsyncIOCPPerPlayer()
        {
            StreamUnit packet;
            //.............................................
            if (player.IsMarkedForDeletion || StopReceiving || !lobby.IsRunning || lobby.IsShuttingDown) return false;
            packet = lobby.Receiver.PacketPool.GetPacket();
            try
            {
                // The callback posts the next receive, so running a synchronous completion inline
                // would nest each following immediate completion deeper on the same stack; handing
                // it to the pool keeps each one at top level.
                TcpSocket.BeginReceive(packet.Buffer, 0, packet.Buffer.Length, SocketFlags.None, r => { if (r.CompletedSynchronously) ThreadPool.QueueUserWorkItem(state => _Z_TcpAsyncIOCPPerPlayerCB(r)); else _Z_TcpAsyncIOCPPerPlayerCB(r); }, packet); // completed at once: handle data on a pool thread
            }
            catch
            {
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W|SERVER| Failed starting async IOCP receiver on per player | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                // Below the limit it retries at once by recursion, with each retry taking its own
                // pooled packet. LastReadFailed stays true, so the count rises on each attempt;
                // with MaxReadFails of 3, a streak that starts here makes at most four attempts
                // before StopReceiving is set.
                if (_Z_IsReachReadFailsLimit()) StopReceiving = true;
                else _Z_StartTcpAsyncIOCPPerPlayer();
                packet._Z_DestroyPacket();
                packet = null;
                // Returns false even when the recursive retry above succeeded in posting a
                // receive.
                return false;
            }
            //............................
            return true;
        }
        //---------------------------------------------------------------------------------------
        internal void _Z_TcpAsyncIOCPPerPlayerCB(System.IAsyncResult result)
        {
            // AsyncState is the pooled packet that was handed to BeginReceive.
            StreamUnit packet = (StreamUnit)result.AsyncState;
            //...................................................
            try
            {
                packet.Size = TcpSocket.EndReceive(result);
            }
            catch
            {
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|SERVER| Failed on async receiver CB  | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                // The same retry-or-stop rule as at start: each failed EndReceive either re-posts
                // through a new call or, past the limit, stops the chain.
                if (_Z_IsReachReadFailsLimit()) StopReceiving = true;
                else _Z_StartTcpAsyncIOCPPerPlayer();
                packet._Z_DestroyPacket();
                packet = null;
                return;
            }
            // A stopped connection, a player marked for deletion or a zero-byte read (peer closed)
            // ends the chain: the packet is returned and no new receive is posted.
            if (player.IsMarkedForDeletion || StopReceiving || lobby.IsShuttingDown || packet.Size == 0)
            {
                packet._Z_DestroyPacket();
                packet = null;
                return;
            }
            //Start again passUP....
            _Z_StartTcpAsyncIOCPPerPlayer();
            //Debug Lobby Activity
            if (lobby.DebugLog.Enabled)
            {
                if (lobby.Receiver.ReceiveStats.Enabled)
                {
                    lobby.Receiver.ReceiveStats.PacketsCount++;
                    lobby.Receiver.ReceiveStats.BytesCount += packet.Size;
                }
            }
            //Insert Incomming data to Garbage Test System....
            if (packet.Size > 0)
            {
                // The next receive is already posted above, so it can be in flight while this
                // packet is tested; the size check here always holds, because zero-size reads left
                // earlier.
                AgnosticIO._Z_GarbageTest(packet);
            }
            //.....................................
            packet = null;
            // A completed read ends any failure streak.
            LastReadFailed = false;
        }
        #endregion
        #region TCP_OIO_PRIORITY
        //------------------------------------------------------------
        internal bool _Z_StartTcpAsyncOVERLAPPEDPerPlayer()
        {
            // Each call points ReceiveArgs at a new pooled buffer, attaches the completion handler
            // and stores the packet in UserToken; the completion undoes all three before
            // re-arming, so each read has exactly one subscription.
            if (player.IsMarkedForDeletion || StopReceiving || !lobby.IsRunning || lobby.IsShuttingDown) return false;
            StreamUnit packet = lobby.Receiver.PacketPool.GetPacket();
            bool failed = false;
            ReceiveArgs.SetBuffer(packet.Buffer, 0, packet.Buffer.Length);
            //Create a simple event for Async behaviour...
            ReceiveArgs.Completed += new EventHandler<SocketAsyncEventArgs>(_Z_TcpAsyncOVERLAPPEDPerPlayerCB);
            ReceiveArgs.UserToken = packet;
            try
            {
                // ReceiveArgs returning false means the operation finished synchronously and
                // Completed will not be raised, so the handler is called by hand; a synchronous
                // finish with no bytes, whether from a close or an error, counts as a failure.
                if (!TcpSocket.ReceiveAsync(ReceiveArgs)) { if (ReceiveArgs.BytesTransferred > 0) ThreadPool.QueueUserWorkItem(state => _Z_TcpAsyncOVERLAPPEDPerPlayerCB(TcpSocket, (SocketAsyncEventArgs)state), ReceiveArgs); else failed = true; } // completed at once: handle data on a pool thread
            }
            catch
            {
                failed = true;
            }
            //Handle result....
            if ((failed))
            {
                // The failure path undoes all three setup steps so the retry below can attach them
                // again without doubling the handler.
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_TcpAsyncOVERLAPPEDPerPlayerCB);
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                packet._Z_DestroyPacket();
                packet = null;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|SERVER| Failed on starting async IOCP receiver | Player = " +
                    player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                // Below the limit it retries by recursion exactly as the BeginReceive start does,
                // with each retry raising the streak.
                if (_Z_IsReachReadFailsLimit()) StopReceiving = true;
                else _Z_StartTcpAsyncOVERLAPPEDPerPlayer();
                return false;
            }
            else return true;
        }
        //----------------------Special callback we must control here faults here-----------------
        internal void _Z_TcpAsyncOVERLAPPEDPerPlayerCB(Object sender, SocketAsyncEventArgs e)
        {
            // When the connection is stopping this returns before touching ReceiveArgs, so the
            // handler stays attached and the packet stays in UserToken.
            if (player.IsMarkedForDeletion || StopReceiving || lobby.IsShuttingDown) return;
            // The packet comes from ReceiveArgs.UserToken; in both the raised event and the queued
            // call, e is this same ReceiveArgs.
            StreamUnit packet = (StreamUnit)ReceiveArgs.UserToken;
            if ((int)e.SocketError != (int)SocketError.Success)
            {
                //Destroy static event...
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_TcpAsyncOVERLAPPEDPerPlayerCB);
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                packet._Z_DestroyPacket();
                packet = null;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W|SERVER| Failed on async OVERLAPPED receiver | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString() + " | ERROR  = " + e.SocketError.ToString());
                }
                if (_Z_IsReachReadFailsLimit()) StopReceiving = true;
                else _Z_StartTcpAsyncIOCPPerPlayer();
            }
            else
            {
                //Success async overlapped IO operation....return this result to main Biz...
                if (e.BytesTransferred > 0)
                {
                    // The byte count comes from BytesTransferred, since the event args carry it
                    // rather than a return value.
                    packet.Size = e.BytesTransferred;
                    //Debuggin Lobby Activity...
                    if (lobby.DebugLog.Enabled)
                    {
                        if (lobby.Receiver.ReceiveStats.Enabled)
                        {
                            lobby.Receiver.ReceiveStats.PacketsCount++;
                            lobby.Receiver.ReceiveStats.BytesCount += packet.Size;
                        }
                    }
                    //Insert Incomming data to Garbage Test System....
                    AgnosticIO._Z_GarbageTest(packet);
                }
                else
                {
                    //No match...return buffer to pool.....
                    packet._Z_DestroyPacket();
                }
                //Destroy static event...
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_TcpAsyncOVERLAPPEDPerPlayerCB);
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                packet = null;
                // The handler is detached and the buffer released before re-arming, because the
                // next start attaches and sets them again.
                LastReadFailed = false;
                //Start process of async over lapped reception again....
                _Z_StartTcpAsyncOVERLAPPEDPerPlayer();
            }
        }
        #endregion
        #region TCP_POLL_SELECT_METHODS
        //-------------------------------------------------------------
        internal void _Z_DoPollSelectReadAsyncIOCP()
        {
            // Starts a single read and does not re-post it; IsPollReading stays true until the
            // read ends, so whatever triggers poll-select reads can check isReading before
            // starting another.
            IsPollReading = true;
            StreamUnit packet = lobby.Receiver.PacketPool.GetPacket();
            try
            {
                // The callback runs inline even on synchronous completion, which is fine here
                // because it never posts another receive.
                TcpSocket.BeginReceive(packet.Buffer, 0, packet.Buffer.Length, SocketFlags.None, new AsyncCallback(_Z_AsyncRecieverPollSelectCB_IOCP), packet);
            }
            catch
            {
                packet._Z_DestroyPacket();
                packet = null;
                IsPollReading = false;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W|SERVER| Failed on starting async receiver on PollSelect | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                // The return value is ignored because the limit check itself marks the player for
                // deletion when the streak gets too long.
                _Z_IsReachReadFailsLimit();
            }
        }
        //-----------------------------------------------------------
        internal void _Z_AsyncRecieverPollSelectCB_IOCP(System.IAsyncResult result)
        {
            StreamUnit packet = (StreamUnit)result.AsyncState;
            //............................
            try
            {
                // EndReceive gives the byte count for the read started in
                // _Z_DoPollSelectReadAsyncIOCP; a throw is counted as a read failure.
                packet.Size = TcpSocket.EndReceive(result);
            }
            catch
            {
                packet._Z_DestroyPacket();
                packet = null;
                IsPollReading = false;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W| Failed on async receiver CB | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                _Z_IsReachReadFailsLimit();
                return;
            }
            // Cleared before the data is processed, so a new poll-select read may start while this
            // packet is still in the garbage test.
            IsPollReading = false;
            //Received something do process....
            if (packet.Size > 0)
            {
                //Debuggin Lobby Activity...
                if (lobby.DebugLog.Enabled)
                {
                    if (lobby.Receiver.ReceiveStats.Enabled)
                    {
                        lobby.Receiver.ReceiveStats.PacketsCount++;
                        lobby.Receiver.ReceiveStats.BytesCount += packet.Size;
                    }
                }
                //Insert Incomming data to Garbage Test System....
                AgnosticIO._Z_GarbageTest(packet);
            }
            else
            {
                //No match...return buffer to pool.....
                packet._Z_DestroyPacket();
            }
            //.......................
            packet = null;
            LastReadFailed = false;
        }
        //-----------------------------------------------------------
        internal void _Z_DoPollSelectReadAsyncOVERLAPPED()
        {
            // Same setup as the ReceiveAsync chain, but it attaches
            // _Z_AsyncRecieverPollSelectCompleted and never re-arms itself.
            IsPollReading = true;
            StreamUnit packet = lobby.Receiver.PacketPool.GetPacket();
            //.............................................
            bool failed = false;
            ReceiveArgs.SetBuffer(packet.Buffer, 0, packet.Buffer.Length);
            //Create a simple event for Async behaviour...
            ReceiveArgs.Completed += new EventHandler<SocketAsyncEventArgs>(_Z_AsyncRecieverPollSelectCompleted);
            ReceiveArgs.UserToken = packet;
            try
            {
                // Since nothing re-arms here, a synchronous completion can be handled inline on
                // the calling thread without nesting.
                if (!TcpSocket.ReceiveAsync(ReceiveArgs)) { if (ReceiveArgs.BytesTransferred > 0) _Z_AsyncRecieverPollSelectCompleted(TcpSocket, ReceiveArgs); else failed = true; } // completed at once: handle data now
            }
            catch
            {
                failed = true;
            }
            //Handle result....
            if ((failed))
            {
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_AsyncRecieverPollSelectCompleted);
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                packet._Z_DestroyPacket();
                packet = null;
                IsPollReading = false;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W|SERVER| Failed on starting async overlapped receiver on PollSelect | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString());
                }
                // The failure is only counted; no retry is made, and the next read waits for the
                // caller.
                _Z_IsReachReadFailsLimit();
            }
        }
        //-----------------------------------------------------------
        internal void _Z_AsyncRecieverPollSelectCompleted(object sender, SocketAsyncEventArgs e)
        {
            // UserToken holds the pooled packet set when the read started; e is ReceiveArgs here.
            StreamUnit packet = (StreamUnit)e.UserToken;
            //..................
            if ((int)e.SocketError != (int)SocketError.Success)
            {
                //Destroy static event...
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_AsyncRecieverPollSelectCompleted);
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                IsPollReading = false;
                packet._Z_DestroyPacket();
                packet = null;
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W| Failed on async OIO receiver | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + ReadFailsCount.ToString() + " | ERROR  = " + e.SocketError.ToString());
                }
                // Counts the failure after fully detaching, so ReceiveArgs is free for the next
                // poll-select read.
                _Z_IsReachReadFailsLimit();
            }
            else
            {
                //Received something do process....
                if (e.BytesTransferred > 0)
                {
                    packet.Size = e.BytesTransferred;
                    //Debuggin Lobby Activity...
                    if (lobby.DebugLog.Enabled)
                    {
                        if (lobby.Receiver.ReceiveStats.Enabled)
                        {
                            lobby.Receiver.ReceiveStats.PacketsCount++;
                            lobby.Receiver.ReceiveStats.BytesCount += packet.Size;
                        }
                        // Logs only the size; the data field is a fixed placeholder rather than
                        // the packet contents.
                        if (lobby.Config.ShowReceivedPackets)
                        {
                            lobby.DebugLog.InsertMessage("M|SERVER| SHOW PACKET | ASYNC_POLL_SELECT_COMPLETION RECEIVED | Size = " + packet.Size.ToString() + " | Data = X");
                        }
                    }
                    //Insert Incomming data to Garbage Test System....
                    AgnosticIO._Z_GarbageTest(packet);
                }
                else
                {
                    //No match...return buffer to pool.....
                    packet._Z_DestroyPacket();
                }
                //Destroy static event...
                ReceiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_AsyncRecieverPollSelectCompleted);
                // The same detach-and-release happens on success, so ReceiveArgs is free for the
                // next read whatever the outcome.
                ReceiveArgs.SetBuffer(null, 0, 0);
                ReceiveArgs.UserToken = null;
                IsPollReading = false;
                packet = null;
                LastReadFailed = false;
            }
        }
        #endregion

        //-----------------------------USER MESSAGE SENDER---------------------------------
        #region USER_MESSAGE_SENDER
        #region IOCP_Sender
        //-----------------------------------------------------------------------------------
        internal void _Z_AsyncSenderCB(System.IAsyncResult result)
        {
            // AsyncState is the send object that holds Buffer and Size; EndSend returns how many
            // of those bytes the socket accepted.
            _Z_SSendAObj sendObj = (_Z_SSendAObj)result.AsyncState;
            int sent = 0;
            try
            {
                sent = TcpSocket.EndSend(result);
            }
            catch
            {
                //In case of sended fail...
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|SERVER| E-ASYNC_IOCP SENDER | FAILED | Player = " +
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + SendFailsCount.ToString());
                }
                // A failed send counts toward the send limit and releases the send object; no
                // pending tail is kept for it.
                _Z_IsReachPlayerSendFailsLimit();
                sendObj._Z_DestroyPacket();
                sendObj = null;
                IsSending = false;
                return;
            }
            //Message sended sucessfull...
            if (lobby.DebugLog.Enabled)
            {
                if (lobby.Config.ShowSentPackets)
                {
                    //Show sended packet...
                    string text = Encoding.UTF8.GetString(sendObj.Buffer, 0, sendObj.Size);
                    lobby.DebugLog.InsertMessage("M|SERVER| SHOW PACKET | ASYNC_IOCP SENDED | Size = " + sendObj.Size.ToString() + " | Data = " + text);
                }
                if (lobby.Sender.SendEngine.SendStats.Enabled)
                {
                    lobby.Sender.SendEngine.SendStats.PacketsCount++;
                    // Adds the bytes actually accepted, which can be fewer than Size.
                    lobby.Sender.SendEngine.SendStats.BytesCount += sent;
                }
            }
            //..............................................................
            //Check for not enought sended bytes
            if (sent != sendObj.Size)
            {
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("W| SENDED BYTES NOT COMPLETED | Bytes length = " + sendObj.Buffer.Length.ToString() + " | Sended = " + sent.ToString());
                    lobby.DebugLog.InsertMessage("M| Saving remaining bytes for next send...");
                }
                // Keeps the unsent tail: with Size 100 and sent 60, PendingSendBytes gets 40
                // bytes, copied from Buffer[60] to Buffer[99].
                PendingSendBytes = new byte[sendObj.Size - sent];
                for (int z = 0; z < PendingSendBytes.Length; z++)
                {
                    PendingSendBytes[z] = sendObj.Buffer[sent + z];
                }
            }
            //..............................................................
            sendObj._Z_DestroyPacket();
            sendObj = null;
            LastSendFailed = false;
            // Reaching here ends any send failure streak and frees the connection for another
            // send.
            IsSending = false;
        }
        #endregion
        #region TCP_OPERLAPPED_SENDER
        //--------------------------------------------------------
        internal void _Z_OnSendOverLappedCompletion(Object sender, SocketAsyncEventArgs e)
        {
            // Works only from the event args, so the buffer, offset and count must be those of the
            // SendAsync that completed.
            if ((int)e.SocketError != (int)SocketError.Success)
            {
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("EVLETIX | E | SERVER | E-ASYNC_OVERLAPPED_IO SENDER | FAILED | Player = " + 
                        player.UID.ToString() + ":" + player.Name + " | Fails Count = " + SendFailsCount.ToString() + " | ERROR = " + e.SocketError.ToString());
                }
                _Z_IsReachPlayerSendFailsLimit();
                // The handler is detached on both outcomes, so it has to be attached again before
                // the next SendAsync on these args.
                e.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_OnSendOverLappedCompletion);
                IsSending = false;
            }
            else
            {
                //Some debug hooks...
                if (lobby.DebugLog.Enabled)
                {
                    if (lobby.Config.ShowSentPackets)
                    {
                       string text = " X ";
                        lobby.DebugLog.InsertMessage("M|SERVER| SHOW PACKET | ASYNC_OVERLAPPED_IO SENDED | Size = " + e.BytesTransferred.ToString() + " | Data = " + text);
                    }
                    if (lobby.Sender.SendEngine.SendStats.Enabled)
                    {
                        lobby.Sender.SendEngine.SendStats.PacketsCount++;
                        // The stats count BytesTransferred, the bytes actually sent, rather than
                        // the requested Count.
                        lobby.Sender.SendEngine.SendStats.BytesCount += e.BytesTransferred;
                    }
                }
                //Check for not enought sended bytes
                if (e.BytesTransferred != e.Count)
                {
                    if (lobby.DebugLog.Enabled)
                    {
                        lobby.DebugLog.InsertMessage("EVLETIX | W | SENDED BYTES NOT COMPLETED | Bytes length = " + e.Buffer.Length.ToString() + " | Sended = " + e.Count.ToString());
                        lobby.DebugLog.InsertMessage("EVLETIX | M | Saving remaining bytes for next send...");
                    }
                    // Keeps the unsent tail from the args' own window: with Offset 10, Count 100
                    // and BytesTransferred 60, 40 bytes are copied from Buffer[70] to Buffer[109].
                    PendingSendBytes = new byte[e.Count - e.BytesTransferred];
                    for (int z = 0; z < PendingSendBytes.Length; z++)
                    {
                        PendingSendBytes[z] = e.Buffer[e.Offset + e.BytesTransferred + z];
                    }
                }
                //.........................
                e.Completed -= new EventHandler<SocketAsyncEventArgs>(_Z_OnSendOverLappedCompletion);
                LastSendFailed = false;
                IsSending = false;
            }
        }
        #endregion
        //----------------------------------------
        internal bool _Z_IsReachPlayerSendFailsLimit()
        {
            // A missing sender counts as having reached the limit and leaves the counters
            // untouched.
            if (lobby.Sender == null) return true;
            if (LastSendFailed)
            {
                // A new failure after a success starts the streak at 1, and each further failure
                // in a row adds one.
                SendFailsCount++;
            }
            else
            {
                SendFailsCount = 1;
            }
            LastSendFailed = true;
            //..........................................
            if (SendFailsCount > lobby.Sender.MaxSendFails)
            {
                // A player already marked returns true with no second message, so across the three
                // limit checks at most one deletion message is queued per player.
                if (player == null || player.IsMarkedForDeletion) return true;
                player.IsMarkedForDeletion = true;
                // TickCount is in milliseconds, so deletion is due DeletionDelay plus 300 ms from
                // now.
                player.DeletionTime = Environment.TickCount + lobby.Config.DeletionDelay + 300;
                //...................
                MessageState message = new MessageState();
                message.Type = MessageType.SYSDATA;
                message.Code = 166;
                message.Data.PlayerUID = player.UID;
                message.Data.PlayerName = player.Name;
                // Queues a SYSDATA message with code 166, carrying the player's UID and name,
                // through the lobby's message manager.
                lobby.MessageMngr.AddMessage(message);
                //......................
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|Server| Player disconnected due to MAX SEND FAILS   | Player = " + player.UID.ToString() + ":" + player.Name);
                    lobby.DebugLog.InsertMessage("M|Server| Player automatically scheduled for deletion | Player = " + player.UID.ToString() + ":" + player.Name);
                }
                return true;
            }
            else return false;
        }
        //-------------------------------------------
        internal bool _Z_IsReachReadFailsLimit()
        {
            if (lobby.Receiver == null) ReadFailsCount += 100;
            //.........................................
            if (LastReadFailed)
            {
                ReadFailsCount++;
            }
            else
            {
                ReadFailsCount = 1;
            }
            LastReadFailed = true;
            //..........................................
            if (ReadFailsCount > lobby.Receiver.Limits.MaxReadFails)
            {
                if (player == null || player.IsMarkedForDeletion) return true;
                player.IsMarkedForDeletion = true;
                player.DeletionTime = Environment.TickCount + lobby.Config.DeletionDelay + 300;
                //...................
                MessageState message = new MessageState();
                message.Type = MessageType.SYSDATA;
                message.Code = 167;
                message.Data.PlayerUID = player.UID;
                message.Data.PlayerName = player.Name;
                // Same scheduling as the send limit, queued under code 167.
                lobby.MessageMngr.AddMessage(message);
                //......................
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|Server| Player disconnected due to MAX RECEIVE FAILS | Player = " + player.UID.ToString() + ":" + player.Name);
                    lobby.DebugLog.InsertMessage("M|Server| Player automatically scheduled for lobby disconnection | Player = " + player.UID.ToString() + ":" + player.Name);
                }
                return true;
            }
            else return false;
        }
        //-------------------------------------------
        internal bool _Z_IsReachPlayerGarbageFailsLimit()
        {
            // A missing garbage monitor counts as having reached the limit and leaves the counters
            // untouched.
            if (lobby.GarbageMonitor == null) return true;
            if (LastGarbageFailed)
            {
                GarbageFailsCount++;
            }
            else
            {
                GarbageFailsCount = 1;
            }
            LastGarbageFailed = true;
            //..........................................
            if (GarbageFailsCount > lobby.Config.MaxGarbageFails)
            {
                if (player == null || player.IsMarkedForDeletion) return true;
                player.IsMarkedForDeletion = true;
                player.DeletionTime = Environment.TickCount + lobby.Config.DeletionDelay + 300;
                //...................
                MessageState message = new MessageState();
                message.Type = MessageType.SYSDATA;
                message.Code = 168;
                message.Data.PlayerUID = player.UID;
                message.Data.PlayerName = player.Name;
                // Same scheduling as the other two limits, queued under code 168.
                lobby.MessageMngr.AddMessage(message);
                //......................
                if (lobby.DebugLog.Enabled)
                {
                    lobby.DebugLog.InsertMessage("E|Server| Player disconnected due to MAX GARBAGE FAILS | Player = " + player.UID.ToString() + ":" + player.Name);
                    lobby.DebugLog.InsertMessage("M|Server| Player automatically scheduled for lobby disconnection | Player = " + player.UID.ToString() + ":" + player.Name);
                }
                return true;
            }
            else return false;
        }
        #endregion
        //-----------------------------------------

        //-----------------------------------------
    }
    //------------------------------Management Classes STRUCTS------------------------------
    //--------------------------------------------------------------
    internal class _Z_MirrorInfo
    {
        /// <summary>
        /// Pairs a source and a target player UID with an index; ZU000000611 reads and writes that
        /// same Index field.
        /// </summary>
        internal uint SourceUID = 0;
        internal uint TargetUID = 0;
        internal int Index = 0;
        internal int ZU000000611 { get { return Index; } set { Index = value; } }
    }
}
