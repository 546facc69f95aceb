/*
 * Keeps a client-side list of the game sessions that belong to the room (gameUID) the client has
 * joined, and reports changes to that list through the lobby client's message manager.
 * SetSessionListAutoUpdate asks the server to start or stop pushing session updates; it is a
 * blocking request, and the list is cleared when the server grants it. PutSessionInfo adds
 * sessions it does not know and merges the started flag and player count into ones it does, and
 * RemoveSessionInfo drops them, raising GAME_ADDED, GAME_MODIFIED or GAME_LEFT as it goes. The
 * count field mirrors sessions.Count, and the getters bound their searches by it. One MessageState
 * object is reused for the added and modified notices, so it is reset before each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVLETIX.Net.Enum;
using ZCommon;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Holds one session's data: the fields are internal so the list can fill and merge them, while
    /// callers outside the assembly only get the read-only properties below.
    /// </summary>
    public class CGameSessionInfo
    {
        // >>>>>>>>>> LOCAL PROPERTY

        internal uint gameUID;
        internal uint sessionUID;
        internal uint creatorUID;
        internal string creatorName;
        internal int maxPlayersCount;
        internal int playersCount;
        internal bool isStarted;
        internal bool isPrivate;
        internal string remarks;
        internal int lastUpdate;
        /// <summary>
        /// Internal read/write aliases over five of the fields above; each passes straight through
        /// to its field.
        /// </summary>
        internal uint ZU000000067 { get { return gameUID; } set { gameUID = value; } }
        internal uint ZU000000179 { get { return sessionUID; } set { sessionUID = value; } }
        internal uint ZU000000310 { get { return creatorUID; } set { creatorUID = value; } }
        internal string ZU000000311 { get { return creatorName; } set { creatorName = value; } }
        internal bool ZU000000312 { get { return isStarted; } set { isStarted = value; } }

        // property
        public uint GameUID { get { return gameUID; } }
        public uint SessionUID { get { return sessionUID; } }
        public uint CreatorUID { get { return creatorUID; } }
        public string CreatorName { get { return creatorName; } }
        public int MaxPlayersCount { get { return maxPlayersCount; } }
        public int PlayersCount { get { return playersCount; } }
        public bool IsStarted { get { return isStarted; } }
        public bool IsPrivate { get { return isPrivate; } }
        public string Remarks { get { return remarks; } }
        public int LastUpdate { get { return lastUpdate; } }
    }

    /// <summary>
    /// Owned by a LobbyClient. The constructor needs a client whose m_GameMngr, MessageMngr and
    /// logger are reachable, because the request and merge paths read them on every call.
    /// </summary>
    public sealed class CGameSessionList
    {
        // >>>>>>>>>> LOCAL OBJECT

        private LobbyClient lobbyClient;

        // >>>>>>>>>> PUBLIC PROPERTY

        // current joined room number
        internal uint gameUID;
        // a container of game session
        internal List<CGameSessionInfo> sessions;
        // game sessions size
        internal int count;
        // game session status auto update
        internal bool isAutoUpdate;
        /// <summary>
        /// While false, PutSessionInfo accepts only calls with isListing set, so pushed single
        /// updates are dropped until a full listing has been received; a granted auto-update
        /// request sets it back to false.
        /// </summary>
        internal bool isSessionListReceived;
        /// <summary>
        /// Same storage as gameUID; setting either one changes which sessions PutSessionInfo
        /// accepts.
        /// </summary>
        internal uint m_nRoomUID { get { return gameUID; } set { gameUID = value; } }
        internal void _Z_Initialize() { Reset(); }
        internal void m_Dispose() { Release(); }

        // current session message
        private MessageState sessionMessage;

        //// >>>>>>>>>> PUBLIC METHOD

        internal CGameSessionList(LobbyClient client)
        {
            // The list and the message object must exist before Reset runs, because Reset calls
            // Clear (which reads sessions.Count) and sessionMessage.ResetState.
            lobbyClient = client;
            sessions = new List<CGameSessionInfo>();
            sessionMessage = new MessageState();
            Reset();
        }

        // internal process
        internal void Reset()
        {
            // Unlike Release, this keeps the list and message objects, so the instance can be
            // filled again afterwards; gameUID is left unchanged.
            Clear();
            count = 0;
            isAutoUpdate = false;
            isSessionListReceived = false;
            sessionMessage.ResetState();
        }

        // internal process
        internal void Release()
        {
            // Both members end up null, so Reset, Clear or the add path of PutSessionInfo would
            // throw if called after this; GetSessionInfo still returns null because it is bounded
            // by count.
            if (sessions != null)
            {
                Clear();
                sessions = null;
            }
            if (sessionMessage != null)
            {
                sessionMessage.Dispose();
                sessionMessage = null;
            }
        }

        public CGameSessionInfo GetSessionInfo(int index)
        {
            // Bounded by count, not sessions.Count; if the two ever differ, the catch below turns
            // an out-of-range read into null.
            if ((index < 0) || (index >= count))
                return null;
            try
            {
                return (sessions[index]);
            }
            catch
            {
                return null;
            }
        }

        public CGameSessionInfo GetSessionInfo(uint sessionUID)
        {
            // Linear search in list order that returns the first entry whose sessionUID matches;
            // it returns null for an empty list or when no entry matches.
            for (int i = 0; (uint)i < count; i++)
            {
                try
                {
                    if (sessions[i].sessionUID == sessionUID)
                        return (sessions[i]);
                }
                catch
                {
                    continue;
                }
            }
            return null;
        }

        // get a number how many game sessions are in this game
        // this number got updated by network
        public int SessionCount { get { return count; } }

        // set request to update sessionlist from network on any changes
        public RequestResult SetSessionListAutoUpdate(bool enable)
        {
            // Every log call is guarded by the logger's ZU000000027 flag, so the message strings
            // are only built when logging is on.
            if (lobbyClient.ZU000000030.ZU000000027)
                lobbyClient.ZU000000030.InsertMessage("M| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Requesting...");

            // The checks run in a fixed order and the first one that fails decides the result:
            // service started, connected, not aborting (ZU000000038 is raised by the receiver
            // after too many failed reads), then room joined.
            if (!lobbyClient.m_boClientServiceStarted)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method while client service not yet started!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (!lobbyClient.m_boConnected)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method while not connected to server!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (lobbyClient.ZU000000038)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method while system is aborting network operation!");
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (!lobbyClient.m_GameMngr.m_boRoomJoined)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method while not yet joined on game!");
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            // Asking for the state already in force is answered as success without contacting the
            // server, so repeated calls are harmless.
            if ((enable == true) && (isAutoUpdate == true))
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method to enable while already enabled!");
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
            if ((enable == false) && (isAutoUpdate == false))
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | Invoking method to disable while already disabled!");
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }

            // Blocks the calling thread for a fixed delay of 1000 before the request is built;
            // this cost is paid only when the state actually changes.
            CommonHelper.DoBlockingDelay(1000);

            var sn = lobbyClient.ZU000000062.ZU000000063.GenerateMessageUniqueID();

            // Example: with message id 7, room 12 and enable true, this builds
            // "[BEGCRLU|7|12|5|1|CRLUEND]", and the server's reply is matched to it by the "RLU"
            // tag and id sn.
            string szPacket = "[BEGCRLU|" + sn.ToString() + "|" + gameUID.ToString() + "|5|" + ((enable == true) ? "1" : "0") + "|CRLUEND]";
            byte[] buffer = Encoding.UTF8.GetBytes(szPacket.ToCharArray());

            if (enable == false)
                isAutoUpdate = true;
            // ZU000000302 is cleared only for the duration of the blocking SendSysMessage call and
            // set back to true once that call returns, whatever the reply.
            lobbyClient.ZU000000064.ZU000000302 = false;
            Message receivedMsg = lobbyClient.SendSysMessage("RLU", sn, buffer);
            lobbyClient.ZU000000064.ZU000000302 = true;
            if (enable == true)
                isAutoUpdate = false;
            // A null reply is reported as a timeout; a reply whose Command is 0 counts as refused,
            // and in both cases the list and flag stay as they were.
            if (receivedMsg == null)
                return RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            if (receivedMsg.Command == 0)
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;

            if (lobbyClient.ZU000000030.ZU000000027)
                lobbyClient.ZU000000030.InsertMessage("M| GameMngr.SessionList.SetSessionListAutoUpdate( " + enable.ToString() + " ) | REQUEST GRANTED.");

            // Only a granted request reaches this point: old entries are dropped and the received
            // flag is cleared, so a fresh listing has to arrive before pushed updates apply again.
            Clear();
            isAutoUpdate = enable;
            isSessionListReceived = false;

            return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
        }

        // returns true if reporter is updating sessionlist from network on any changes
        public bool IsSessionListAutoUpdate { get { return isAutoUpdate; } }

        // >>>>>>>>>> INTERNAL PROCESS EXCLUSIVE FOR SANCTUARY

        // add a session info to the sessionlist
        internal void PutSessionInfo(CGameSessionInfo sessionInfo, bool isListing)
        {
            // Entries are silently ignored unless a room is joined, the entry's gameUID matches
            // this list's room, and auto-update is on.
            if (!lobbyClient.m_GameMngr.m_boRoomJoined)
                return;

            if (sessionInfo.gameUID != gameUID)
                return;

            if (isAutoUpdate == false)
                return;

            if ((isListing == false) && (isSessionListReceived == false))
                return;

            int index = -1;
            bool add = false;

            // Lookup by sessionUID decides between the add path and the merge path.
            CGameSessionInfo si = GetSessionInfo(sessionInfo.SessionUID);
            if (si == null)
            {
                add = true;
                // New entries are stamped with Environment.TickCount and stored as the caller's
                // own object; count is synced right after the Add so that GetSessionInfo(index)
                // can see the new last slot.
                sessionInfo.lastUpdate = System.Environment.TickCount;
                sessions.Add(sessionInfo);
                count = sessions.Count;
                index = sessions.Count - 1;
                si = GetSessionInfo(index);
                // Entries that arrive as part of a full listing are added silently; only a single
                // pushed addition raises GAME_ADDED, and it returns at once because a new entry
                // has nothing to merge.
                if (isListing == false)
                {
                    // ResetState clears whatever the previous notice left in the shared message
                    // object before its fields are filled in again.
                    sessionMessage.ResetState();
                    sessionMessage.ZU000000262 = MessageType.SYSDATA;
                    sessionMessage.ZU000000270 = NetCommon.USRD_CODE.GAME_ADDED;
                    sessionMessage.ZU000000269 = EMessagePriorityClass.NONE;
                    sessionMessage.ZU000000272 = "System";
                    sessionMessage.ZU000000284.gameUid = si.gameUID;
                    sessionMessage.ZU000000284.sessionUid = si.sessionUID;
                    lobbyClient.MessageMngr.ProcessMessage(sessionMessage);
                    return;
                }
            }

            // Only isStarted and playersCount are merged into a known entry; the other fields keep
            // their first values, and lastUpdate is refreshed even when nothing changed.
            if (add == false)
            {
                bool modified = false;
                si.lastUpdate = System.Environment.TickCount;
                if (si.isStarted != sessionInfo.isStarted)
                {
                    si.isStarted = sessionInfo.isStarted;
                    modified = true;
                }
                if (si.playersCount != sessionInfo.playersCount)
                {
                    si.playersCount = sessionInfo.playersCount;
                    modified = true;
                }
                // GAME_MODIFIED is raised once per call, even when both fields changed.
                if (modified == true)
                {
                    sessionMessage.ResetState();
                    sessionMessage.ZU000000262 = MessageType.SYSDATA;
                    sessionMessage.ZU000000270 = NetCommon.USRD_CODE.GAME_MODIFIED;
                    sessionMessage.ZU000000269 = EMessagePriorityClass.NONE;
                    sessionMessage.ZU000000272 = "System";
                    sessionMessage.ZU000000284.gameUid = si.gameUID;
                    sessionMessage.ZU000000284.sessionUid = si.sessionUID;
                    lobbyClient.MessageMngr.ProcessMessage(sessionMessage);
                }
            }
        }

        // remove a session info from sessionlist
        internal void RemoveSessionInfo(uint sessionUID)
        {
            // Walks from the end so RemoveAt never shifts an entry the loop has not yet visited;
            // every entry with a matching sessionUID is removed, not just the first.
            for (int i = sessions.Count - 1; i > -1; i--)
            {
                CGameSessionInfo _si = null;
                try
                {
                    _si = sessions[i];
                }
                catch
                {
                    continue;
                }
                if (_si.sessionUID != sessionUID)
                    continue;

                // GAME_LEFT is raised only while the lobby client's session list has auto-update
                // on, and it uses a new MessageState instead of the shared one.
                if (lobbyClient.GameMngr.SessionList.IsSessionListAutoUpdate)
                {
                    MessageState messageData = new MessageState();
                    messageData.ZU000000262 = MessageType.SYSDATA;
                    messageData.ZU000000270 = NetCommon.USRD_CODE.GAME_LEFT;
                    messageData.ZU000000269 = EMessagePriorityClass.NONE;
                    messageData.ZU000000272 = "System";
                    messageData.ZU000000284.gameUid = _si.gameUID;
                    messageData.ZU000000284.sessionUid = sessionUID;
                    lobbyClient.MessageMngr.ProcessMessage(messageData);
                }

                // count is resynced after each removal, so GetSessionInfo stays bounded correctly
                // while the loop runs.
                sessions[i] = null;
                sessions.RemoveAt(i);
                count = sessions.Count;
            }
        }

        // clear list
        internal void Clear()
        {
            // Removes from the end for the same index-shifting reason; the empty catch keeps one
            // failed slot from stopping the rest.
            for (int i = sessions.Count - 1; i > -1; i--)
            {
                try
                {
                    sessions[i] = null;
                    sessions.RemoveAt(i);
                }
                catch
                {
                }
            }
            // Set to zero outright rather than read from the list, so count reads 0 even if some
            // slot failed to be removed.
            count = 0;
        }
    }
}
