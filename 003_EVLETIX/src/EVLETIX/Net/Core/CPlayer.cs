/*
 * Keeps client-side copies of players in two lists: CLPlayerList for the whole lobby and
 * CGPlayerList for one game. Each list holds CPlayer entries that carry IDs, tickets, metadata and
 * a CPlayerPeer endpoint. Player records come in through UpdatePlayer, which adds unknown players,
 * copies changed fields onto the stored entry and stamps it with Environment.TickCount. Additions,
 * changes, removals and resets are reported by filling one reused MessageState and passing it to
 * the client's message manager. SetPlayerListAutoUpdate asks the server, via a system message, to
 * turn pushing on or off. Updates are ignored until auto-update is on and, except for initial-list
 * records, until the list is marked initialized.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using ZCommon;
using EVLETIX;
using EVLETIX.Net.Enum;
using System.Net.Sockets;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Endpoint state for one player's direct connection, filled by CPlayer.SetPeerEndPoint, which
    /// also assigns peerID from a shared counter.
    /// </summary>
    public class CPlayerPeer
    {
        internal uint playerUID;
        internal IPEndPoint ipEndPoint;
        /// <summary>
        /// After a successful SetPeerEndPoint this refers to the same object as ipEndPoint, typed
        /// as the EndPoint base class.
        /// </summary>
        internal EndPoint endPoint; //Peer's EndPoint
        /// <summary>
        /// True only while the most recent SetPeerEndPoint call succeeded; a failed call sets it
        /// back to false.
        /// </summary>
        internal bool isP2PReady;
        internal int peerID;

        /// <summary>
        /// Drops both endpoint references only; isP2PReady and peerID keep their last values.
        /// </summary>
        internal void CleanUp()
        {
            ipEndPoint = null;
            endPoint = null;
        }

        public bool IsP2PReady
        {
            get
            {
                return isP2PReady;
            }
        }
    }

    public class PlayerTickets
    {
        /// <summary>
        /// CGPlayerList compares this number to tell a player's newer game entry from an older one
        /// with the same UID.
        /// </summary>
        internal uint gameTicketNo;
        internal uint sessionTicketNo;
        internal uint zoneTicketNo;

        public uint GameTicketNo
        {
            get
            {
                return gameTicketNo;
            }
        }

        public uint SessionTicketNo
        {
            get
            {
                return sessionTicketNo;
            }
        }

        public uint ZoneTicketNo
        {
            get
            {
                return zoneTicketNo;
            }
        }
    }

    /// <summary>
    /// One player record as held by the player lists. Once a list has added a CPlayer, that list
    /// calls CleanUp on it when the entry is removed.
    /// </summary>
    public class CPlayer
    {
        internal uint playerUID;
        internal string playerName;
        internal CMetaData metaData;
        internal uint gameID;
        internal uint sessionID;
        internal uint zoneID;
        internal PlayerTickets tickets;
        internal bool isSessionCreator;
        internal bool isReadyToPlay;
        internal int timeStamp;
        internal CPlayerPeer peer;
        internal bool INSESSION;
        internal bool READY { get { return isReadyToPlay; } }
        /// <summary>
        /// The ZU properties are internal read/write aliases of the fields beside them, with no
        /// checks.
        /// </summary>
        internal uint ZU000000180 { get { return playerUID; } set { playerUID = value; } }
        internal uint ZU000000067 { get { return gameID; } set { gameID = value; } }
        internal uint ZU000000179 { get { return sessionID; } set { sessionID = value; } }
        internal uint ZU000000303 { get { return zoneID; } set { zoneID = value; } }
        internal int ZU000000330 { get { return timeStamp; } set { timeStamp = value; } }
        internal void Dispose() { CleanUp(); }

        /// <summary>
        /// A new player starts with zero IDs and an empty name, plus its own tickets, metadata and
        /// peer objects, so those references stay non-null until CleanUp.
        /// </summary>
        public CPlayer()
        {
            playerUID = 0;
            playerName = "";
            gameID = 0;
            sessionID = 0;
            zoneID = 0;
            tickets = new PlayerTickets();
            isSessionCreator = false;
            isReadyToPlay = false;
            timeStamp = 0;
            metaData = new CMetaData();
            peer = new CPlayerPeer();
        }

        /// <summary>
        /// Releases and nulls metadata and peer. Afterwards Peer and PlayerMetaData return null,
        /// and a second call would throw NullReferenceException on metaData, so call it at most
        /// once.
        /// </summary>
        internal void CleanUp()
        {
            this.metaData.CleanUp();
            this.metaData = null;
            this.peer.CleanUp();
            this.peer = null;
        }

        /// <summary>
        /// Parses the address, builds the endpoint and copies it to endPoint, each step in its own
        /// try so that any exception just sets failed. On success it marks the peer ready and gives
        /// it the next peerID; on failure it clears both endpoints and returns false.
        /// </summary>
        internal bool SetPeerEndPoint(string ipAddress, int port)
        {
            bool failed = false;
            IPAddress address = null;

            try
            {
                // IPAddress.Parse throws for null or malformed text; the catch turns that into
                // failed = true.
                address = IPAddress.Parse(ipAddress);
            }
            catch
            {
                failed = true;
            }

            try
            {
                // The IPEndPoint constructor throws ArgumentOutOfRangeException for a port outside
                // 0..65535 (for example 70000), which also ends up as failed.
                if (false == failed)
                    this.peer.ipEndPoint = new IPEndPoint(address, port);
            }
            catch
            {
                failed = true;
            }

            try
            {
                if (false == failed)
                    this.peer.endPoint = this.peer.ipEndPoint;
            }
            catch
            {
                failed = true;
            }

            if (false == failed)
            {
                // The counter on NetHelper is shared by every player and wraps within 1..99999:
                // from 99999 it becomes 100000, which the check turns into 1.
                NetHelper.ZU000000332++;
                if (NetHelper.ZU000000332 > 99999)
                    NetHelper.ZU000000332 = 1;
                this.peer.isP2PReady = true;
                this.peer.peerID = NetHelper.ZU000000332;
                return true;
            }
            else
            {
                // Clearing both endpoints here means a failed call leaves no endpoint from an
                // earlier success.
                this.peer.isP2PReady = false;
                this.peer.ipEndPoint = null;
                this.peer.endPoint = null;
                return false;
            }
        }

        /// <summary>
        /// The result depends only on SetPeerEndPoint, called with the local values below, and on
        /// Peer.IsP2PReady; nothing is sent to the server here. Each successful SetPeerEndPoint
        /// call takes a new peerID.
        /// </summary>
        public RequestResult RequestPeer2PeerSetting()
        {
            string ipAddress = null;
            int port = 0;
            if (false == SetPeerEndPoint(ipAddress, port))
            {
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            else if (false != SetPeerEndPoint(ipAddress, port) && false != this.Peer.IsP2PReady)
            {
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
            else
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
        }

        public CPlayerPeer Peer
        {
            get
            {
                return this.peer;
            }
        }

        public uint PlayerUID
        {
            get
            {
                return this.playerUID;
            }
        }

        public PlayerTickets PlayerTickets
        {
            get
            {
                return this.tickets;
            }
        }

        public string PlayerName
        {
            get
            {
                return this.playerName;
            }
        }

        /// <summary>
        /// Returns the live metadata object held by this player, which is null after CleanUp.
        /// </summary>
        public CMetaData PlayerMetaData()
        {
            return this.metaData;
        }

        public bool IsSessionCreator
        {
            get
            {
                return this.isSessionCreator;
            }
        }

        public bool IsReadyToPlay
        {
            get
            {
                return this.isReadyToPlay;
            }
        }

        /// <summary>
        /// Holds the Environment.TickCount value from the last update a list accepted for this
        /// player; the setter lets other code overwrite it.
        /// </summary>
        public int TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                this.timeStamp = value;
            }
        }
    }

    /// <summary>
    /// Lobby-wide player list. It accepts updates only while the client is connected and
    /// auto-update is on, and reports changes as PLAYER* system messages.
    /// </summary>
    public sealed class CLPlayerList
    {
        private LobbyClient client;
        internal List<CPlayer> players;
        /// <summary>
        /// Kept equal to players.Count after every add, remove and clear; both GetPlayer overloads
        /// bound their loops by this value rather than by the list itself.
        /// </summary>
        internal int playersCount;
        internal bool autoUpdate;
        /// <summary>
        /// While false, UpdatePlayer accepts only records flagged as initial-list entries. It is
        /// set back to true through ZU000000322.
        /// </summary>
        internal bool listInitialized;
        internal bool ZU000000317 { get { return autoUpdate; } set { autoUpdate = value; } }
        internal int ZU000000318 { get { return playersCount; } }
        internal List<CPlayer> ZU000000319 { get { return players; } }
        internal bool ZU000000322 { get { return listInitialized; } set { listInitialized = value; } }
        internal void ResetList() { Reset(); }
        internal void Dispose() { CleanUp(); }
        /// <summary>
        /// A single MessageState reused for every notification; ResetState is called before each
        /// fill, so fields from the previous message do not carry over.
        /// </summary>
        private MessageState systemMessage;

        internal CLPlayerList(LobbyClient client)
        {
            this.client = client;
            players = new List<CPlayer>();
            systemMessage = new MessageState();
            // Reset runs after client is assigned because ClearPlayers reads the client's service
            // and connection flags.
            Reset();
        }

        internal void Reset()
        {
            this.ClearPlayers();
            playersCount = 0;
            autoUpdate = false;
            listInitialized = false;
            systemMessage.ResetState();
        }

        /// <summary>
        /// The null checks make later calls skip work already done. After this, players is null, so
        /// Reset, ClearPlayers and UpdatePlayer must not be called again.
        /// </summary>
        internal void CleanUp()
        {
            if (players != null)
            {
                this.ClearPlayers();
                players = null;
            }
            if (systemMessage != null)
            {
                systemMessage.Dispose();
                systemMessage = null;
            }
        }

        /// <summary>
        /// Returns null for an index outside 0..playersCount-1, and also if the list indexer
        /// throws.
        /// </summary>
        public CPlayer GetPlayer(int index)
        {
            if (index < 0 || index >= playersCount)
                return null;
            else
                try
                {
                    return players[index];
                }catch{
                    return null;
                }
        }

        /// <summary>
        /// Linear scan that returns the first entry with a matching UID, or null; an entry whose
        /// access throws is skipped.
        /// </summary>
        public CPlayer GetPlayer(uint playerUID)
        {
            int i = 0;
            while (i < this.playersCount)
            {
                try
                {
                    if (players[i].playerUID == playerUID)
                        return players[i];
                }
                catch
                {
                }
                i++;
            }
            return null;
        }

        public int PlayersCount
        {
            get
            {
                return playersCount;
            }
        }

        /// <summary>
        /// Asks the server to start or stop pushing lobby player updates, and blocks until
        /// SendSysMessage returns a reply or null. Refusal results come before any traffic.
        /// </summary>
        public RequestResult SetPlayerListAutoUpdate(bool enable)
        {
            if (client.m_boClientServiceStarted == false)
            {
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            if (client.m_boConnected == false)
            {
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            // The request is also refused while ZU000000038 is true, with the same result as when
            // the service is not started or not connected.
            if (client.ZU000000038 != false)
            {
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            // Asking for the state already in effect reports success without contacting the
            // server.
            if (true == enable && false != autoUpdate ||
                false == enable && false == autoUpdate)
            {
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }

            // This blocking delay happens on every real request, before the sequence number is
            // drawn.
            CommonHelper.DoBlockingDelay(1000);
            int seqNo = client.ZU000000062.ZU000000063.GenerateMessageUniqueID();
            // For seqNo 42 and enable true, the payload is "[BEGCRLU|42|0|1|1|CRLUEND]". The field
            // after the sequence number is 0 here, and the list kind is 1 (the game list sends its
            // game ID and 2).
            string dataToSend = "[BEGCRLU|" + seqNo.ToString() + "|0|1|" + ((true == enable) ? "1" : "0") + "|CRLUEND]";
            byte[] bytesToSend = UTF8Encoding.UTF8.GetBytes(dataToSend.ToCharArray());
            // While an enable request is in flight, autoUpdate reads true, so UpdatePlayer calls
            // made meanwhile pass its autoUpdate check. It is set back to false right after the
            // send, until the reply is judged.
            if (true == enable) autoUpdate = true;
            // ZU000000302 is held false only for the duration of the send and is always left true
            // afterwards, whatever it was before.
            client.ZU000000064.ZU000000302 = false;
            Message m = client.SendSysMessage("RLU", seqNo, bytesToSend);
            client.ZU000000064.ZU000000302 = true;
            if (true == enable) autoUpdate = false;

            // A null reply is reported as a timeout, and a FAILED reply as a refusal; in both
            // cases the list contents and autoUpdate stay as they were before the call.
            if (null == m)
            {
                return RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            }
            else if (LOBBYSERVERMESSAGETYPE.FAILED == m.Command)
            {
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            else
            {
                // On success the list is emptied and marked uninitialized, which also drops
                // anything added while the request was in flight, so only initial-list records are
                // accepted until ZU000000322 is set.
                this.ClearPlayers();
                autoUpdate = enable;
                listInitialized = false;
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
        }

        public bool IsPlayerListAutoUpdate
        {
            get
            {
                return autoUpdate;
            }
        }

        /// <summary>
        /// Merges one incoming record into the lobby list. An unknown UID is appended, and a known
        /// UID has its game, session, zone, creator, ready and metadata fields compared and copied.
        /// Name, tickets and peer of an existing entry are left as they were.
        /// </summary>
        internal void UpdatePlayer(CPlayer player, bool isInitialList)
        {
            if (client.m_boConnected == false)
                return;
            if (autoUpdate == false)
                return;

            // Outside the initial list, updates are dropped until the list has been marked
            // initialized.
            if (true != isInitialList && listInitialized == false)
                return;

            int pindex = -1;
            bool notyet = false;

            CPlayer p =
                GetPlayer(player.playerUID);

            if (null == p)
            {
                notyet = true;
                // The passed object itself becomes the stored entry, so the caller must not reuse
                // it; the list will call CleanUp on it on removal.
                players.Add(player);
                playersCount = players.Count;
                pindex = players.Count - 1;
                p = GetPlayer(pindex);

                // Entries from the initial list are added silently; only later arrivals raise
                // PLAYERADDED.
                if (false == isInitialList)
                {
                    systemMessage.ResetState();
                    systemMessage.ZU000000262 = MessageType.SYSDATA;
                    systemMessage.ZU000000270 = (int)SystemMessageCode.PLAYERADDED;
                    systemMessage.ZU000000269 = 0;
                    systemMessage.ZU000000272 = "System";
                    systemMessage.ZU000000284.playerUid = p.playerUID;
                    systemMessage.ZU000000284.playerName = p.playerName;
                    client.MessageMngr.ProcessMessage(systemMessage);
                }
            }

            // Only an entry that already existed is compared; a freshly added one skips the
            // comparison because p is the same object as player.
            if (false == notyet)
            {
                systemMessage.ResetState();
                // pm collects flag words for Datas[0], while changed IDs go into their own payload
                // fields.
                string pm = "";
                bool bci = false;
                if (p.gameID != player.gameID)
                {
                    p.gameID = player.gameID;
                    systemMessage.ZU000000284.gameUid = player.gameID;
                    bci = true;
                }

                if (p.sessionID != player.sessionID)
                {
                    p.sessionID = player.sessionID;
                    systemMessage.ZU000000284.sessionUid = player.sessionID;
                    bci = true;
                }

                if (p.zoneID != player.zoneID)
                {
                    p.zoneID = player.zoneID;
                    systemMessage.ZU000000284.reservedValue = player.zoneID;
                    bci = true;
                }

                if (p.isSessionCreator != player.isSessionCreator)
                {
                    p.isSessionCreator = player.isSessionCreator;
                    pm = "CREATOR";
                    bci = true;
                }

                // If both the creator flag and the ready flag changed, pm becomes
                // "CREATOR,PLAYING"; if only the ready flag changed, it becomes "PLAYING".
                if (p.isReadyToPlay != player.isReadyToPlay)
                {
                    p.isReadyToPlay = player.isReadyToPlay;
                    if (pm != "")
                        pm += ",PLAYING";
                    else
                        pm = "PLAYING";
                    bci = true;
                }

                if (p.metaData.metaFields != player.metaData.metaFields)
                {
                    p.metaData.metaFields = player.metaData.metaFields;
                    if (pm != "")
                        pm += ",METADATA_UPDATE";
                    else
                        pm = "METADATA UPDATE";
                    bci = true;
                }

                // If only IDs changed, bci is true but pm is empty, so the update message goes out
                // without Datas set.
                if (bci)
                {
                    if (pm != "")
                    {
                        systemMessage.ZU000000284.Datas = new String[1];
                        systemMessage.ZU000000284.Datas[0] = pm;
                    }
                    systemMessage.ZU000000262 = MessageType.SYSDATA;
                    systemMessage.ZU000000270 = (int)SystemMessageCode.PLAYERINFORMATIONUPDATE;
                    systemMessage.ZU000000269 = 0;
                    systemMessage.ZU000000272 = "System";
                    systemMessage.ZU000000284.playerUid = p.playerUID;
                    systemMessage.ZU000000284.playerName = p.playerName;
                    client.MessageMngr.ProcessMessage(systemMessage);
                }
            }
            // Every accepted record refreshes the stamp, whether the player was new or existing
            // and whether or not anything changed.
            p.timeStamp = Environment.TickCount;
        }

        /// <summary>
        /// Removes entries with the given UID from the lobby list, calls CleanUp on each and keeps
        /// playersCount in step.
        /// </summary>
        internal void RemovePlayer(uint playerUID)
        {
            for (int pno = 0; pno < players.Count; pno++)
            {
                if (players[pno].playerUID == playerUID)
                {
                    // The PLAYERREMOVED notice depends on the auto-update flag reached through
                    // client.LobbyMngr.ZU000000055; the removal itself happens either way.
                    if (client.LobbyMngr.ZU000000055.IsPlayerListAutoUpdate)
                    {
                        systemMessage.ResetState();
                        systemMessage.ZU000000262 = MessageType.SYSDATA;
                        systemMessage.ZU000000270 = (int)SystemMessageCode.PLAYERREMOVED; //Notify player removed

                        systemMessage.ZU000000269 = 0;
                        systemMessage.ZU000000272 = "System";
                        systemMessage.ZU000000284.playerUid = players[pno].playerUID;
                        systemMessage.ZU000000284.playerName = players[pno].playerName;


                        client.MessageMngr.ProcessMessage(systemMessage);
                    }
                    players[pno].CleanUp();
                    players[pno] = null;
                    players.RemoveAt(pno);
                    playersCount = players.Count;
                }
            }
        }

        /// <summary>
        /// Sends PLAYERLISTRESET before emptying, and only when the service is started, the client
        /// is connected and the list holds at least one player. The entries are then cleaned up and
        /// removed in any case.
        /// </summary>
        internal void ClearPlayers()
        {
            if (client.m_boClientServiceStarted &&
                client.m_boConnected)
            {
                if (playersCount > 0)
                {
                    systemMessage.ResetState();
                    systemMessage.ZU000000262 = MessageType.SYSDATA;
                    systemMessage.ZU000000270 = (int)SystemMessageCode.PLAYERLISTRESET;
                    systemMessage.ZU000000269 = 0;
                    systemMessage.ZU000000272 = "System";
                    client.MessageMngr.ProcessMessage(systemMessage);
                }
            }
            // Works from the last index down, so each RemoveAt leaves the indices still to visit
            // unchanged.
            int pno = players.Count - 1;
            while (false == (pno < 0))
            {
                players[pno].CleanUp();
                players[pno] = null;
                players.RemoveAt(pno);
                pno--;
            }
            playersCount = 0;
        }
    }

    /// <summary>
    /// Player list for the one game in gameID. It accepts only records for that game while the room
    /// is joined, tells entries apart by game ticket, and reports changes as GAMEPLAYER* system
    /// messages.
    /// </summary>
    public sealed class CGPlayerList
    {
        private LobbyClient client;
        internal uint gameID;
        internal List<CPlayer> players;
        internal int playersCount;
        internal bool autoUpdate;
        internal bool listInitialized;
        internal bool ZU000000317 { get { return autoUpdate; } set { autoUpdate = value; } }
        internal int ZU000000318 { get { return playersCount; } }
        internal List<CPlayer> ZU000000319 { get { return players; } }
        internal bool ZU000000322 { get { return listInitialized; } set { listInitialized = value; } }
        /// <summary>
        /// m_nRoomUID is an internal alias of gameID.
        /// </summary>
        internal uint m_nRoomUID { get { return gameID; } set { gameID = value; } }
        internal void _Z_Initialize() { Reset(); }
        internal void m_Dispose() { CleanUp(); }
        private MessageState systemMessage;

        internal CGPlayerList(LobbyClient client)
        {
            this.client = client;
            players = new List<CPlayer>();
            systemMessage = new MessageState();
            Reset();
        }

        internal void Reset()
        {
            // gameID is cleared before ClearPlayers runs.
            gameID = 0;
            this.ClearPlayers();
            playersCount = 0;
            autoUpdate = false;
            listInitialized = false;
            systemMessage.ResetState();
        }

        internal void CleanUp()
        {
            if (players != null)
            {
                this.ClearPlayers();
                players = null;
            }
            if (systemMessage != null)
            {
                systemMessage.Dispose();
                systemMessage = null;
            }
        }

        public CPlayer GetPlayer(int index)
        {
            if (index < 0 || index >= playersCount)
                return null;
            else
                try
                {
                    return players[index];
                }
                catch
                {
                    return null;
                }
        }

        public CPlayer GetPlayer(uint playerUID)
        {
            int i = 0;
            while (i < this.playersCount)
            {
                try
                {
                    if (players[i].playerUID == playerUID)
                        return players[i];
                }
                catch
                {
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Matches both UID and game ticket, so an older entry of a rejoining player is not
        /// returned for the new ticket.
        /// </summary>
        public CPlayer GetPlayer(uint playerUID, uint playerTicketNo)
        {
            int i = 0;
            while (i < this.playersCount)
            {
                try
                {
                    if (players[i].playerUID == playerUID &&
                        players[i].tickets.gameTicketNo == playerTicketNo)
                        return players[i];
                }
                catch
                {
                }
                i++;
            }
            return null;
        }

        public int PlayersCount
        {
            get
            {
                return playersCount;
            }
        }

        /// <summary>
        /// Same flow as the lobby version, with two additions: it refuses with UNABLE_TO_INITIATE
        /// when no room is joined, and it logs each outcome when ZU000000030.ZU000000027 is true.
        /// </summary>
        public RequestResult SetPlayerListAutoUpdate(bool enable)
        {
            if (client.ZU000000030.ZU000000027)
                client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Requesting...");

            if (client.m_boClientServiceStarted == false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method while client service not yet started!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            if (client.m_boConnected == false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method while not connected to server!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            if (client.ZU000000038 != false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method while system is aborting network operation!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }

            if (client.m_GameMngr.m_boRoomJoined == false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method while not yet joined on game!");
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }

            if (enable == true && autoUpdate != false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method to enable while already enabled!");
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }

            if (enable == false && autoUpdate == false)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | Invoking method to disable while already disabled!");
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }

            CommonHelper.DoBlockingDelay(1000);
            int seqNo = client.ZU000000062.ZU000000063.GenerateMessageUniqueID();
            // For seqNo 42, gameID 7 and enable true, the payload is "[BEGCRLU|42|7|2|1|CRLUEND]".
            // With gameID still 0, the ID field reads 0.
            string dataToSend = "[BEGCRLU|" + seqNo.ToString() + "|" + gameID.ToString() + "|2|" + ((true == enable) ? "1" : "0") + "|CRLUEND]";
            byte[] bytesToSend = UTF8Encoding.UTF8.GetBytes(dataToSend.ToCharArray());
            if (true == enable) autoUpdate = true;
            client.ZU000000064.ZU000000302 = false;
            Message m = client.SendSysMessage("RLU", seqNo, bytesToSend);
            client.ZU000000064.ZU000000302 = true;
            if (true == enable) autoUpdate = false;

            if (null == m)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | SERVER TAKES TOO LONG TO RESPOND!");
                return RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            }
            else if (LOBBYSERVERMESSAGETYPE.FAILED == m.Command)
            {
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | UNABLE TO INITATE REQUEST!");
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            else
            {
                // As in the lobby list, success empties the list and requires initial-list records
                // before ordinary updates are taken again.
                this.ClearPlayers();
                autoUpdate = enable;
                listInitialized = false;
                if (client.ZU000000030.ZU000000027)
                    client.ZU000000030.InsertMessage("W| GameMngr.PlayerList.SetPlayerListAutoUpdate( " + enable.ToString() + " ) | REQUEST GRANTED.");
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
        }

        public bool IsPlayerListAutoUpdate
        {
            get
            {
                return autoUpdate;
            }
        }

        /// <summary>
        /// Merges one record into the game list. Records for another game, or arriving while no
        /// room is joined, are dropped before the auto-update and initialization checks.
        /// </summary>
        internal void UpdatePlayer(CPlayer player, bool isInitialList)
        {
            if (client.m_GameMngr.m_boRoomJoined == false)
                return;

            if (player.gameID != gameID)
                return;


            if (autoUpdate == false)
                return;

            if (true != isInitialList && listInitialized == false)
                return;

            int pindex = -1;
            bool notyet = false;
            CPlayer p = GetPlayer(player.playerUID);
            // A stored entry whose game ticket differs from the incoming one counts as stale. For
            // example, with ticket 5 stored and ticket 6 arriving, the old entry is removed with a
            // GAMEPLAYERREMOVED notice and the new record is then added as a new player.
            if (null != p)
            {
                if (p.tickets.gameTicketNo != player.tickets.gameTicketNo)
                {
                    // Ticket 0 tells RemovePlayers to drop every entry with this UID, not only
                    // one.
                    RemovePlayers(player.playerUID, 0, true);
                    p = null;
                }
            }

            if (null == p)
            {
                notyet = true;
                players.Add(player);
                playersCount = players.Count;
                pindex = players.Count - 1;
                p = GetPlayer(pindex);

                if (false == isInitialList)
                {
                    systemMessage.ResetState();
                    systemMessage.ZU000000262 = MessageType.SYSDATA;
                    systemMessage.ZU000000270 = (int)SystemMessageCode.GAMEPLAYERADDED;
                    systemMessage.ZU000000269 = 0;
                    systemMessage.ZU000000272 = "System";
                    systemMessage.ZU000000284.playerUid = p.playerUID;
                    systemMessage.ZU000000284.playerName = p.playerName;
                    systemMessage.ZU000000284.gameUid = p.gameID;

                    // The added notice carries the entry's game ID and game ticket, so receivers
                    // can tell rejoins apart.
                    systemMessage.ZU000000284.ticketNo = p.PlayerTickets.GameTicketNo;
                    client.MessageMngr.ProcessMessage(systemMessage);
                }
            }

            if (false == notyet)
            {
                // For an existing entry only the metadata is compared; other changed fields are
                // not copied here.
                if (p.metaData.metaFields != player.metaData.metaFields)
                {
                    p.metaData.metaFields = player.metaData.metaFields;

                    systemMessage.ResetState();
                    systemMessage.ZU000000262 = MessageType.SYSDATA;
                    systemMessage.ZU000000270 = (int)SystemMessageCode.GAMEPLAYERINFORMATIONUPDATE; //Notify player's meta data have been updated
                    systemMessage.ZU000000269 = 0;
                    systemMessage.ZU000000272 = "System";
                    systemMessage.ZU000000284.playerUid = p.playerUID;
                    systemMessage.ZU000000284.playerName = p.playerName;
                    systemMessage.ZU000000284.gameUid = p.gameID;
                    systemMessage.ZU000000284.ticketNo = p.PlayerTickets.GameTicketNo;
                    client.MessageMngr.ProcessMessage(systemMessage);
                }

            }
            p.timeStamp = Environment.TickCount;
        }

        /// <summary>
        /// Removes entries for a UID. Ticket 0 removes all of them; a non-zero ticket keeps only
        /// entries holding that ticket. For example, with entries for UID 9 holding tickets 3 and
        /// 4, RemovePlayers(9, 4, false) removes only the ticket 3 entry.
        /// </summary>
        internal void RemovePlayers(uint playerUID, uint ticketNo, bool notify)
        {
            CPlayer player = null;
            int plistc = players.Count - 1;
            // Walking from the end keeps the indices still to be visited valid after each removal.
            while (plistc > -1)
            {
                try
                {
                    player = players[plistc];
                }
                catch { plistc--; continue; }

                if (player.playerUID != playerUID)
                {
                    plistc--;
                    continue;
                }

                if (0 == ticketNo)
                {
                    RemovePlayer(plistc, notify);
                    plistc--;
                }
                else
                {
                    if (player.tickets.gameTicketNo != ticketNo)
                    {
                        RemovePlayer(plistc, notify);
                        plistc--;
                    }
                    else
                        plistc--;
                }
            }
        }

        /// <summary>
        /// Removes one entry by index, sending GAMEPLAYERREMOVED first when notify is set. An index
        /// the guard lets through but the list lacks makes the indexer throw, and the catch returns
        /// without changes.
        /// </summary>
        internal void RemovePlayer(int index, bool notify)
        {
            if (index < 0 || index > playersCount)
                return;
            CPlayer p;
            try
            {
                p = players[index];
            }
            catch
            {
                return;
            }
            if (null != p && notify)
            {
                systemMessage.ResetState();
                systemMessage.ZU000000262 = MessageType.SYSDATA;
                systemMessage.ZU000000270 = (int)SystemMessageCode.GAMEPLAYERREMOVED; //Notify player removed
                systemMessage.ZU000000269 = 0;
                systemMessage.ZU000000272 = "System";
                systemMessage.ZU000000284.playerUid = p.playerUID;
                systemMessage.ZU000000284.playerName = p.playerName;
                systemMessage.ZU000000284.gameUid = p.gameID;
                systemMessage.ZU000000284.ticketNo = p.PlayerTickets.GameTicketNo;
                client.MessageMngr.ProcessMessage(systemMessage);
            }
            // The try lets a failed cleanup or removal leave the list and playersCount as they
            // were, without raising.
            try
            {
                players[index].CleanUp();
                players[index] = null;
                players.RemoveAt(index);
                playersCount = players.Count;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the lobby list, this one empties itself first. It then sends GAMEPLAYERLISTRESET
        /// whenever the client is started, connected, ZU000000038 is false and a room is joined,
        /// even if the list was already empty.
        /// </summary>
        internal void ClearPlayers()
        {
            int pno = players.Count - 1;
            while (false == (pno < 0))
            {
                players[pno].CleanUp();
                players[pno] = null;
                players.RemoveAt(pno);
                pno--;
            }
            playersCount = 0;
            if (client.m_boClientServiceStarted &&
                client.m_boConnected &&
                client.ZU000000038 == false &&
                client.m_GameMngr.m_boRoomJoined)
            {
                systemMessage.ResetState();
                systemMessage.ZU000000262 = MessageType.SYSDATA;
                systemMessage.ZU000000270 = (int)SystemMessageCode.GAMEPLAYERLISTRESET;
                systemMessage.ZU000000269 = 0;
                systemMessage.ZU000000272 = "System";
                client.MessageMngr.ProcessMessage(systemMessage);
            }
        }
    }
}
