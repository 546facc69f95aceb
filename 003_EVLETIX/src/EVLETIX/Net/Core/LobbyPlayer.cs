/*
 * Keeps the per-connection state of one lobby player and runs its receive, send and list-mirroring
 * steps whenever the server calls them. Received StreamUnit items move from the connection's
 * AgnosticIO queue into the StreamPoolQueue, and each address that ReadStream yields is handed to
 * the server's ZU000000064 for parsing. An item too large for the free space is parked and retried
 * on later calls. Outgoing packets held in NetworkResourceSupplier slots are copied one unflagged
 * packet at a time into the byte buffer ZU000000666. Four mirroring methods each visit one row of
 * a lobby, game, session or session-player list per call, and send this player only rows that are
 * new or changed. The constructor builds the collections and then calls _Z_Initialize; _Z_CleanUp
 * nulls them, so no update method may run after it.
 */
using System;
using System.Collections.Generic;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// One instance per connected player, built by a LobbyServer, which it keeps for settings, the
    /// game table and the senders. Sealed, so these members are its whole behaviour.
    /// </summary>
    public sealed class SLobbyPlayer
    {
        //// PRIVATE FIELD

        private LobbyServer lobbyServer = null;
        /// <summary>
        /// True while pendingItem holds a received unit that did not fit into ZU000000124's free
        /// space; it sends _Z_UpdateProcessReceivedBuffer down its retry path.
        /// </summary>
        private bool hasPendingItem = false;
        /// <summary>
        /// The parked unit; it is set only together with hasPendingItem and is cleared once it has
        /// been pushed.
        /// </summary>
        private StreamUnit pendingItem = null;

        //// INTERNAL FIELD

        internal SPlayer ZU000000098;
        /// <summary>
        /// Built in the constructor from lobbyServer and ZU000000098, so it refers to the same
        /// SPlayer this object exposes. It supplies AgnosticIO, ConnAddress and ZU000000036.
        /// </summary>
        internal _Z_SPlayerConn ZU000000632;
        internal int ZU000000629;
        internal int ZU000000630;
        internal int ZU000000635;
        internal int ZU000000636;
        internal int ZU000000589;
        internal int ZU000000591;
        internal UInt32 ZU000000590;
        internal int ZU000000602;
        internal int ZU000000601;
        internal int ZU000000616;
        internal int ZU000000615;
        internal UInt32 ZU000000667;
        internal int ZU000000618;
        internal int ZU000000617;
        internal int ZU000000668;
        internal int ZU000000669;
        internal UInt32 ZU000000670; // -> GAME UID
        internal int ZU000000671;
        internal int ZU000000672;
        internal int ZU000000673;
        internal int ZU000000674;
        internal CSessionCfg ZU000000675;
        internal int ZU000000676;
        internal int ZU000000677;
        internal int ZU000000678;
        internal int ZU000000679;
        internal int ZU000000680;
        internal int ZU000000681;
        internal int ZU000000682;
        internal int ZU000000683;
        internal int ZU000000684;
        internal int ZU000000685;
        internal int ZU000000686;
        internal int ZU000000687;
        internal int ZU000000688;
        internal int ZU000000689;
        internal int ZU000000690;
        internal int ZU000000691;
        internal int ZU000000692;
        internal int ZU000000693;
        internal int ZU000000694;
        internal int ZU000000695;
        internal int ZU000000283; // AUTHORITY -> CURRENT 14.01.15
        internal bool ZU000000282; // ?=OUTDATED AUTHORITY -> CURRENT 14.01.15
        /// <summary>
        /// Created in _Z_Initialize with a capacity of ZU000000076 bytes; its FreeSpace decides
        /// whether a received unit is pushed now or parked.
        /// </summary>
        internal StreamPoolQueue ZU000000124; // PLAYER -> FOR PROCESSING PLAYER RECEIVE BUFFER
        internal NetworkResourceSupplier ZU000000132; // PLAYER -> FOR GENERATING PLAYER SEND BUFFER
        /// <summary>
        /// Allocated in _Z_Initialize at twice ZU000000076 bytes; _Z_UpdateProcessSendBuffer
        /// appends packets at offset ZU000000355.
        /// </summary>
        internal Byte[] ZU000000666; // [BUFFER]
        /// <summary>
        /// Number of bytes already written into ZU000000666. The send step only adds to it, and it
        /// stops filling once fewer than 64 bytes remain.
        /// </summary>
        internal int ZU000000355; // [SHALLOW COUNTER]
        internal string ZU000000696; // [DEBUG]
        /// <summary>
        /// Set true at the end of _Z_UpdateProcessSendBuffer whenever ZU000000355 is nonzero; that
        /// method never sets it back to false.
        /// </summary>
        internal bool ZU000000356; // [FLAG]
        internal Queue<Byte[]> ZU000000593; // [CRITICAL SEND QUEUE]
        internal Object ZU000000592; // (FOR CRITICAL SEND LOCK)
        internal SLogOption ZU000000631; // [SYSTEM LOG OPTION -> ENVELOPE LOG OPTION]
        /// <summary>
        /// A single writer shared by both critical-send overloads and all mirroring methods; every
        /// use starts with SetDefault so that fields left by the previous message do not leak into
        /// the next.
        /// </summary>
        internal BytesDataWriter ZU000000626; // (FOR FORWARDING)
        /// <summary>
        /// From here on, ZU000000697 to ZU000000704 work in pairs, one pair per mirroring method.
        /// The odd-numbered field holds the next due tick and the even one the row cursor: 697/698
        /// for the lobby, 699/700 for the game, 701/702 for the session list and 703/704 for
        /// session players.
        /// </summary>
        internal int ZU000000697;
        internal int ZU000000698;
        internal int ZU000000699;
        internal int ZU000000700;
        internal int ZU000000701;
        internal int ZU000000702;
        internal int ZU000000703;
        internal int ZU000000704;
        internal int ZU000000705;
        internal int ZU000000706;
        /// <summary>
        /// Each mirroring list records, per row already sent to this player, the source UID, the
        /// target UID and the last status value ZU000000611 that was sent. This lets later passes
        /// skip unchanged rows or detect rows that are gone.
        /// </summary>
        internal List<_Z_MirrorInfo> ZU000000664; // LOBBY MIRRORING LIST
        internal List<_Z_MirrorInfo> ZU000000594; // GAME MIRRORING LIST
        internal List<_Z_MirrorInfo> ZU000000595; // SESSION LIST MIRRORING LIST
        internal List<_Z_MirrorInfo> ZU000000614; // SESSION PLAYER LIST MIRRORING LIST
        private List<_Z_MirrorInfo> zonePlayerMirrorList; // (ZONE PLAYER LIST ROW MIRRORING LIST)
        internal Queue<Byte[]> mReadyStateQue = new Queue<Byte[]>(); // (GAME READY STATE REQUESTS)
        internal Queue<Byte[]> mSetStateQue = new Queue<Byte[]>(); // (GAME SET STATE REQUESTS)

        //// THE SAME STATE UNDER THE NAMES THE MESSENGER AND GAME FILES USE

        internal SPlayer player { get { return this.ZU000000098; } }
        internal SPlayer mPlayer { get { return this.ZU000000098; } }
        internal SPlayer PlayerConnectorClient { get { return this.ZU000000098; } }
        internal _Z_SPlayerConn connection { get { return this.ZU000000632; } }
        internal _Z_SPlayerConn PlayerConnector { get { return this.ZU000000632; } }
        internal StreamPoolQueue receiveBuffer { get { return this.ZU000000124; } }
        internal NetworkResourceSupplier SendTable { get { return this.ZU000000132; } }
        internal Queue<Byte[]> SendBuffer { get { return this.ZU000000593; } }
        internal Queue<Byte[]> mMsgQue { get { return this.ZU000000593; } }
        internal Object SyncSendBuffer { get { return this.ZU000000592; } }
        internal Object MessageQueueLockObj { get { return this.ZU000000592; } }
        internal List<_Z_MirrorInfo> LobbyRluList { get { return this.ZU000000664; } }
        internal List<_Z_MirrorInfo> PlayerRluList { get { return this.ZU000000594; } }
        internal List<_Z_MirrorInfo> SessionListRluList { get { return this.ZU000000595; } }
        internal List<_Z_MirrorInfo> SessionRluList { get { return this.ZU000000614; } }
        internal bool IsWaitingPong { get { return this.ZU000000282; } set { this.ZU000000282 = value; } }
        internal int LastPongReceivedSt { get { return this.ZU000000283; } set { this.ZU000000283 = value; } }
        internal int OnSessionCreateReq { get { return this.ZU000000673; } set { this.ZU000000673 = value; } }
        internal int TempSessionReqStatus { get { return this.ZU000000674; } set { this.ZU000000674 = value; } }
        /// <summary>
        /// Returns a reference to the field itself rather than a copy, so assignments made through
        /// NewSessionParams change ZU000000675 directly.
        /// </summary>
        internal ref CSessionCfg NewSessionParams { get { return ref this.ZU000000675; } }
        internal int OnSessionStartReq { get { return this.ZU000000676; } set { this.ZU000000676 = value; } }
        internal int TempSessionReqByPlayerStatus { get { return this.ZU000000677; } set { this.ZU000000677 = value; } }
        internal int OnSessionJoinReq { get { return this.ZU000000616; } set { this.ZU000000616 = value; } }
        internal int TempSessionJoinStatus { get { return this.ZU000000615; } set { this.ZU000000615 = value; } }
        internal int OnSessionLeaveReq { get { return this.ZU000000618; } set { this.ZU000000618 = value; } }
        internal int TempSessionLeaveStatus { get { return this.ZU000000617; } set { this.ZU000000617 = value; } }
        internal int OnLoginReq { get { return this.ZU000000629; } set { this.ZU000000629 = value; } }
        internal int LogRetriesCounter { get { return this.ZU000000630; } set { this.ZU000000630 = value; } }
        internal int OnDscReq { get { return this.ZU000000635; } set { this.ZU000000635 = value; } }
        internal int ExitRequestCounter { get { return this.ZU000000636; } set { this.ZU000000636 = value; } }
        internal int OnGameJoinReq { get { return this.ZU000000589; } set { this.ZU000000589 = value; } }
        internal int TempGameTicketNo { get { return this.ZU000000591; } set { this.ZU000000591 = value; } }
        internal int SendGameJoinRetriesCtr { get { return this.ZU000000602; } set { this.ZU000000602 = value; } }
        internal int OnGameLeaveReq { get { return this.ZU000000601; } set { this.ZU000000601 = value; } }
        internal int TempGameExitTicketNo { get { return this.ZU000000668; } set { this.ZU000000668 = value; } }
        internal UInt32 SendGameCreateRetriesCtr { get { return this.ZU000000667; } set { this.ZU000000667 = value; } }
        internal int OnReadyMessReq { get { return this.ZU000000671; } set { this.ZU000000671 = value; } }
        internal int TempGameReadyStatus { get { return this.ZU000000672; } set { this.ZU000000672 = value; } }
        internal int TempRluActionReqNo { get { return this.ZU000000678; } set { this.ZU000000678 = value; } }
        internal int RluOnReqStateCtr { get { return this.ZU000000679; } set { this.ZU000000679 = value; } }
        internal int TempRluSessionActionReqNo { get { return this.ZU000000680; } set { this.ZU000000680 = value; } }
        internal int RluChgSessionPlayerListMsgRetry { get { return this.ZU000000681; } set { this.ZU000000681 = value; } }
        internal int mReqGameJoinTick { get { return this.ZU000000589; } set { this.ZU000000589 = value; } }
        /// <summary>
        /// Converts between UInt32 and the int field ZU000000602, which SendGameJoinRetriesCtr also
        /// exposes. In an unchecked context, 3000000000 is stored as -1294967296 and reads back as
        /// 3000000000.
        /// </summary>
        internal UInt32 mGameJoinTicketNo { get { return (UInt32)this.ZU000000602; } set { this.ZU000000602 = (int)value; } }
        internal int mLobbyGameAcceptStatus { get { return this.ZU000000591; } set { this.ZU000000591 = value; } }
        internal int mGameLPReqStatus { get { return this.ZU000000668; } set { this.ZU000000668 = value; } }
        internal int mGameLeaveReqTick { get { return this.ZU000000601; } set { this.ZU000000601 = value; } }

        //// CONSTRUCTOR

        internal SLobbyPlayer(LobbyServer server)
        {
            // The server must be stored first, because the lines below read its serverSettings.
            // The player must also exist before the connection, which is built from it.
            this.lobbyServer = server;

            // MAIN
            this.ZU000000098 = new SPlayer();
            // BASIC
            this.ZU000000632 = new _Z_SPlayerConn(this.lobbyServer, this.ZU000000098);
            // SEND BUFFER
            this.ZU000000132 = new NetworkResourceSupplier(this.lobbyServer.serverSettings.ZU000000079);
            // CRITICLA SEND QUEUE
            this.ZU000000593 = new Queue<Byte[]>(10);
            // The four mirroring lists and the zone list all start empty, so the first pass over
            // any list treats every row as new and sends it.
            this.ZU000000664 = new List<_Z_MirrorInfo>();
            this.ZU000000594 = new List<_Z_MirrorInfo>();
            this.ZU000000595 = new List<_Z_MirrorInfo>();
            this.ZU000000614 = new List<_Z_MirrorInfo>();
            this.zonePlayerMirrorList = new List<_Z_MirrorInfo>();

            // INIT
            this._Z_Initialize();
        }

        //// INTERNAL METHODS

        // MANAGE PRIVATE/INTERAL FIELD STATUS
        internal void _Z_Initialize()
        {
            this.ZU000000631 = 0;
            // A fresh lock object and a fresh receive queue are created on each call, so calling
            // this again replaces the objects that earlier holders of SyncSendBuffer or
            // receiveBuffer still reference.
            this.ZU000000592 = new Object();
            this.ZU000000124 = new StreamPoolQueue(this.lobbyServer.serverSettings.ZU000000076, this.lobbyServer.ZU000000030);
            // The buffer length is fixed here; the 64-byte limits in _Z_UpdateProcessSendBuffer
            // are measured against it.
            this.ZU000000666 = new Byte[this.lobbyServer.serverSettings.ZU000000076 * 2]; // [NOTE] MAX_SEND_BUFFER_SIZE SIZE X 2
            this.ZU000000356 = false;
            this.ZU000000355 = 0;
            this.ZU000000626 = new BytesDataWriter();
            // Leaves the shared writer in its default state before any send method uses it.
            this.ZU000000626.SetDefault();
        }

        // CLEAN PRIVATE/INTERAL FIELD STATUS
        internal void _Z_CleanUp()
        {
            // Each field is checked for null before it is released, so a second call does nothing
            // further. The connection is cleaned before the player it was built from.
            if (this.ZU000000632 != null)
            {
                this.ZU000000632._Z_CleanUp();
                this.ZU000000632 = null;
            }
            if (this.ZU000000098 != null)
            {
                this.ZU000000098._Z_CleanUp();
                this.ZU000000098 = null;
            }
            if (this.ZU000000124 != null)
            {
                // The receive queue is disposed, not just cleared, because it was built with the
                // server's ZU000000030.
                this.ZU000000124.Dispose();
                this.ZU000000124 = null;
            }
            if (this.ZU000000593 != null)
            {
                // Cleared before it is dropped, so any other holder of this queue (SendBuffer,
                // mMsgQue) sees it as empty rather than holding stale packets.
                this.ZU000000593.Clear();
                this.ZU000000593 = null;
            }
            if (this.ZU000000132 != null)
            {
                // The send supplier is disposed here; after this, the ActiveCount check in
                // _Z_UpdateProcessSendBuffer would dereference null.
                this.ZU000000132.Dispose(); // [NOTE] Internal clean up
                this.ZU000000132 = null;
            }
            if (this.ZU000000666 != null)
            {
                this.ZU000000666 = null;
            }
            if (this.ZU000000664 != null)
            {
                this.ZU000000664.Clear();
                this.ZU000000664 = null;
            }
            if (this.ZU000000594 != null)
            {
                this.ZU000000594.Clear();
                this.ZU000000594 = null;
            }
            if (this.ZU000000595 != null)
            {
                this.ZU000000595.Clear();
                this.ZU000000595 = null;
            }
            if (this.ZU000000614 != null)
            {
                this.ZU000000614.Clear();
                this.ZU000000614 = null;
            }
            if (this.zonePlayerMirrorList != null)
            {
                this.zonePlayerMirrorList.Clear();
                this.zonePlayerMirrorList = null;
            }
        }

        //// READ ONLY PROPERTY FOR PUBLIC

        public UInt32 PlayerUID
        {
            // Like every public property here, this dereferences ZU000000098 or ZU000000632
            // without a null check, so it throws once _Z_CleanUp has run.
            get
            {
                return this.ZU000000098.ZU000000180;
            }
        }

        public String PlayerName
        {
            get
            {
                return this.ZU000000098.playerName;
            }
        }

        public String PlayerPassword
        {
            get
            {
                return this.ZU000000098.playerKey;
            }
        }

        public UInt32 SessionUID
        {
            get
            {
                return this.ZU000000098.ZU000000179;
            }
        }

        public Boolean IsSessionCreator
        {
            get
            {
                return this.ZU000000098.isSessionCreator;
            }
        }

        public Int32 TimeStamp
        {
            get
            {
                return this.ZU000000098.ZU000000330;
            }
        }

        public Boolean IsReadyForLobbying
        {
            get
            {
                return this.ZU000000098.isReadyForLobbying;
            }
        }

        public Boolean IsScheduledForDeletion
        {
            get
            {
                return this.ZU000000098.isTagForLobbyRemoval;
            }
        }

        public Boolean IsOnSession
        {
            get
            {
                // ZU000000179 is unsigned, so "> 0" means nonzero. A SessionUID of 0 gives false,
                // and any UID from 1 upward gives true.
                return (this.ZU000000098.ZU000000179 > 0) ? true : false;
            }
        }

        public String GlobalIP
        {
            get
            {
                return this.ZU000000632.ConnAddress;
            }
        }

        public String LocalIP
        {
            get
            {
                return this.ZU000000632.ConnAddress;
            }
        }

        public Int32 LocalPort
        {
            get
            {
                return this.ZU000000632.ZU000000036;
            }
        }

        //// INTERNAL METHODS

        // RECEIVE PROCESS
        internal void _Z_UpdateProcessReceivedBuffer()
        {
            // Parked-item path: first parse whatever the queue already holds, so that space is
            // freed. The parked unit is then pushed only if its size is strictly below FreeSpace;
            // with FreeSpace 100, a 100-byte unit stays parked. No new units are dequeued in this
            // path, which keeps them in arrival order.
            if (this.hasPendingItem) // [NOTE] SAME AS : (Flag == { true, false }) == { authority, outdated_authority }
            {
                // Draining first is what can raise FreeSpace enough for the parked unit to fit on
                // this call.
                this.ProcessMessageBlocks();

                if (this.pendingItem.ZU000000046 < this.ZU000000124.FreeSpace)
                {
                    this.ZU000000124.Push(this.pendingItem);
                    this.pendingItem.Recycle(); // [NOTE] Remove reference
                    this.pendingItem = null;
                    this.hasPendingItem = false;

                    // Parses the just-pushed unit at once instead of waiting for the next call.
                    this.ProcessMessageBlocks();
                }
            }
            else
            {
                // The count is taken once, so units that arrive while this loop runs are left for
                // the next call.
                var Count = this.ZU000000632.AgnosticIO.GetCount();
                if (Count == 0) return;

                StreamUnit Item = null;

                for (Int32 Loop = 0; Loop < Count; Loop++)
                {
                    Item = this.ZU000000632.AgnosticIO.Dequeue();
                    // A null dequeue ends the whole call, not just this iteration.
                    if (Item == null) return;

                    // The same size test as the parked path, inverted: a unit of size >= FreeSpace
                    // is parked and the call ends. Units behind it stay in AgnosticIO, so nothing
                    // overtakes it.
                    if (Item.ZU000000046 >= this.ZU000000124.FreeSpace)
                    {
                        this.pendingItem = Item;
                        this.hasPendingItem = true;
                        return;
                    }

                    //// DEBUG
                    if (this.lobbyServer.ZU000000030.ZU000000027 &&
                        this.lobbyServer.serverSettings.ZU000000092)
                    {
                        // Decoding the payload as UTF-8 for the log happens only when both the
                        // server-side flag and the ZU000000092 setting are on.
                        var message = System.Text.Encoding.UTF8.GetString(Item.Data, 0, Item.ZU000000046);
                        this.lobbyServer.ZU000000030.InsertMessage("M| PLAYER RECEIVE PACKET | Size " + Item.ZU000000046.ToString() + " | DATA = " + message);
                    }

                    this.ZU000000124.Push(Item);
                    // Recycle runs only after Push, and Item is nulled so that the loop keeps no
                    // reference to the recycled unit.
                    Item.Recycle(); // [NOTE] Remove reference

                    Item = null;

                    // Parsing after each push frees queue space before the next unit's size is
                    // compared with FreeSpace.
                    this.ProcessMessageBlocks();
                }
            }
        }

        // SUB PROC OF _Z_UpdateProcessReceivedBuffer
        private void ProcessMessageBlocks()
        {
            // Pulls parsed addresses from the receive queue until ReadStream returns 0. The value
            // -1 is routed to the connection's garbage-limit check, and the loop then continues.
            // Any other value is an offset into OutputBuffer, which is passed on together with
            // this player's UID.
            var AddrMBList = 0;
            while (true)
            {
                AddrMBList = this.ZU000000124.ReadStream(); // ?AddrMBList
                if (AddrMBList == 0) return; // [NOTE] None

                if (-1 == AddrMBList) // [GARBAGE PLAYER]
                {
                    // The result of the limit check is not used here; the loop simply reads the
                    // next block.
                    this.ZU000000632._Z_IsReachPlayerGarbageFailsLimit();
                }
                else
                    this.lobbyServer.ZU000000064._Z_ProcessMessBlockToMessData(this.ZU000000124.OutputBuffer, AddrMBList, this.ZU000000098.ZU000000180);
            }
        }

        // SEND PROCESS
        internal void _Z_UpdateProcessSendBuffer()
        {
            // Two early exits: no active slots, or fewer than 64 free bytes in ZU000000666. In the
            // second case nothing is copied, even if a small packet would fit.
            if (this.ZU000000132.ActiveCount < 1) return; // ? MAX_HANDLER_LIST_COUNT // [NOTE] NOT TRUE OR FALSE AT RESTART SERVER
            if ((this.ZU000000666.Length - this.ZU000000355) < 64) return; // [NOTE] MAX LOOP SIZE / 128?

            if (0 < this.ZU000000132.ActiveCount)
            {
                // The loop below breaks at the first available slot, so only slots ordered ahead
                // of it are handled on this call.
                this.ZU000000132.Reorder();

                BroadcastSlot Item = null;

                var CurrentTime = Environment.TickCount;
                var HandlerCount = this.ZU000000132.Slots.Count;

                var BufferLength = this.ZU000000666.Length;
                var CriticalCount = 0;

                var Index_Of_Empty_Critical = 0;
                var Index_Of_Empty_Covered = 0;

                var Remain = 0;

                for (Int32 Loop = 0; Loop < HandlerCount; Loop++)
                {
                    if (this.ZU000000132.Slots[Loop].IsAvailable) break;

                    Item = this.ZU000000132.Slots[Loop];

                    // Packets in a slot are taken in index order; Flagged marks the ones already
                    // copied, so the first unflagged index is the next one to send.
                    CriticalCount = Item.Packets.Length;
                    Index_Of_Empty_Critical = -1;

                    for (Int32 Loop_Critical = 0; Loop_Critical < CriticalCount; Loop_Critical++)
                    {
                        if (false == Item.Packets[Loop_Critical].Flagged)
                        {
                            Index_Of_Empty_Critical = Loop_Critical;
                            break;
                        }
                    }

                    // A slot whose packets are all flagged has nothing left to copy and is handed
                    // back to the supplier.
                    if (Index_Of_Empty_Critical < 0) // [NOTE] CRITICAL MESSAGE IS NONE
                    {
                        this.ZU000000132.Recycle(Item);
                    }
                    else
                    {
                        // Stops the whole slot scan when fewer than 64 bytes remain or when the
                        // packet is at least as long as the remaining space. With a 2048-byte
                        // buffer and 1900 bytes used, 148 bytes remain, and a 148-byte packet
                        // waits for a later call. Later slots also wait, so the order is kept.
                        Remain = BufferLength - this.ZU000000355;

                        if (Remain < 64 || // [NOTE] OUT BUFFER SIZE IS NOT ENOUGH -> 256 OR 128 OR 64
                            (Remain <= Item.Packets[Index_Of_Empty_Critical].Data.Length)) // [NOTE] EXPECTED COPY SIZE IS NOT LOWER THAN REMAIN OUT BUFFER SIZE
                        {
                            break;
                        }

                        // The flag is set before the copy, and the copy below always happens once
                        // this point is reached.
                        Item.Packets[Index_Of_Empty_Critical].Flagged = true;

                        //// DEBUG [DEBUG LOG]
                        if (this.lobbyServer.ZU000000030.ZU000000027 && this.lobbyServer.serverSettings.ZU000000091)
                        {
                            // Debug trail of "packetCount/index" pairs separated by commas, for
                            // example "3/0,3/1". It is built only when both debug switches are on.
                            if (this.ZU000000696 == "")
                                this.ZU000000696 += Item.Packets.Length.ToString() + "/" + Index_Of_Empty_Critical.ToString();
                            else
                                this.ZU000000696 += "," + Item.Packets.Length.ToString() + "/" + Index_Of_Empty_Critical.ToString();
                        }

                        // Appends the packet at the current fill offset; the size test above
                        // guarantees that it ends before BufferLength.
                        Buffer.BlockCopy(Item.Packets[Index_Of_Empty_Critical].Data, 0, this.ZU000000666, this.ZU000000355, Item.Packets[Index_Of_Empty_Critical].Data.Length);
                        this.ZU000000355 += Item.Packets[Index_Of_Empty_Critical].Data.Length;

                        // The slot is rescanned after the copy. If nothing is left, the slot is
                        // recycled; otherwise Loop-- makes the for-loop visit the same slot again.
                        // A slot with three unflagged packets is therefore visited three times,
                        // copying indexes 0, 1 and 2, and is then recycled.
                        Index_Of_Empty_Covered = -1;
                        for (Int32 Loop_Critical = 0; Loop_Critical < CriticalCount; Loop_Critical++)
                        {
                            if (false == Item.Packets[Loop_Critical].Flagged)
                            {
                                Index_Of_Empty_Covered = Loop_Critical;
                                break;
                            }
                        }

                        // [NOTE] CRITICAL MESSAGE IS NONE
                        if (-1 == Index_Of_Empty_Covered)
                        {
                            this.ZU000000132.Recycle(Item);
                        }
                        else if (Index_Of_Empty_Critical != (Item.Packets.Length - 1)) // [NOTE] CRITICAL MESSAGE HAS BEEN REMAIN
                        {
                            Loop--;
                        }
                    }
                }
            }

            //// DEBUG [DEBUG LOG]
            if (0 == this.ZU000000355)
            {
                if (this.lobbyServer.serverSettings.ZU000000091)
                    this.ZU000000696 = ""; // RESET
            }
            else
                this.ZU000000356 = true;
        }

        // CRITICAL SEND SCHEDULE
        internal void _Z_ScheduleSendCriticalMessage(Byte[] rawBytes)
        {
            // Overwrites the shared writer, so it must not run while another user of ZU000000626
            // is still filling it. The bytes go to this player's linkedUids with the OnLobby
            // filter, and the final false is passed unchanged.
            this.ZU000000626.SetDefault();
            this.ZU000000626.BYTESDATA = rawBytes;
            this.lobbyServer.ZU000000062._Z_SendCriticalRawBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);
        }

        internal void _Z_ScheduleSendCriticalMessage(BytesDataWriter bytesData)
        {
            // Null or empty payloads are dropped silently; bytesData itself must not be null,
            // because its BYTESDATA is read without a check.
            if ((null == bytesData.BYTESDATA) || (bytesData.BYTESDATA.Length == 0)) return;

            this.lobbyServer.ZU000000062._Z_SendCriticalRawBytesData(bytesData, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);
        }

        //// PERIODIC SEND INTERNAL METHODS
        // LOBBY PLAYER LIST ROW MIRRORING
        internal void _Z_LobbyPlayerRowMirroring()
        {
            // Runs only for a player who is ready for lobbying, not tagged for removal, and
            // subscribed to lobby player list updates.
            if ((this.ZU000000098.isReadyForLobbying && !this.ZU000000098.isTagForLobbyRemoval) && this.ZU000000098.listAutoUpdate.isLobbyPlayerListAutoUpdate)
            {
                var CurrentTime = Environment.TickCount;
                // Throttle: when IsBeforeTick holds, the call returns. Otherwise the next due tick
                // becomes now plus the frequency; with a frequency of 500 at tick 10000, the next
                // run is due at 10500.
                if (NetHelper.IsBeforeTick(this.ZU000000697, CurrentTime, this.lobbyServer.listMngr.LobbyPlayerListFreq)) return;
                this.ZU000000697 = CurrentTime + this.lobbyServer.listMngr.LobbyPlayerListFreq;

                var EachCount = this.lobbyServer.ZU000000099.ZU000000450.ZU000000318;
                if (0 == EachCount) return; // [NOTE] NO PLAYER

                // The cursor wraps when the list has shrunk or a pass is complete. With 4 players
                // and a cursor of 4, it restarts at 0.
                if (this.ZU000000698 >= EachCount)
                    this.ZU000000698 = 0;

                SLobbyPlayer EachPlayer = null;

                // The list can change between the count and the index, so a failed lookup only
                // advances the cursor and skips this row.
                try
                {
                    EachPlayer = this.lobbyServer.ZU000000099.ZU000000450.ZU000000319[this.ZU000000698];
                }
                catch
                {
                    this.ZU000000698++;
                    return;
                }

                // Rows for players who are null, tagged for removal or not ready are skipped, and
                // the cursor moves on.
                if (!(EachPlayer != null &&
                    EachPlayer.ZU000000098 != null &&
                    !EachPlayer.ZU000000098.isTagForLobbyRemoval &&
                    EachPlayer.ZU000000098.isReadyForLobbying))
                {
                    this.ZU000000698++;
                    return;
                }

                // Called on the visited player before its ZU000000611 is compared with the stored
                // record.
                EachPlayer.ZU000000098._Z_CheckForStatusChange();

                var loop1 = this.ZU000000664.Count - 1;
                var NewStatusFound = false;
                var EqualNewStatus = false;

                // Walks the records from the end so that RemoveAt does not shift entries that have
                // not been visited yet. Every record except the visited player's is checked
                // against the lobby, so departures are found whatever row the cursor points at.
                while (-1 < loop1)
                {
                    var Forwarded = this.ZU000000664[loop1];

                    if (!NewStatusFound)
                    {
                        if (Forwarded.SourceUID == EachPlayer.ZU000000098.ZU000000180)
                        {
                            NewStatusFound = true;
                            // An unchanged status plus an unchanged lobbyMetaString means there is
                            // nothing to send. In every other case the record takes the new
                            // status, and lobbyMetaString is copied into engineLobbyData.
                            if (Forwarded.ZU000000611 == EachPlayer.ZU000000098.ZU000000611)
                            {
                                if (EachPlayer.ZU000000098.engineLobbyData == EachPlayer.ZU000000098.lobbyMetaString)
                                    EqualNewStatus = true;
                                else
                                    EachPlayer.ZU000000098.engineLobbyData = EachPlayer.ZU000000098.lobbyMetaString;
                            }
                            else
                            {
                                this.ZU000000664[loop1].ZU000000611 = EachPlayer.ZU000000098.ZU000000611;

                                if (EachPlayer.ZU000000098.engineLobbyData != EachPlayer.ZU000000098.lobbyMetaString)
                                {
                                    EachPlayer.ZU000000098.engineLobbyData = EachPlayer.ZU000000098.lobbyMetaString;
                                }
                            }

                            // The matching record is never checked for lobby membership, because
                            // the player was just read from the lobby list.
                            loop1--;
                            continue; // [NOTE] FINE THEN NEXT
                        }
                    }

                    if (false == this.lobbyServer.ZU000000099.ZU000000450._Z_IsPlayerAtTheLobby(Forwarded.SourceUID))
                    {
                        // A departure message carries the leaving UID as text in both the payload
                        // and the Tag, and it is sent with Command 16.
                        this.ZU000000626.SetDefault(); // [NOTE] TELL THE CLIENT THE PLAYER LEFT THE LOBBY (UID IN THE TAG)
                        this.ZU000000626.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(Forwarded.SourceUID.ToString());
                        this.ZU000000626.Tag = Forwarded.SourceUID.ToString();
                        this.ZU000000626.ZU000000268 = true;
                        this.ZU000000626.Command = 16;
                        this.lobbyServer.SenderMngr.SendBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);
                        // The slot is nulled before removal; because of the backward walk, loop1--
                        // still points at the next unvisited record.
                        this.ZU000000664[loop1] = null;
                        this.ZU000000664.RemoveAt(loop1);
                    }

                    loop1--;
                }

                // Nothing changed for this row, so only the cursor advances.
                if (EqualNewStatus)
                {
                    this.ZU000000698++;
                    return;
                }

                var BoxObject = "";

                // The first time this row is seen, a record is added with TargetUID 0, since lobby
                // rows have no ticket.
                if (!NewStatusFound)
                {
                    var Forwarded = new _Z_MirrorInfo();

                    Forwarded.SourceUID = EachPlayer.ZU000000098.ZU000000180;
                    Forwarded.TargetUID = 0;
                    Forwarded.ZU000000611 = EachPlayer.ZU000000098.ZU000000611;
                    this.ZU000000664.Add(Forwarded);
                }

                // Payload format: ZU000000604, then "!0!", then lobbyMetaString; the 0 takes the
                // place where the game and session rows put a ticket number.
                BoxObject = EachPlayer.ZU000000098.ZU000000604 + "!0!" + EachPlayer.ZU000000098.lobbyMetaString;

                this.ZU000000626.SetDefault();
                this.ZU000000626.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(BoxObject.ToCharArray());

                this.ZU000000626.ZU000000268 = true; // [NOTE] APPEND CLIENT ZCODE ON EVERY MESSAGE
                this.ZU000000626.SendScheme = SendScheme.Normal;
                this.ZU000000626.Command = 15;
                this.lobbyServer.SenderMngr.SendBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);

                // One row per due interval, so 10 lobby players at a 500 ms frequency take 5
                // seconds for a full pass.
                this.ZU000000698++; // NEXT
                return; // [NOTE] FASTING
            }
        }

        // GAME PLAYER LIST ROW MIRRORING
        internal void _Z_GamePlayerRowMirroring()
        {
            // Also needs ZU000000067 to be nonzero, and uses its own subscription flag and its own
            // timing fields, ZU000000699 and ZU000000700.
            if ((this.ZU000000098.isReadyForLobbying && !this.ZU000000098.isTagForLobbyRemoval && 0 != this.ZU000000098.ZU000000067) && this.ZU000000098.listAutoUpdate.isGamePlayerListAutoUpdate)
            {
                var CurrentTime = Environment.TickCount;
                if (NetHelper.IsBeforeTick(this.ZU000000699, CurrentTime, this.lobbyServer.listMngr.GamePlayerListFreq)) return;
                this.ZU000000699 = CurrentTime + this.lobbyServer.listMngr.GamePlayerListFreq;

                var EachCount = 0;

                SGame Each_Game = null;

                try
                {
                    // A missing entry in games throws and is caught; the call then returns without
                    // moving the cursor, so the same index is tried on the next due tick.
                    Each_Game = this.lobbyServer.games[this.ZU000000098.ZU000000574];
                    EachCount = Each_Game.ZU000000318;
                }
                catch
                {
                    return;
                }

                if (0 == EachCount) return; // [NOTE] NO PLAYER

                if (this.ZU000000700 >= EachCount)
                    this.ZU000000700 = 0;

                SPlayer EachPlayer = null;

                try
                {
                    EachPlayer = Each_Game.ZU000000585[this.ZU000000700];
                }
                catch
                {
                    this.ZU000000700++;
                    return;
                }

                // Unlike the lobby method, rows are filtered only for null and removal tag, not
                // for readiness.
                if (EachPlayer == null || EachPlayer.isTagForLobbyRemoval)
                {
                    this.ZU000000700++;
                    return;
                }

                EachPlayer._Z_CheckForStatusChange();

                var loop1 = this.ZU000000594.Count - 1;
                var NewStatusFound = false;
                var EqualNewStatus = false;

                while (-1 < loop1)
                {
                    var Forwarded = this.ZU000000594[loop1];

                    if (false == NewStatusFound)
                    {
                        // Records are matched on both the UID and gameTicketNo. A player who comes
                        // back with a new ticket therefore gets a new record, and the old one is
                        // removed once _Z_IsPlayerExist rejects it.
                        if (Forwarded.SourceUID == EachPlayer.ZU000000180 &&
                            Forwarded.TargetUID == EachPlayer.gameTicketNo)
                        {
                            NewStatusFound = true;
                            if (Forwarded.ZU000000611 == EachPlayer.ZU000000611)
                            {
                                if (EachPlayer.engineGameData == EachPlayer.gameMetaString)
                                    EqualNewStatus = true;
                                else
                                    EachPlayer.engineGameData = EachPlayer.gameMetaString;
                            }
                            else
                            {
                                this.ZU000000594[loop1].ZU000000611 = EachPlayer.ZU000000611;

                                if (EachPlayer.engineGameData != EachPlayer.gameMetaString)
                                {
                                    EachPlayer.engineGameData = EachPlayer.gameMetaString;
                                }
                            }

                            loop1--;
                            continue; // [NOTE] FINE THEN NEXT
                        }
                    }

                    // Records for players no longer in the game are dropped without any message to
                    // the client, unlike the lobby departure notice.
                    if (false == Each_Game._Z_IsPlayerExist(Forwarded.SourceUID, Forwarded.TargetUID))
                    {
                        this.ZU000000594[loop1] = null;
                        this.ZU000000594.RemoveAt(loop1);
                    }

                    loop1--;
                }

                if (EqualNewStatus)
                {
                    this.ZU000000700++;
                    return;
                }

                var BoxObject = "";

                if (!NewStatusFound)
                {
                    var Forwarded = new _Z_MirrorInfo();

                    Forwarded.SourceUID = EachPlayer.ZU000000180;
                    Forwarded.TargetUID = EachPlayer.gameTicketNo;
                    Forwarded.ZU000000611 = EachPlayer.ZU000000611;
                    this.ZU000000594.Add(Forwarded);
                }

                // Payload format: ZU000000604, then "!", the game ticket, "!" and gameMetaString;
                // it is sent with Command 27.
                BoxObject = EachPlayer.ZU000000604 + "!" + EachPlayer.gameTicketNo.ToString() + "!" + EachPlayer.gameMetaString;

                this.ZU000000626.SetDefault();
                this.ZU000000626.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(BoxObject.ToCharArray());

                this.ZU000000626.ZU000000268 = true; // [NOTE] APPEND CLIENT ZCODE ON EVERY MESSAGE
                this.ZU000000626.SendScheme = SendScheme.Normal;
                this.ZU000000626.Command = 27;
                this.lobbyServer.SenderMngr.SendBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);

                this.ZU000000700++; // NEXT
                return; // [NOTE] FASTING
            }
        }

        // SESSION LIST ROW MIRRORING
        internal void _Z_SessionListRowMirroring()
        {
            // Uses the same gate as the game method but with the session-list subscription flag
            // and the fields ZU000000701 and ZU000000702.
            if ((this.ZU000000098.isReadyForLobbying && !this.ZU000000098.isTagForLobbyRemoval && 0 != this.ZU000000098.ZU000000067) && this.ZU000000098.listAutoUpdate.isGameSessionListAutoUpdate)
            {
                var CurrentTime = Environment.TickCount;
                if (NetHelper.IsBeforeTick(this.ZU000000701, CurrentTime, this.lobbyServer.listMngr.GameSessionListFreq)) return;
                this.ZU000000701 = CurrentTime + this.lobbyServer.listMngr.GameSessionListFreq;

                var EachCount = 0;
                var BoxObject = "";

                try
                {
                    // The session count comes from the game's ZU000000101. Any failed lookup ends
                    // the call without advancing the cursor.
                    EachCount = this.lobbyServer.games[this.ZU000000098.ZU000000574].ZU000000101.ZU000000318;
                }
                catch
                {
                    return;
                }

                if (0 == EachCount) return; // [NOTE] NO PLAYER

                if (this.ZU000000702 >= EachCount)
                    this.ZU000000702 = 0;

                SGameSession EachSession = null;
                SSessionMngr MngrSession = null;

                try
                {
                    // The game is looked up again here; if it vanished since the count was read,
                    // the cursor advances and the row is skipped.
                    MngrSession = this.lobbyServer.games[this.ZU000000098.ZU000000574].ZU000000101;
                    EachSession = MngrSession.fSessionList[this.ZU000000702];
                }
                catch
                {
                    this.ZU000000702++;
                    return;
                }

                if (EachSession == null)
                {
                    this.ZU000000702++;
                    return;
                }

                EachSession._Z_CheckForStatusChange();

                var loop1 = this.ZU000000595.Count - 1;
                var NewStatusFound = false;
                var EqualNewStatus = false;

                while (-1 < loop1)
                {
                    var Forwarded = this.ZU000000595[loop1];
                    if (false == NewStatusFound)
                    {
                        // Session records are matched on the session's ZU000000179 alone, with
                        // TargetUID always 0.
                        if (Forwarded.SourceUID == EachSession.ZU000000179)
                        {
                            NewStatusFound = true;
                            // Only the status value is compared, since session rows carry no meta
                            // string to check.
                            if (Forwarded.ZU000000611 == EachSession.ZU000000611)
                            {
                                EqualNewStatus = true;
                            }
                            else
                            {
                                this.ZU000000595[loop1].ZU000000611 = EachSession.ZU000000611;
                            }

                            loop1--;
                            continue; // [NOTE] FINE THEN NEXT
                        }
                    }

                    // Records for sessions the manager no longer has are removed without a message
                    // to the client.
                    if (false == MngrSession._Z_IsSessionExist(Forwarded.SourceUID))
                    {
                        this.ZU000000595[loop1] = null;
                        this.ZU000000595.RemoveAt(loop1);
                    }

                    loop1--;
                }

                if (EqualNewStatus)
                {
                    this.ZU000000702++;
                    return;
                }

                if (!NewStatusFound)
                {
                    var Forwarded = new _Z_MirrorInfo();

                    Forwarded.SourceUID = EachSession.ZU000000179;
                    Forwarded.TargetUID = 0;
                    Forwarded.ZU000000611 = EachSession.ZU000000611;
                    this.ZU000000595.Add(Forwarded);
                }

                // Payload format: this player's ZU000000067, "!", then the session's ZU000000604;
                // it is sent with Command 31.
                BoxObject = this.ZU000000098.ZU000000067.ToString() + "!" + EachSession.ZU000000604;

                this.ZU000000626.SetDefault();
                this.ZU000000626.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(BoxObject.ToCharArray());

                this.ZU000000626.ZU000000268 = true; // [NOTE] APPEND CLIENT ZCODE ON EVERY MESSAGE
                this.ZU000000626.SendScheme = SendScheme.Normal;
                this.ZU000000626.Command = 31;
                this.lobbyServer.SenderMngr.SendBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);

                this.ZU000000702++; // NEXT
                return; // [NOTE] FASTING
            }
        }

        // SESSION GAME PLAYER LIST ROW MIRRORING
        internal void _Z_SessionPlayerRowMirroring()
        {
            // Requires both ZU000000067 and ZU000000179 to be nonzero, meaning the player must be
            // in a session as well as in a game.
            if ((this.ZU000000098.isReadyForLobbying && !this.ZU000000098.isTagForLobbyRemoval
                && (0 != this.ZU000000098.ZU000000067 && 0 != this.ZU000000098.ZU000000179))
                && this.ZU000000098.listAutoUpdate.isSessionPlayerListAutoUpdate)
            {
                var CurrentTime = Environment.TickCount;
                if (NetHelper.IsBeforeTick(this.ZU000000703, CurrentTime, this.lobbyServer.listMngr.SessionPlayerListFreq)) return;
                this.ZU000000703 = CurrentTime + this.lobbyServer.listMngr.SessionPlayerListFreq;

                SGame Game = null;

                try
                {
                    Game = this.lobbyServer.games[this.ZU000000098.ZU000000574];
                }
                catch
                {
                    return;
                }

                // A session that no longer exists returns without moving the cursor, as does an
                // empty session.
                var Session = Game.ZU000000101.GetSession(this.ZU000000098.ZU000000179);
                if (Session == null) return;
                var EachCount = Session.ZU000000318;
                if (0 == EachCount) return;

                if (this.ZU000000704 >= EachCount)
                    this.ZU000000704 = 0;

                SPlayer EachPlayer = null;

                try
                {
                    EachPlayer = Session.ZU000000585[this.ZU000000704];
                }
                catch
                {
                    this.ZU000000704++;
                    return;
                }

                if (EachPlayer == null || EachPlayer.isTagForLobbyRemoval)
                {
                    this.ZU000000704++;
                    return;
                }

                EachPlayer._Z_CheckForStatusChange();

                var loop1 = this.ZU000000614.Count - 1;
                var NewStatusFound = false;
                var EqualNewStatus = false;

                while (-1 < loop1)
                {
                    var Forwarded = this.ZU000000614[loop1];

                    if (false == NewStatusFound)
                    {
                        // Matched on UID and sessionTicketNo, so a new ticket in the same session
                        // leads to a new record and to the removal of the stale one.
                        if (Forwarded.SourceUID == EachPlayer.ZU000000180 &&
                            Forwarded.TargetUID == EachPlayer.sessionTicketNo)
                        {
                            NewStatusFound = true;
                            if (Forwarded.ZU000000611 == EachPlayer.ZU000000611)
                            {
                                if (EachPlayer.engineSessionData == EachPlayer.sessionMetaString)
                                    EqualNewStatus = true;
                                else
                                    EachPlayer.engineSessionData = EachPlayer.sessionMetaString;
                            }
                            else
                            {
                                this.ZU000000614[loop1].ZU000000611 = EachPlayer.ZU000000611;

                                if (EachPlayer.engineSessionData != EachPlayer.sessionMetaString)
                                {
                                    EachPlayer.engineSessionData = EachPlayer.sessionMetaString;
                                }
                            }

                            loop1--;
                            continue; // [NOTE] FINE THEN NEXT
                        }
                    }

                    // Stale records are dropped when Session._Z_IsPlayerExist rejects the UID and
                    // ticket pair, with no message to the client.
                    if (false == Session._Z_IsPlayerExist(Forwarded.SourceUID, Forwarded.TargetUID))
                    {
                        this.ZU000000614[loop1] = null;
                        this.ZU000000614.RemoveAt(loop1);
                    }

                    loop1--;
                }

                if (EqualNewStatus)
                {
                    this.ZU000000704++;
                    return;
                }

                var BoxObject = "";

                if (!NewStatusFound)
                {
                    var Forwarded = new _Z_MirrorInfo();

                    Forwarded.SourceUID = EachPlayer.ZU000000180;
                    Forwarded.TargetUID = EachPlayer.sessionTicketNo;
                    Forwarded.ZU000000611 = EachPlayer.ZU000000611;
                    this.ZU000000614.Add(Forwarded);
                }

                // Payload format: ZU000000604, "!", sessionTicketNo, "!" and sessionMetaString; it
                // is sent with Command 70.
                BoxObject = EachPlayer.ZU000000604 + "!" + EachPlayer.sessionTicketNo.ToString() + "!" + EachPlayer.sessionMetaString;

                this.ZU000000626.SetDefault();
                this.ZU000000626.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(BoxObject.ToCharArray());

                this.ZU000000626.ZU000000268 = true; // [NOTE] APPEND CLIENT ZCODE ON EVERY MESSAGE
                this.ZU000000626.SendScheme = SendScheme.Normal;
                this.ZU000000626.Command = 70;
                this.lobbyServer.SenderMngr.SendBytesData(this.ZU000000626, SendFilter.OnLobby, 0, this.ZU000000098.linkedUids, false);

                this.ZU000000704++; // NEXT
                return; // [NOTE] FASTING
            }
        }

        // ZONE LOBBY PLAYER LIST ROW MIRRORING -> N/A
        internal void _Z_ZonePlayerListRowMirroring()
        {
        }
    }
}
