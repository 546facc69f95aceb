using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using EVLETIX.Net.Enum;
using ZCommon;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Moves received bytes into receivePool, either from a blocking loop (ReceiveLoop) or from
    /// chained asynchronous receives (StartReceiving). Each frame, DequeueMessages moves units from
    /// receivePool into messageQueue and hands them on.
    /// </summary>
    public class CReceiverMngr
    {
        // >>>>>>>>>> LOCAL OBJECT

        internal LobbyClient lobbyClient;

        // >>>>>>>>>> PUBLIC PROPERTY

        internal ReceivedStreamQueue receivePool;
        internal StreamPoolQueue messageQueue;

        // whole packet size to be received
        internal int packetSize;
        // max packet size to be received
        internal int maxPacketSize;
        // is this receiving thread aborted?
        internal bool isAborted;
        // receiving fails flag
        internal bool isReceiveFailed;
        // receiving fails count
        internal int receiveFailCount;
        // async receive flag
        private bool useSecondArgs;
        // socket event args 1
        private SocketAsyncEventArgs receiveArgs1;
        // socket event args 2
        private SocketAsyncEventArgs receiveArgs2;
        // thread member
        internal Thread receiverThread;
        // latest time GetTick()
        internal int lastTick;
        // pending queing message
        internal bool isQueuePending;

        // >>>>>>>>>> HELGHAN LOCAL

        private bool isPoolLocked = false;
        private StreamUnit pendingPacket = null;

        // receiving started (async mode) / receiver thread alive
        internal bool m_boIsReceiverThreadAlive = false;
        internal StreamPoolQueue m_PacketStore { get { return messageQueue; } set { messageQueue = value; } }
        internal int m_nSocketBufferSize { get { return packetSize; } set { packetSize = value; } }
        internal int ZU000000035 { get { return packetSize; } set { packetSize = value; } }
        internal int m_nReceiverBufferSize { get { return maxPacketSize; } set { maxPacketSize = value; } }
        internal int ZU000000123 { get { return maxPacketSize; } set { maxPacketSize = value; } }
        internal bool ZU000000282 { get { return isQueuePending; } set { isQueuePending = value; } }
        internal int ZU000000283 { get { return lastTick; } set { lastTick = value; } }
        /// <summary>
        /// isAborted is set before Release so that a receive completing afterwards returns at its
        /// first check instead of pushing into the disposed pool.
        /// </summary>
        internal void m_Dispose() { isAborted = true; Release(); }

        // per frame: keeps one asynchronous receive pending, then reads what arrived
        internal void m_ThreadMain()
        {
            lock (this) // Update and a blocking request's thread both come here: the flag is read and set by one at a time, so one receive is pending
                if (lobbyClient.m_Setting.ZU000000115 == CReceiverMode.Asynchronous && !m_boIsReceiverThreadAlive && !isAborted)
                    m_boIsReceiverThreadAlive = StartReceiving();
            DequeueMessages();
        }

        // >>>>>>>>>> PUBLIC PROPERTY

        /// <summary>
        /// This is special member to control receiving behaviour for network updater in the form of several stream.
        /// Useful for application protocol which having ping-pong requirement.
        /// </summary>
        public PingPong PingPongTimeOut;

        //// >>>>>>>>>> PUBLIC METHOD

        // constructor
        internal CReceiverMngr(LobbyClient client)
        {
            lobbyClient = client;
            receivePool = new ReceivedStreamQueue(lobbyClient.m_Setting.ZU000000080);
            PingPongTimeOut = new PingPong();
            Initialize();
        }

        // internal process
        internal void Initialize()
        {
            // isAborted starts true, so neither receive path and IsReceiving report activity until
            // it is cleared.
            isAborted = true;
            isReceiveFailed = false;
            receiveFailCount = 0;
            useSecondArgs = false;
            receiveArgs1 = new SocketAsyncEventArgs();
            receiveArgs2 = new SocketAsyncEventArgs();
            PingPongTimeOut.SendPingMs = 0;
            PingPongTimeOut.MaxPongTimeoutMs = 5000;
        }

        // internal process
        internal void Release()
        {
            if (receivePool != null)
            {
                receivePool.Dispose();
                receivePool = null;
            }
        }

        // main thread loop
        internal void ReceiveLoop()
        {
            int iReceive = 0;
            bool bError = false;
            byte[] recvData = null;
            // Every pass allocates a new buffer of ZU000000123 bytes, so the array handed to Push
            // is never written by a later Receive.
            while (((lobbyClient.m_boClientServiceStarted)) && (!isAborted) && (!lobbyClient.ZU000000038))
            {
                iReceive = 0;
                bError = false;
                recvData = new byte[lobbyClient.ZU000000034.ZU000000123];
                try
                {
                    // ATTN: a blocking sync call
                    iReceive = lobbyClient.m_Setting.ZU000000129.Receive(recvData, 0, recvData.Length, SocketFlags.None);
                    // Receive returning 0 means the peer closed the connection, and it is counted
                    // as a failure just like an exception.
                    if (iReceive == 0) bError = true;
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (lobbyClient.ZU000000030.ZU000000027)
                    {
                        lobbyClient.ZU000000030.InsertMessage("W| Failed on ThreadClientReceiver() | Fails count = " + receiveFailCount);
                    }
                    if (CheckReceiveFailure())
                    {
                        break;
                    }
                    recvData = null;
                }
                else
                {
                    if ((lobbyClient.ZU000000030.ZU000000027) && (lobbyClient.m_Setting.ZU000000092))
                    {
                        string szDebug = Encoding.UTF8.GetString(recvData, 0, iReceive);
                        lobbyClient.ZU000000030.InsertMessage("TRECEIVE | Size " + iReceive + " | Packet = " + szDebug);
                    }
                    if (iReceive > 0)
                    {
                        receivePool.Push(recvData, iReceive, false);
                    }
                    // Any successful read clears isReceiveFailed, so the next failure restarts the
                    // count at 0.
                    isReceiveFailed = false;
                    recvData = null;
                }
            }
            return; // the thread ends here (was receiverThread.Abort(), not supported on .NET 10)
        }

        // returns true if an receiving is initiated
        internal bool StartReceiving()
        {
            if (!((lobbyClient.m_boClientServiceStarted)) || (isAborted) || lobbyClient.ZU000000038)
                return false;

            bool bError = false;

            // The two SocketAsyncEventArgs alternate, so the next receive started from inside
            // OnReceiveCompleted never reuses the args whose completion is still being handled.
            if (useSecondArgs)
            {
                // A fresh buffer per receive keeps the array passed to Push unchanged by the next
                // receive.
                byte[] recvData2 = new byte[maxPacketSize];
                receiveArgs2.SetBuffer(recvData2, 0, recvData2.Length);
                // Completed is attached before ReceiveAsync and detached on every exit path. Each
                // args therefore carries at most one handler, and a second attach would run
                // OnReceiveCompleted twice per completion.
                receiveArgs2.Completed += new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                useSecondArgs = false;
                try
                {
                    // When ReceiveAsync returns false it finished synchronously and Completed will
                    // not fire, so data is handled inline. A synchronous completion without data
                    // counts as an error.
                    if (!lobbyClient.m_Setting.ZU000000129.ReceiveAsync(receiveArgs2))
                    {
                        if (receiveArgs2.BytesTransferred > 0) OnReceiveCompleted(lobbyClient.m_Setting.ZU000000129, receiveArgs2); // completed at once with data: handle it now
                        else { receiveArgs2.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted); bError = true; }
                    }
                }
                catch
                {
                    receiveArgs2.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                    bError = true;
                }
            }
            else
            {
                byte[] recvData2 = new byte[maxPacketSize];
                receiveArgs1.SetBuffer(recvData2, 0, recvData2.Length);
                receiveArgs1.Completed += new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                useSecondArgs = true;
                try
                {
                    if (!lobbyClient.m_Setting.ZU000000129.ReceiveAsync(receiveArgs1))
                    {
                        if (receiveArgs1.BytesTransferred > 0) OnReceiveCompleted(lobbyClient.m_Setting.ZU000000129, receiveArgs1); // completed at once with data: handle it now
                        else { receiveArgs1.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted); bError = true; }
                    }
                }
                catch
                {
                    receiveArgs1.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                    bError = true;
                }
            }

            if (bError)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                {
                    lobbyClient.ZU000000030.InsertMessage("NETLIB|E| Failed to start receiving | Fails Count = " + receiveFailCount);
                }
                // After an error the call retries itself until CheckReceiveFailure reports the
                // limit.
                if (CheckReceiveFailure())
                    return false;
                return StartReceiving();
            }

            return true;
        }

        private void OnReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Every path detaches the handler before returning or starting the next receive.
            if (isAborted) { e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted); return; } // receiver stopped (disconnect/dispose): the pending receive just ends
            if (e.SocketError != SocketError.Success)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                {
                    lobbyClient.ZU000000030.InsertMessage("NETLIB|E| Failed on receive completed | " + e.SocketError.ToString() + " | Fails Count = " + receiveFailCount);
                }
                if (CheckReceiveFailure())
                {
                    e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                    return;
                }
                e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                StartReceiving();
                return;
            }
            else
            {
                e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
                if (e.BytesTransferred > 0)
                {
                    if (lobbyClient.ZU000000030.ZU000000027)
                    {
                        if (lobbyClient.m_Setting.ZU000000092)
                        {
                            string szDebug = " X ";
                            lobbyClient.ZU000000030.InsertMessage(".");
                            lobbyClient.ZU000000030.InsertMessage(".");
                            lobbyClient.ZU000000030.InsertMessage("NETLIB|M| RECEIVED STREAM | Size " + e.BytesTransferred + " | Packet = " + szDebug);
                        }
                    }
                    receivePool.Push(e.Buffer, e.BytesTransferred, false);
                }
                // A successful completion, even one with 0 bytes, clears the failure flag and
                // starts the next receive.
                isReceiveFailed = false;
                StartReceiving();
            }
        }

        // this method analyze whether receiving must be disabled?
        internal bool CheckReceiveFailure()
        {
            if (isReceiveFailed == true)
            {
                receiveFailCount++;
            }
            else
            {
                receiveFailCount = 0;
            }

            isReceiveFailed = true;

            if (receiveFailCount > lobbyClient.m_Setting.m_nMaxReceiverMngrContinuesFailsCount)
            {
                // this response from server is too late in timely manner, or server is dead
                if (lobbyClient.m_boConnected)
                {
                    MessageState raptorMessage = new MessageState();
                    raptorMessage.ZU000000262 = MessageType.SYSDATA;
                    raptorMessage.ZU000000270 = NetCommon.USRD_CODE.NET_ERROR_ON_MAXREADFAIL;
                    lobbyClient.MessageMngr.ProcessMessage(raptorMessage);
                    if (lobbyClient.ZU000000030.ZU000000027)
                    {
                        lobbyClient.ZU000000030.InsertMessage("NETLIB|M| Reaches maximum receiving fails count.");
                        lobbyClient.ZU000000030.InsertMessage("NETLIB|M| SYSTEM REQUESTED TO ABORT NETWORK OPERATION.");
                        lobbyClient.ZU000000030.InsertMessage("NETLIB|M| Expect system message : CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_MAXREADFAIL");
                    }
                }
                lobbyClient.ZU000000038 = true;
                isAborted = true;
                CommonHelper.DoBlockingDelay(100);
                return true;
            }
            return false;
        }

        // this method dequeue message from queue pool one at a time.
        internal void DequeueMessages()
        {
            // check should lock array occurs?
            if (isPoolLocked)
            {
                // determine the dequeued queue is empty and triggers
                // 'low' capability so the raptor can continuing queueing
                // ATTN: order must be in sequence
                NotifyQueueReadiness();
                // While a unit is pending, receivePool is left untouched, which keeps arrival
                // order. The held unit goes first once messageQueue has room.
                if (pendingPacket.ZU000000046 >= messageQueue.FreeSpace)
                {
                    lobbyClient.ZU000000030.InsertMessage("NETLIB|W| POOL SPACE FULL OCCUPIED.. DEQUEING MESSAGES...");
                    return;
                }
                messageQueue.Push(pendingPacket);
                pendingPacket.Dispose();
                pendingPacket = null;
                isPoolLocked = false;
                // determine the dequeued queue is empty and triggers
                // 'low' capability so the raptor can continuing queueing
                // ATTN: order must be in sequence
                NotifyQueueReadiness();
                if (lobbyClient.ZU000000030.ZU000000027)
                {
                    lobbyClient.ZU000000030.InsertMessage("NETLIB|W| PENDING packet queing is done...");
                }
                return;
            }

            // poolCount is read once, so units pushed during this loop wait for the next call.
            int poolCount = receivePool.GetCount();
            if (poolCount == 0 /* are pools contents a zero? */)
            {
                // determine the dequeued queue is empty and triggers
                // 'low' capability so the raptor can continuing queueing
                // ATTN: order must be in sequence
                NotifyQueueReadiness();
                return;
            }

            for (int iDeq = 0; iDeq < poolCount; iDeq++)
            {
                StreamUnit n = receivePool.Dequeue();
                if (n == null)
                    continue;
                // A unit needs free space strictly greater than its size. For example, a 100-byte
                // unit with FreeSpace 100 is held back as pendingPacket, and the rest of the units
                // stay in receivePool.
                if (n.ZU000000046 >= messageQueue.FreeSpace)
                {
                    pendingPacket = n;
                    isPoolLocked = true;
                    if (lobbyClient.ZU000000030.ZU000000027)
                    {
                        lobbyClient.ZU000000030.InsertMessage("NETLIB|W| PENDING packet queing in progress...");
                    }
                    return;
                }
                messageQueue.Push(n);
                n.Dispose();
                n = null;

                // determine the dequeued queue is empty and triggers
                // 'low' capability so the raptor can continuing queueing
                // ATTN: order must be in sequence
                NotifyQueueReadiness();
            }
        }

        // determine the dequeued queue is empty and triggers
        // 'low' capability so the raptor can continuing queueing
        private void NotifyQueueReadiness()
        {
            int qCount = 0;
            while (true)
            {
                qCount = messageQueue.ReadStream();
                if (qCount == 0)
                    return;
                // indicate the readiness of this client to the server
                // for receiving a new message
                lobbyClient.ZU000000064.ProcessReceivedData(messageQueue.OutputBuffer, qCount);
            }
        }

        // returns true if receiver is busy with receiving operation
        public bool IsReceiving()
        {
            if (isAborted)
                return false;
            return true;
        }
    }
}
