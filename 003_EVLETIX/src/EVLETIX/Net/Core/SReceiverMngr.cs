using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    public sealed class SReceiverMngr
    {
        #region Constructor & Destructor

        internal SReceiverMngr(LobbyServer host)
        {
            this.host = host;
            PingPongTimeOut = new PingPong();

            _Z_Initialize();
        }

        #endregion

        #region Z_Internals

        internal void _Z_Initialize()
        {
            maxIoAttempts = 1024;
            maxFailCounts = 5;
            pollTimeout = 16;
            listLockFlag = 0;

            //  For delay manager.
            bufferBlocksTblMaxOverrun = 100;
            maxBufferQueAlert = 50;
            bufferQueAlertLimit = 50;

            PingPongTimeOut.SendPingMs = 0;
            PingPongTimeOut.MaxPongTimeoutMs = 5000;
            PingPongTimeOut.PiggyBackData = null;
            PingPongTimeOut.PiggyBackType = 0;
        }

        #endregion

        #region Internal Variables

        /// <summary>
        ///  SReceiver attempt to do output on either I/O.
        ///  After this attempts amount exceeds the authorized value,
        ///  then SReceiver will activate counter 1.
        /// </summary>
        internal int maxIoAttempts;

        internal int receiveQueueLimit;

        /// <summary>
        ///  For TCP read fail count limit. 
        ///  Once this limit hits, read fail counter 2 will start to act.
        /// </summary>
        internal int maxFailCounts;

        /// <summary>
        ///  Time limit before receiver issues polling or select.
        /// </summary>
        internal int pollTimeout;
        internal int ZU000000035; // socket buffer size
        internal int ZU000000123; // receiver buffer size
        internal int PendingCount { get { return busyPlayerCount; } }
        internal int MaxReadFails { get { return maxFailCounts; } }

        /// <summary>
        ///  Number of players skipped by the receiver because
        ///  a read on them is still in progress.
        /// </summary>
        internal int busyPlayerCount;

        /// <summary>
        ///  Lock player access to the list, but some 
        ///  function access the list by passing this list
        ///  to their internal container. If this case
        ///  happen then all sorts of exception would appear.
        /// </summary>
        internal int listLockFlag;

        /// <summary>
        ///  For delay manager.
        /// </summary>
        internal int bufferBlocksTblMaxOverrun;
        internal int maxBufferQueAlert;
        internal int bufferQueAlertLimit;

        #endregion

        #region Public Variables & Properties

        public PingPong PingPongTimeOut;
        private LobbyServer host;

        public int MaxFailCounts
        {
            get
            {
                return maxFailCounts;
            }
            set
            {
                maxFailCounts = value;
            }
        }
        public int MaxBufferQueAlert
        {
            get
            {
                return maxBufferQueAlert;
            }
            set
            {
                maxBufferQueAlert = value;

                if (maxBufferQueAlert > 0)
                    bufferQueAlertLimit = value;
                else
                    bufferQueAlertLimit = 50;
            }
        }
        public int BufferBlocksTblMaxOverrun
        {
            get
            {
                return bufferBlocksTblMaxOverrun;
            }
            set
            {
                bufferBlocksTblMaxOverrun = value;
            }
        }
        public ReceiverStatus TableStatus
        {
            get
            {
                return host.receiver.receiverStatus;
            }
        }

        #endregion
    }
}
