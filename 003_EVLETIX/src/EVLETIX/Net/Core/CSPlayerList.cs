/*
 * Keeps the players of one session (sessionUID) on the client and reports joins, changes and
 * departures through the lobby client's message manager. SetPlayerListAutoUpdate asks the server
 * to start or stop pushing player updates; it is a blocking request, and the list is cleared when
 * the server grants it. PutPlayer adds a player or merges a known one, using the session ticket
 * number to tell a returning player apart from a fresh entry, and RemovePlayer and RemovePlayerAt
 * take players out, disposing them. The count field mirrors players.Count and bounds the getters.
 * One MessageState object is reused for every notice, so it is reset before each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVLETIX.Net.Enum;
using ZCommon;

namespace EVLETIX.Net.Core
{
    public sealed class CSPlayerList
    {
        // >>>>>>>>>> LOCAL OBJECT

        private LobbyClient lobbyClient;

        // >>>>>>>>>> PUBLIC PROPERTY

        // current joined room number
        internal uint sessionUID;
        // a container of player
        internal List<CPlayer> players;
        // player list size
        internal int count;
        // player status auto update
        internal bool isAutoUpdate;
        /// <summary>
        /// Cleared by a granted auto-update request; nothing in this class reads it.
        /// </summary>
        internal bool isPlayerListReceived;
        /// <summary>
        /// The ZU-named and ARR_ members are plain aliases over the fields above; only ZU000000317,
        /// ZU000000322 and UID can write.
        /// </summary>
        internal bool ZU000000317 { get { return isAutoUpdate; } set { isAutoUpdate = value; } }
        internal int ZU000000318 { get { return count; } }
        internal List<CPlayer> ZU000000319 { get { return players; } }
        internal bool ZU000000322 { get { return isPlayerListReceived; } set { isPlayerListReceived = value; } }
        internal uint UID { get { return sessionUID; } set { sessionUID = value; } }
        internal List<CPlayer> ARR_Player { get { return players; } }
        internal int ARR_PlayerCount { get { return count; } }
        /// <summary>
        /// Unlike Release, Reset keeps the list and message objects, but it also sets sessionUID to
        /// 0, so no player is accepted until UID is set again.
        /// </summary>
        internal void DataReset() { Reset(); }

        // current session message
        private MessageState sessionMessage;

        //// >>>>>>>>>> PUBLIC METHOD

        internal CSPlayerList(LobbyClient client)
        {
            lobbyClient = client;
            players = new List<CPlayer>();
            // Both objects must exist before Reset, which calls Clear (reading players.Count).
            sessionMessage = new MessageState();
            sessionMessage.ResetState();
            Reset();
        }

        // internal process
        internal void Reset()
        {
            Clear();
            isAutoUpdate = false;
            count = 0;
            sessionUID = 0;
        }

        // internal process
        internal void Release()
        {
            // Clear disposes every stored player before the list is dropped; afterwards players is
            // null, so Reset and the add path would throw.
            if (players != null)
            {
                Clear();
                players = null;
            }
            if (sessionMessage != null)
            {
                sessionMessage.Dispose();
                sessionMessage = null;
            }
        }

        public CPlayer GetPlayer(int index)
        {
            // Bounded by count; the catch returns null if count and the list ever differ.
            if ((index < 0) || (index >= count))
                return null;
            try
            {
                return (players[index]);
            }
            catch
            {
                return null;
            }
        }

        public CPlayer GetPlayer(uint playerUID)
        {
            // Returns the first entry with this ZU000000180 value; if several entries share it
            // with different tickets, use the overload that also matches the ticket.
            for (int i = 0; (uint)i < count; i++)
            {
                try
                {
                    if (players[i].ZU000000180 == playerUID)
                        return (players[i]);
                }
                catch
                {
                    continue;
                }
            }
            return null;
        }

        public CPlayer GetPlayer(uint playerUID, uint playerTicketNo)
        {
            // Both the ZU000000180 value and tickets.sessionTicketNo must match; returns null when
            // nothing matches.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if ((players[i].ZU000000180 == playerUID) && (players[i].tickets.sessionTicketNo == playerTicketNo))
                        return (players[i]);
                }
                catch
                {
                    continue;
                }
            }
            return null;
        }

        public int PlayersCount { get { return count; } }

        // set request to update playerlist from server on any changes
        public RequestResult SetPlayerListAutoUpdate(bool enable)
        {
            // The checks run in a fixed order and the first one that fails decides the result; a
            // session must be joined (ZU000000101.SESSIONJOINED) before the server is asked.
            if (!lobbyClient.m_boClientServiceStarted)
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            if (!lobbyClient.m_boConnected)
                return RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            if (lobbyClient.ZU000000038)
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            if (!lobbyClient.ZU000000101.SESSIONJOINED)
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            // Asking for the state already in force returns success without contacting the server.
            if ((enable == true) && (isAutoUpdate == true))
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            if ((enable == false) && (isAutoUpdate == false))
                return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;

            CommonHelper.DoBlockingDelay(1000);

            var sn = lobbyClient.ZU000000062.ZU000000063.GenerateMessageUniqueID();

            // Example: with message id 9, session 40 and enable false, this builds
            // "[BEGCRLU|9|40|3|0|CRLUEND]"; the reply is matched by the "RLU" tag and id sn.
            string szPacket = "[BEGCRLU|" + sn.ToString() + "|" + sessionUID.ToString() + "|3|" + ((enable == true) ? "1" : "0") + "|CRLUEND]";
            byte[] buffer = Encoding.UTF8.GetBytes(szPacket.ToCharArray());

            // When enabling, the flag reads true while the blocking send is in progress and false
            // once it returns; it takes its final value only after a granted reply.
            if (enable == true)
                isAutoUpdate = true;
            // ZU000000302 is cleared only for the duration of the blocking send and set back to
            // true once the call returns.
            lobbyClient.ZU000000064.ZU000000302 = false;
            Message receivedMsg = lobbyClient.SendSysMessage("RLU", sn, buffer);
            lobbyClient.ZU000000064.ZU000000302 = true;
            if (enable == true)
                isAutoUpdate = false;
            // A null reply means timeout and Command 0 means refused; in both cases the list is
            // left untouched.
            if (receivedMsg == null)
                return RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            if (receivedMsg.Command == 0)
                return RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;

            // A granted request drops and disposes every stored player and clears the received
            // flag.
            Clear();
            isAutoUpdate = enable;
            isPlayerListReceived = false;

            return RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
        }

        public bool IsPlayerListAutoUpdate { get { return isAutoUpdate; } }

        // >>>>>>>>>> INTERNAL PROCESS EXCLUSIVE FOR SANCTUARY

        // put player to the playerlist
        internal void PutPlayer(CPlayer player, bool isListing)
        {
            // Only players whose ZU000000179 equals this list's sessionUID are accepted; unlike
            // the session list, there is no auto-update or joined check here.
            if (player.ZU000000179 != sessionUID)
                return;
            int index = -1;
            bool add = false;

            CPlayer p = GetPlayer(player.ZU000000180);
            if (p != null)
            {
                // The same ZU000000180 value with a different session ticket counts as a new
                // entry. Example: with ticket 4 stored and ticket 5 arriving, every entry with
                // that ZU000000180 value is removed with PLAYER_LEFT, and ticket 5 is then added
                // as new.
                if (p.PlayerTickets.sessionTicketNo != player.PlayerTickets.sessionTicketNo)
                {
                    RemovePlayer(player.ZU000000180, 0, true);
                    p = null;
                }
            }
            if (p == null)
            {
                add = true;
                // The caller's object itself is stored; count is synced before GetPlayer(index) so
                // that the new last slot is in range.
                players.Add(player);
                count = players.Count;
                index = players.Count - 1;
                p = GetPlayer(index);
                // notify a player join
                if (isListing == false)
                {
                    sessionMessage.ResetState();
                    sessionMessage.ZU000000262 = MessageType.SYSDATA;
                    sessionMessage.ZU000000270 = NetCommon.USRD_CODE.PLAYER_JOIN;
                    sessionMessage.ZU000000269 = EMessagePriorityClass.NONE;
                    sessionMessage.ZU000000272 = "System";
                    sessionMessage.ZU000000284.playerUid = p.ZU000000180;
                    sessionMessage.ZU000000284.playerName = p.playerName;
                    sessionMessage.ZU000000284.gameUid = p.ZU000000067;
                    sessionMessage.ZU000000284.sessionUid = p.ZU000000179;
                    sessionMessage.ZU000000284.ticketNo = p.PlayerTickets.sessionTicketNo;
                    lobbyClient.MessageMngr.ProcessMessage(sessionMessage);
                }
            }

            // update a player info
            if (add == false)
            {
                // Only ZU000000303, isSessionCreator, isReadyToPlay and metaData.metaFields are
                // merged into the stored player; the incoming object is not kept.
                bool modified = false;

                if (p.ZU000000303 != player.ZU000000303)
                {
                    p.ZU000000303 = player.ZU000000303;
                    modified = true;
                }

                if (p.isSessionCreator != player.isSessionCreator)
                {
                    p.isSessionCreator = player.isSessionCreator;
                    modified = true;
                }

                if (p.isReadyToPlay != player.isReadyToPlay)
                {
                    p.isReadyToPlay = player.isReadyToPlay;
                    modified = true;
                }

                // Compared with !=, so whatever that operator means for the metaFields type
                // decides whether a change is seen.
                if (p.metaData.metaFields != player.metaData.metaFields)
                {
                    p.metaData.metaFields = player.metaData.metaFields;
                    modified = true;
                }

                // PLAYER_INFO is raised once per call, however many fields changed.
                if (modified == true)
                {
                    sessionMessage.ResetState();
                    sessionMessage.ZU000000262 = MessageType.SYSDATA;
                    sessionMessage.ZU000000270 = NetCommon.USRD_CODE.PLAYER_INFO;
                    sessionMessage.ZU000000269 = EMessagePriorityClass.NONE;
                    sessionMessage.ZU000000272 = "System";
                    sessionMessage.ZU000000284.playerUid = p.ZU000000180;
                    sessionMessage.ZU000000284.playerName = p.playerName;
                    sessionMessage.ZU000000284.gameUid = p.ZU000000067;
                    sessionMessage.ZU000000284.sessionUid = p.ZU000000179;
                    sessionMessage.ZU000000284.ticketNo = p.PlayerTickets.sessionTicketNo;
                    lobbyClient.MessageMngr.ProcessMessage(sessionMessage);
                }
            }
            // The timestamp is refreshed on every accepted call, both add and merge.
            p.ZU000000330 = System.Environment.TickCount;
        }

        // remove player from playerlist
        internal void RemovePlayer(uint playerUID, uint ticketNo, bool notify)
        {
            CPlayer p = null;
            // Walks from the end so that removals never shift entries the loop has not yet
            // reached.
            for (int i = players.Count - 1; i > -1; i--)
            {
                try
                {
                    p = players[i];
                }
                catch
                {
                    continue;
                }
                // Passing ticketNo 0 removes every entry with this ZU000000180 value; any other
                // value removes only the entry with that session ticket.
                if (p.ZU000000180 != playerUID)
                    continue;
                // all ticket no
                if (ticketNo == 0)
                {
                    RemovePlayerAt(i, notify);
                    continue;
                }
                // selected ticket no
                if (p.PlayerTickets.sessionTicketNo == ticketNo)
                {
                    RemovePlayerAt(i, notify);
                    continue;
                }
            }
        }

        // remove a player from playerlist
        internal void RemovePlayerAt(int index, bool notify)
        {
            if ((index < 0) || (index > count))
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
            // The notice is built before Dispose so that the player's fields can still be read;
            // pass notify false to remove without raising PLAYER_LEFT.
            if ((p != null) && (notify))
            {
                sessionMessage.ResetState();
                sessionMessage.ZU000000262 = MessageType.SYSDATA;
                sessionMessage.ZU000000270 = NetCommon.USRD_CODE.PLAYER_LEFT;
                sessionMessage.ZU000000269 = EMessagePriorityClass.NONE;
                sessionMessage.ZU000000272 = "System";
                sessionMessage.ZU000000284.playerUid = p.ZU000000180;
                sessionMessage.ZU000000284.playerName = p.playerName;
                sessionMessage.ZU000000284.gameUid = p.ZU000000067;
                sessionMessage.ZU000000284.sessionUid = p.ZU000000179;
                sessionMessage.ZU000000284.ticketNo = p.PlayerTickets.sessionTicketNo;
                lobbyClient.MessageMngr.ProcessMessage(sessionMessage);
            }
            // Dispose, clearing the slot, RemoveAt and resyncing count run in one try block; an
            // index the list does not hold ends in the empty catch with nothing changed.
            try
            {
                players[index].Dispose();
                players[index] = null;
                players.RemoveAt(index);
                count = players.Count;
            }
            catch
            {
            }
        }

        // clear list
        internal void Clear()
        {
            // Disposes each player while removing from the end; count is set to zero afterwards.
            for (int i = players.Count - 1; i >= 0; i--)
            {
                players[i].Dispose();
                players[i] = null;
                players.RemoveAt(i);
            }
            count = 0;
        }
    }
}
