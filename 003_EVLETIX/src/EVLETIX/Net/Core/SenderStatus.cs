/*
 * Reports sender statistics for a lobby server or client. Reset does anything only while Enable is
 * true. It moves sendCount and sendBytes into the Total properties and zeroes them. For a server
 * it also sums every lobby player's send table and reads the sender's pending async count. On a
 * client instance Reset does nothing.
 */
using EVLETIX.Net.Enum;
namespace EVLETIX.Net.Core
{
    public class SenderStatus
    {
        private LobbyServer server;
        private LobbyClient client;
        internal bool isServer, enabled;
        internal int initialCapacity, currentSize, usedRowItem, sendCount, sendBytes;
        internal int totalSendCount, totalSendBytes, pendingAsyncCount;
        internal bool ZU000000027 { get { return this.enabled; } }
        internal bool Enabled { get { return this.enabled; } }
        /// <summary>
        /// PacketsCount and BytesCount are other names for sendCount and sendBytes.
        /// </summary>
        internal int PacketsCount { get { return this.sendCount; } set { this.sendCount = value; } }
        internal int BytesCount { get { return this.sendBytes; } set { this.sendBytes = value; } }
        /// <summary>
        /// A non-null server makes this a server status, and the client argument is then ignored.
        /// </summary>
        internal SenderStatus(LobbyServer _ls, LobbyClient _lsc)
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
            this.sendCount = 0;
            this.sendBytes = 0;
            this.totalSendCount = 0;
            this.totalSendBytes = 0;
        }
        internal void _Z_CleanUp()
        {
            this.client = null;
            this.server = null;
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
        public int TotalSendCount { get { return this.totalSendCount; } }
        public int TotalSendBytes { get { return this.totalSendBytes; } }
        public int PendingConcurrentSenderAsyncCount { get { return this.pendingAsyncCount; } }
        public void Reset()
        {
            if (!this.enabled) return;
            if (this.isServer) Server(); else Client();
        }
        private void Client() { return; }
        private void Server()
        {
            if (!this.enabled) return;
            // The table figures restart at 0 on each Reset, so with no players they stay 0,
            // initialCapacity included.
            this.currentSize = 0;
            this.usedRowItem = 0;
            this.initialCapacity = 0;
            int count = this.server.Lobby.PlayerTable.PlayerCount;
            if (count > 0)
            {
                this.initialCapacity = this.server.Settings.SenderCapacity;
                // Under the player table's lock, currentSize adds up each player's send table size
                // and usedRowItem adds up the used rows.
                lock (this.server.Lobby.PlayerTable.SyncRoot) foreach (SLobbyPlayer player in this.server.Lobby.PlayerTable.Players)
                    { this.currentSize += player.SendTable.Items.Count; this.usedRowItem += player.SendTable.UsedRows; }
                // Only currentSize is averaged, with integer division. Players with 10 and 21
                // items give 15, while used rows of 3 and 5 stay summed as 8. count is read before
                // the lock is taken.
                this.currentSize = this.currentSize / count;
            }
            this.totalSendCount = this.sendCount; this.sendCount = 0;
            this.totalSendBytes = this.sendBytes; this.sendBytes = 0;
            this.pendingAsyncCount = this.server.Sender.AsyncWorker.PendingCount;
        } // Server()
    } // class 'SenderStatus'
} // end of namespace
