/*
 * Reports receiver statistics for a lobby server or client. Scan, receive and byte counters sit in
 * scanCount, receiveCount and receiveBytes, can be reached under several internal alias names, and
 * are guarded by syncRoot. Reset does anything only while Enable is true and only for a server. It
 * then snapshots the socket table and the async worker's pending count and moves the counters into
 * the Total properties, zeroing them.
 */
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    public class ReceiverStatus
    {
        private LobbyServer server;
        private LobbyClient client;
        internal bool isServer, enabled;
        internal int initialCapacity, currentSize, usedRowItem;
        internal object syncRoot;
        internal object statusLock { get { return this.syncRoot; } }
        internal bool isEnabled { get { return this.enabled; } }
        internal bool Enabled { get { return this.enabled; } }
        /// <summary>
        /// pollCount is scanCount, readCount and PacketsCount are receiveCount, and readBytes and
        /// BytesCount are receiveBytes, so a write through any alias changes the shared field.
        /// </summary>
        internal int pollCount { get { return this.scanCount; } set { this.scanCount = value; } }
        internal int readCount { get { return this.receiveCount; } set { this.receiveCount = value; } }
        internal int PacketsCount { get { return this.receiveCount; } set { this.receiveCount = value; } }
        internal int readBytes { get { return this.receiveBytes; } set { this.receiveBytes = value; } }
        internal int BytesCount { get { return this.receiveBytes; } set { this.receiveBytes = value; } }
        internal int scanCount, receiveCount, receiveBytes, totalScanCount, totalReceiveCount, totalReceiveBytes;
        internal int pendingAsyncCount;
        /// <summary>
        /// A non-null server makes this a server status, and the client argument is then ignored.
        /// The lock object is created here.
        /// </summary>
        internal ReceiverStatus(LobbyServer _ls, LobbyClient _lsc)
        {
            if (_ls != null)
            {
                this.isServer = true;
                this.server = _ls;
            }
            else
            {
                this.isServer = false;
                this.client = _lsc;
            }
            this.enabled = false;
            this.initialCapacity = 0;
            this.currentSize = 0;
            this.usedRowItem = 0;
            syncRoot = new object();
            this.scanCount = 0;
            this.receiveCount = 0;
            this.receiveBytes = 0;
            this.totalScanCount = 0;
            this.totalReceiveCount = 0;
            this.totalReceiveBytes = 0;
        }
        /// <summary>
        /// Server() dereferences both server and syncRoot, so no Reset with Enable true may follow
        /// this.
        /// </summary>
        internal void _Z_CleanUp()
        {
            this.client = null;
            this.server = null;
            this.syncRoot = null;
        }

        public bool Enable
        {
            get { return this.enabled; }
            set
            {
                this.enabled = value;
            }
        }
        public int TablelistInitialCapacity { get { return this.initialCapacity; } }
        public int TablelistCurrentSize { get { return this.currentSize; } }
        public int TablelistUsedRowItem { get { return this.usedRowItem; } }
        public int TotalPlayerReadScanCount { get { return this.totalScanCount; } }
        public int TotalReceiveCount { get { return this.totalReceiveCount; } }
        public int TotalReceiveBytes { get { return this.totalReceiveBytes; } }
        public int PendingConcurrentAsyncReceiverCount { get { return this.pendingAsyncCount; } }
        public void Reset()
        {
            if (!this.enabled) return;
            if (this.isServer) Server(); else Client();
        }
        private void Client() { return; }
        private void Server()
        {
            if (!this.enabled) return;
            this.initialCapacity = this.server.Settings.ReceiverCapacity;
            // Counts entries whose IsFree is false while holding the socket table's lock, so the
            // used count matches the Items.Count read under the same lock.
            lock (this.server.Receiver.SocketTable.SyncRoot) { 
                this.currentSize = this.server.Receiver.SocketTable.Items.Count;
                this.usedRowItem = 0; 
                foreach (StreamUnit player in this.server.Receiver.SocketTable.Items)
                    if (!player.IsFree) this.usedRowItem++;
            }
            // This lock is taken after the table lock is released, so the two are never held
            // together here. Each counter is copied and zeroed under syncRoot, so an update made
            // under syncRoot is not lost between the copy and the zeroing.
            lock (syncRoot)
            {
                this.totalScanCount = this.scanCount; this.scanCount = 0;
                this.totalReceiveCount = this.receiveCount; this.receiveCount = 0;
                this.totalReceiveBytes = this.receiveBytes; this.receiveBytes = 0;
            }
            this.pendingAsyncCount = this.server.Receiver.AsyncWorker.PendingCount;
        } // Server()
    } // class 'ReceiverStatus'
} // end of namespace
