/*
 * Reports messenger statistics for a lobby server or client. Reset does anything only while Enable
 * is true. For a server it refreshes the capacity from settings and the size and used rows of the
 * reader's message table. It then moves readCount and readBytes into the Total properties and
 * zeroes them, so each Total covers one interval. On a client instance Reset does nothing, so all
 * figures stay 0.
 */
using EVLETIX.Net.Enum;
namespace EVLETIX.Net.Core
{
    public class MessengerStatus
    {
        private LobbyServer server;
        private LobbyClient client;
        internal bool isServer, enabled;
        internal int initialCapacity, currentSize, usedRowItem;
        internal int readCount, readBytes;
        internal int totalReadCount, totalReadBytes;
        internal bool ZU000000027 { get { return this.enabled; } set { this.enabled = value; } }
        /// <summary>
        /// A non-null server makes this a server status, and the client argument is then ignored;
        /// otherwise only the client is kept.
        /// </summary>
        internal MessengerStatus(LobbyServer _ls, LobbyClient _lsc)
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
            this.readCount = 0;
            this.readBytes = 0;
            this.totalReadCount = 0;
            this.totalReadBytes = 0;
        }
        /// <summary>
        /// Server() dereferences server, so no Reset with Enable true may follow this.
        /// </summary>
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
        public int TotalReadCount { get { return this.totalReadCount; } }
        public int TotalReadBytes { get { return this.totalReadBytes; } }
        public void Reset()
        {
            if (!this.enabled) return;
            if (this.isServer) Server(); else Client();
        }
        private void Client() { return; }
        private void Server()
        {
            if (!this.enabled) return;
            this.initialCapacity = this.server.Settings.MessengerCapacity;
            this.currentSize = this.server.Messenger.Reader.MessageTable.Items.Count;
            this.usedRowItem = this.server.Messenger.Reader.MessageTable.UsedRows;
            // The totals hold the last interval's figures, not a running sum: readCount 5 before
            // Reset gives TotalReadCount 5 and readCount 0.
            this.totalReadCount = this.readCount; this.readCount = 0;
            this.totalReadBytes = this.readBytes; this.readBytes = 0;
        } // Server()
    } // class 'MessengerStatus'
} // end of namespace
