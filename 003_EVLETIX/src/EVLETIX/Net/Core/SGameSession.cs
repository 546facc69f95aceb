using System;
using System.Collections.Generic;

using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// This class provide ready to embed capability of game playing session of managed players
    /// </summary>
    public sealed class SGameSession
    {
        private LobbyServer CrntConnedRef;
        private SGame CrntGameRef;
        internal List<SPlayer> PlayerList;
        internal List<uint> TicketNoList;
        internal HashSet<uint> BannedUIDList;
        private MessageState MsgQueue;
        private BytesDataWriter BDWriter;

        internal uint CrntSessionUID;
        internal uint CrntCreatorUID;
        internal string CrntCreatorName;
        internal string CrntRemarks; //Remarks
        internal int CrntMaxPlayers;
        internal int CrntPlayersCount;
        internal bool CrntIsPrivate;
        internal string CrntPassword;
        internal bool CrntIsStarted;

        internal string MirrorStatus;
        internal int MirrorStatusVersion;
        internal bool MirroredIsStarted;
        internal int MirroredPlayersCount;
        internal uint ZU000000179 { get { return CrntSessionUID; } set { CrntSessionUID = value; } }
        internal uint ZU000000310 { get { return CrntCreatorUID; } set { CrntCreatorUID = value; } }
        internal string ZU000000311 { get { return CrntCreatorName; } set { CrntCreatorName = value; } }
        internal bool ZU000000312 { get { return CrntIsStarted; } set { CrntIsStarted = value; } }
        internal int ZU000000318 { get { return CrntPlayersCount; } set { CrntPlayersCount = value; } }
        internal List<SPlayer> ZU000000585 { get { return PlayerList; } }
        internal string ZU000000604 { get { return MirrorStatus; } set { MirrorStatus = value; } }
        internal int ZU000000611 { get { return MirrorStatusVersion; } set { MirrorStatusVersion = value; } }

        internal SGameSession(LobbyServer lobbyServer,
            SGame game)
        {
            CrntConnedRef = lobbyServer;
            CrntGameRef = game;

            PlayerList = new List<SPlayer>();
            TicketNoList = new List<uint>();
            BannedUIDList = new HashSet<uint>();

            MsgQueue = new MessageState();
            BDWriter = new BytesDataWriter();

            _Z_Init();
        }

        internal void _Z_Init()
        {
            CrntPlayersCount = 0;
            CrntIsStarted = false;

            MsgQueue.ResetState();
            BDWriter.SetDefault();
        }

        internal void _Z_CleanUp()
        {
            if (PlayerList != null)
            {
                RemoveAllPlayers();
                PlayerList = null;
            }

            if (MsgQueue != null)
            {
                MsgQueue.Dispose();
                MsgQueue = null;
            }

            if (BDWriter != null)
            {
                BDWriter = null;
            }
        }

        /// <summary>
        /// To accept or deny player acceptance to the game session
        /// </summary>
        /// <param name="playerUID">The UID of the player to accept</param>
        /// <param name="ticketNo">The ticket number of the player</param>
        /// <param name="acceptOption">Accept or deny the player</param>
        /// <returns>True if the player is accepted. False for otherwise</returns>
        public bool AcceptPlayer(uint playerUID,
            uint ticketNo, AcceptOption acceptOption)
        {
            SLobbyPlayer SLPlayer = CrntConnedRef.ZU000000099.ZU000000450
                ._Z_SGetPlayer(playerUID);
            if (SLPlayer == null) // The player must exist at the server for this call
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.AcceptPlayer(...) | Player UID not found at the main lobby!");
                }
                return false;
            }

            if (SLPlayer.ZU000000098.isTagForLobbyRemoval) // The player much not be marked for removal
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.AcceptPlayer(...) | Player already tag for main lobby removal!");
                }
                return false;
            }

            SPlayer SPlayer = CrntGameRef.GetPlayer(playerUID);
            if (SPlayer == null) // The player must also exist as a player of the game
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.AcceptPlayer(...) | Player UID not found at the game lobby!");
                }
                return false;
            }

            if (GetPlayer(playerUID) != null) // Or does the player already in the game session
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.AcceptPlayer(...) | Player already exist on session!");
                }
                return false;
            }

            string data;
            byte[] bytes;

            if (acceptOption == AcceptOption.Accept && !BannedUIDList.Contains(playerUID))
            {
                // Add the player to the session list
                //
                SPlayer.isReadyToPlay = false;
                SPlayer.ZU000000179 = CrntSessionUID;
                SPlayer.sessionTicketNo = ticketNo;
                PlayerList.Add(SPlayer);
                TicketNoList.Add(ticketNo);
                CrntPlayersCount = PlayerList.Count;

                // Reset player last request flag
                //
                SLPlayer.ZU000000614.Clear();

                // Enqueue message to player of the game for acceptance
                //
                MsgQueue.ResetState();
                MsgQueue.ZU000000262 = MessageType.SYSDATA;
                MsgQueue.ZU000000270 = 74;
                MsgQueue.ZU000000269 = 0u;
                MsgQueue.ZU000000272 = "System";
                MsgQueue.ZU000000284.playerUid = SPlayer.ZU000000180;
                MsgQueue.ZU000000284.playerName = SPlayer.playerName;
                MsgQueue.ZU000000284.gameUid = CrntGameRef.ZU000000067;
                MsgQueue.ZU000000284.sessionUid = CrntSessionUID;
                MsgQueue.ZU000000284.ticketNo = ticketNo;
                CrntConnedRef.MessageMngr.ProcessMessage(MsgQueue);

                // Prepare player last request data
                //
                SLPlayer.ZU000000615 = 1;
                data = "[BEGCJOS|" + SLPlayer.ZU000000616.ToString() + "|1|"
                    + ticketNo.ToString()
                    + "|CJOSEND]"; // the join reply the client reads: seq|response|ticket
                bytes = System.Text.Encoding.UTF8.GetBytes(data.ToCharArray());
                lock (SLPlayer.ZU000000592)
                {
                    SLPlayer.ZU000000593.Enqueue(bytes);
                }
                return true;
            }

            // The player is denied
            //
            MsgQueue.ResetState();
            MsgQueue.ZU000000262 = MessageType.SYSDATA;
            MsgQueue.ZU000000270 = 75;
            MsgQueue.ZU000000269 = 0u;
            MsgQueue.ZU000000272 = "System";
            MsgQueue.ZU000000284.playerUid = SPlayer.ZU000000180;
            MsgQueue.ZU000000284.playerName = SPlayer.playerName;
            MsgQueue.ZU000000284.gameUid = CrntGameRef.ZU000000067;
            MsgQueue.ZU000000284.sessionUid = CrntSessionUID;
            MsgQueue.ZU000000284.ticketNo = ticketNo;
            CrntConnedRef.MessageMngr.ProcessMessage(MsgQueue);

            // Prepare player last request data
            //
            SLPlayer.ZU000000615 = 2;
            data = "[BEGCJOS|" + SLPlayer.ZU000000616.ToString() + "|2|"
                + ticketNo.ToString() + "|CJOSEND]";
            bytes = System.Text.Encoding.UTF8.GetBytes(data.ToCharArray());
            lock (SLPlayer.ZU000000592)
            {
                SLPlayer.ZU000000593.Enqueue(bytes);
            }
            return false;
        }

        /// <summary>
        /// To get the player using its index in the session
        /// </summary>
        /// <param name="index">The index of the player in the session</param>
        /// <param name="playerTicketNo">The ticket number of the player</param>
        /// <returns>The SPlayer object representing the player</returns>
        public SPlayer GetPlayer(int index, out uint playerTicketNo)
        {
            playerTicketNo = 0u;
            if (index < 0 || index >= CrntPlayersCount) return null;
            playerTicketNo = TicketNoList[index];
            return PlayerList[index];
        }

        /// <summary>
        /// To get the player object using its unique id
        /// </summary>
        /// <param name="playerUID">The UID of the player to get</param>
        /// <returns>The SPlayer object representing the player</returns>
        public SPlayer GetPlayer(uint playerUID)
        {
            for (int a = 0; a < CrntPlayersCount; ++a)
            {
                if (PlayerList[a].ZU000000180 == playerUID)
                {
                    return PlayerList[a];
                }
            }
            return null;
        }

        internal bool _Z_IsPlayerExist(uint playerUID,
            uint ticketNo)
        {
            for (int a = 0; a < CrntPlayersCount; ++a)
                if (PlayerList[a].ZU000000180 == playerUID
                    && PlayerList[a].sessionTicketNo == ticketNo)
                    return true;
            return false;
        }

        /// <summary>
        /// To get the player object using its unique id
        /// </summary>
        /// <param name="playerUID">The uid of the player to get</param>
        /// <returns>The SPlayer object representing the player</returns>
        public SPlayer GetPlayer(uint playerUID, uint ticketNo)
        {
            for (int a = 0; a < CrntPlayersCount; ++a)
            {
                if (PlayerList[a].ZU000000180 == playerUID
                    && TicketNoList[a] == ticketNo)
                {
                    return PlayerList[a];
                }
            }
            return null;
        }

        /// <summary>
        /// To obtain the list control index of a given player uid
        /// </summary>
        /// <param name="playerUID">The uid of the player to search</param>
        /// <param name="index">The variable to receive the index</param>
        /// <returns>True if player indexed found, false for otherwise</returns>
        public bool GetPlayerIndex(uint playerUID, out int index)
        {
            index = -1;
            for (int a = 0; a < CrntPlayersCount; ++a)
            {
                if (PlayerList[a].ZU000000180 == playerUID)
                {
                    index = a;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// To obtain the list control index of a given player uid
        /// </summary>
        /// <param name="playerUID">The uid of the player to search</param>
        /// <param name="index">The variable to receive the index</param>
        /// <returns>True if player indexed found, false for otherwise</returns>
        public bool GetPlayerIndex(uint playerUID, uint ticketNo, out int index)
        {
            index = -1;
            for (int a = 0; a < CrntPlayersCount; ++a)
            {
                if (PlayerList[a].ZU000000180 == playerUID
                    && TicketNoList[a] == ticketNo)
                {
                    index = a;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// To remove a player from the game session by kicking it out
        /// </summary>
        /// <param name="playerUID">The UID of the player to remove</param>
        /// <param name="ticketNo">Player's game ticket number - 0 for all</param>
        /// <param name="isKickByCreator">Is the kicking request made by the creator</param>
        /// <returns>True for successfully processing command. False for otherwise</returns>
        public bool RemovePlayerByKicking(uint playerUID, uint ticketNo,
            bool isKickByCreator)
        {
            SPlayer SPlayer = null;
            SLobbyPlayer SLPlayer = null;
            bool playerFound = false;
            uint ticknoHolder = 0u;
            string theMessage1 = "";
            int indexer = PlayerList.Count - 1;

            while (indexer > -1)
            {
                try
                {
                    SPlayer = PlayerList[indexer];
                    ticknoHolder = TicketNoList[indexer];
                }
                catch
                {
                    indexer--;
                    continue;
                }

                if (SPlayer == null)
                {
                    PlayerList[indexer] = null;
                    PlayerList.RemoveAt(indexer);
                    TicketNoList.RemoveAt(indexer);
                    CrntPlayersCount = PlayerList.Count;
                    indexer--;
                    continue;
                }

                if (SPlayer.ZU000000180 != playerUID) // The UIDs must match
                {
                    indexer--;
                    continue;
                }

                if (ticketNo != 0u) // Ticket No 0 is for all instances
                {
                    if (ticknoHolder != ticketNo) // The ticket no. must match
                    {
                        indexer--;
                        continue;
                    }
                }

                PlayerList[indexer] = null;
                PlayerList.RemoveAt(indexer);
                TicketNoList.RemoveAt(indexer);
                CrntPlayersCount = PlayerList.Count;
                playerFound = true;

                // Retrieve the lobby connection structure of the player
                //
                SLPlayer = CrntConnedRef.LobbyMngr._Z_SGetPlayer(SPlayer.ZU000000180);
                if (SLPlayer != null) SLPlayer.ZU000000614.Clear();

                // Send player removed message to all the game players
                //
                theMessage1 = playerUID.ToString() + "!"
                    + CrntGameRef.ZU000000067.ToString() + "!"
                    + CrntSessionUID.ToString() + "!"
                    + ticknoHolder.ToString();
                BDWriter.SetDefault();
                BDWriter.ZU000000268 = true;
                BDWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(theMessage1);
                BDWriter.Command = 64;
                BDWriter.SendScheme = EVLETIX.Net.Enum.SendScheme.Normal;
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnSession, CrntSessionUID, null, false);

                // Send player removed message to observing players of the lobby
                //
                if (isKickByCreator)
                {
                    BDWriter.Command = 65;
                }
                else
                {
                    BDWriter.Command = 66;
                }
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnLobby, 0u, SPlayer.linkedUids, false);

                // Inform player of its removal
                //
                MsgQueue.ResetState();
                MsgQueue.ZU000000262 = MessageType.SYSDATA;
                MsgQueue.ZU000000270 = 77;
                MsgQueue.ZU000000269 = 0u;
                MsgQueue.ZU000000272 = "System";
                MsgQueue.ZU000000284.playerUid = playerUID;
                MsgQueue.ZU000000284.playerName = SPlayer.playerName;
                MsgQueue.ZU000000284.gameUid = CrntGameRef.ZU000000067;
                MsgQueue.ZU000000284.sessionUid = CrntSessionUID;
                MsgQueue.ZU000000284.ticketNo = ticknoHolder;
                CrntConnedRef.MessageMngr.ProcessMessage(MsgQueue);

                // Has to reset player last request flag
                //
                if (SPlayer.sessionTicketNo != 0u)
                {
                    SPlayer.sessionTicketNo = 0u;
                }
                if (SPlayer.ZU000000179 != 0u)
                {
                    SPlayer.ZU000000179 = 0u;
                }
                SPlayer.isReadyToPlay = false;
                SPlayer.isSessionCreator = false;
                SPlayer.ListAutoUpdate.isSessionPlayerListAutoUpdate = false;
                indexer--;
            }

            if (!playerFound)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| SGameSession.RemovePlayerByKicking(...) | "
                        + "Players not found from session! | "
                        + "Game:Session UID = "
                        + CrntGameRef.ZU000000067.ToString() + ":"
                        + CrntSessionUID.ToString()
                        + " | "
                        + "Player UID: Ticket No = "
                        + playerUID.ToString() + ":"
                        + ticketNo.ToString());
                }
            }

            return playerFound;
        }

        /// <summary>
        /// To remove a player from the game session by request
        /// </summary>
        /// <param name="playerUID">The UID of the player to remove</param>
        /// <param name="ticketNo">Player's game ticket number</param>
        /// <param name="acceptOption">Accept or deny the leave request</param>
        /// <returns>True if player removed, false for otherwise</returns>
        public bool RemovePlayerByRequest(uint playerUID,
            uint ticketNo, AcceptOption acceptOption)
        {
            SLobbyPlayer SLPlayer = null;
            SPlayer SPlayer = null;
            uint ticknoHolder = 0u;
            int indexer = PlayerList.Count - 1;
            bool playerFound = false;
            string theMessage1 = "";

            if (ticketNo == 0u) // A player cannot have ticket no. of zero
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| "
                        + "SGameSession.RemovePlayerByRequest(...) | "
                        + "Player session Ticket No. cannot be set to 0! "
                        + "| "
                        + "Player UID = " + playerUID.ToString());
                }
                return false;
            }

            // Retrieve the player structure of the lobby
            //
            SLPlayer = CrntConnedRef.LobbyMngr._Z_SGetPlayer(playerUID);
            if (SLPlayer == null)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| "
                        + "SGameSession.RemovePlayerByRequest(...) | "
                        + "Player not found from lobby! | "
                        + "Player UID = " + playerUID.ToString());
                }
                return false;
            }

            // Check if the player is already scheduled for removal
            //
            if (SLPlayer.ZU000000098.isTagForLobbyRemoval)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| "
                        + "SGameSession.RemovePlayerByRequest(...) | "
                        + "Player schedule for lobby removal! | "
                        + "Player UID = " + playerUID.ToString());
                }
                return false;
            }

            // Was a request sent
            //
            if (SLPlayer.ZU000000617 > 0)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| "
                        + "SGameSession.RemovePlayerByRequest(...) | "
                        + "Player not requesting to leave session! | "
                        + "Player UID = " + playerUID.ToString());
                }
                return false;
            }

            // Check if it's a denial
            //
            if (acceptOption == AcceptOption.Denied)
            {
                SLPlayer.ZU000000617 = 2;
                byte[] denyData = System.Text.Encoding.UTF8.GetBytes(
                    "[BEGCLFS|" + SLPlayer.ZU000000618.ToString() + "|2"
                    + "|CLFSEND]");
                lock (SLPlayer.ZU000000592)
                {
                    SLPlayer.ZU000000593.Enqueue(denyData);
                }
                return false;
            }

            // Start locating the player
            //
            while (indexer > -1)
            {
                try
                {
                    SPlayer = PlayerList[indexer];
                    ticknoHolder = TicketNoList[indexer];
                }
                catch
                {
                    indexer--;
                    continue;
                }

                if (SPlayer == null)
                {
                    PlayerList[indexer] = null;
                    PlayerList.RemoveAt(indexer);
                    TicketNoList.RemoveAt(indexer);
                    CrntPlayersCount = PlayerList.Count;
                    indexer--;
                    continue;
                }

                if (SPlayer.ZU000000180 != playerUID) // The UIDs must match
                {
                    indexer--;
                    continue;
                }

                if (ticknoHolder != ticketNo) // The ticket no. must match
                {
                    indexer--;
                    continue;
                }

                PlayerList[indexer] = null;
                PlayerList.RemoveAt(indexer);
                TicketNoList.RemoveAt(indexer);
                CrntPlayersCount = PlayerList.Count;
                playerFound = true;

                // Reset player last request flag
                //
                SLPlayer.ZU000000614.Clear();

                // Send player removed message to all the game players
                //
                theMessage1 = playerUID.ToString() + "!"
                    + CrntGameRef.ZU000000067.ToString() + "!"
                    + CrntSessionUID.ToString() + "!"
                    + ticketNo.ToString();
                BDWriter.SetDefault();
                BDWriter.ZU000000268 = true;
                BDWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(theMessage1);
                BDWriter.Command = 64;
                BDWriter.SendScheme = EVLETIX.Net.Enum.SendScheme.Normal;
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnSession, CrntSessionUID, null, false);

                // Inform player of its removal
                //
                SLPlayer.ZU000000617 = 1;
                byte[] data = System.Text.Encoding.UTF8.GetBytes(
                    "[BEGCLFS|" + SLPlayer.ZU000000618.ToString() + "|1"
                    + "|CLFSEND]");
                lock (SLPlayer.ZU000000592)
                {
                    SLPlayer.ZU000000593.Enqueue(data);
                }
                MsgQueue.ResetState();
                MsgQueue.ZU000000262 = MessageType.SYSDATA;
                MsgQueue.ZU000000270 = 77;
                MsgQueue.ZU000000269 = 0u;
                MsgQueue.ZU000000272 = "System";
                MsgQueue.ZU000000284.playerUid = SLPlayer.ZU000000098.ZU000000180;
                MsgQueue.ZU000000284.playerName = SLPlayer.ZU000000098.playerName;
                MsgQueue.ZU000000284.gameUid = CrntGameRef.ZU000000067;
                MsgQueue.ZU000000284.sessionUid = CrntSessionUID;
                MsgQueue.ZU000000284.ticketNo = ticketNo;
                CrntConnedRef.MessageMngr.ProcessMessage(MsgQueue);

                // Has to reset player last request flag
                //
                if (SLPlayer.ZU000000098.sessionTicketNo != 0u)
                {
                    SLPlayer.ZU000000098.sessionTicketNo = 0u;
                }
                if (SLPlayer.ZU000000098.ZU000000179 != 0u)
                {
                    SLPlayer.ZU000000098.ZU000000179 = 0u;
                }
                SLPlayer.ZU000000098.isReadyToPlay = false;
                SLPlayer.ZU000000098.isSessionCreator = false;
                SLPlayer.ZU000000098.ListAutoUpdate.isSessionPlayerListAutoUpdate = false;
                indexer--;
            }

            if (!playerFound)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage("W| "
                        + "SGameSession.RemovePlayerByRequest(...) | "
                        + "Players not found on session! | "
                        + "Game:Session UID = "
                        + CrntGameRef.ZU000000067.ToString() + ":"
                        + CrntSessionUID.ToString()
                        + " | "
                        + "Player UID:TicketNo = "
                        + playerUID.ToString() + ":"
                        + ticketNo.ToString());
                }
            }

            return playerFound;
        }

        /// <summary>
        /// Remove all players from the game session
        /// </summary>
        public void RemoveAllPlayers()
        {
            SPlayer SPlayer = null;
            uint ticknoHolder = 0u;
            string theMessage = "";
            int indexer = PlayerList.Count - 1;

            while (indexer > -1)
            {
                try
                {
                    SPlayer = PlayerList[indexer];
                    ticknoHolder = TicketNoList[indexer];
                    PlayerList[indexer] = null;
                    PlayerList.RemoveAt(indexer);
                    TicketNoList.RemoveAt(indexer);
                }
                catch
                {
                    indexer--;
                    continue;
                }

                theMessage = SPlayer.ZU000000180.ToString() + "!"
                    + CrntGameRef.ZU000000067.ToString() + "!"
                    + CrntSessionUID.ToString() + "!"
                    + ticknoHolder.ToString();
                BDWriter.SetDefault();
                BDWriter.ZU000000268 = true;
                BDWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(theMessage);
                BDWriter.Command = 64;
                BDWriter.SendScheme = EVLETIX.Net.Enum.SendScheme.Normal;
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnSession, CrntSessionUID, null, false);

                BDWriter.Command = 66;
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnLobby, 0u, SPlayer.linkedUids, false);

                // Inform player of its removal
                //
                MsgQueue.ResetState();
                MsgQueue.ZU000000262 = MessageType.SYSDATA;
                MsgQueue.ZU000000270 = 77;
                MsgQueue.ZU000000269 = 0u;
                MsgQueue.ZU000000272 = "System";
                MsgQueue.ZU000000284.playerUid = SPlayer.ZU000000180;
                MsgQueue.ZU000000284.playerName = SPlayer.playerName;
                MsgQueue.ZU000000284.gameUid = CrntGameRef.ZU000000067;
                MsgQueue.ZU000000284.sessionUid = CrntSessionUID;
                MsgQueue.ZU000000284.ticketNo = ticknoHolder;
                CrntConnedRef.MessageMngr.ProcessMessage(MsgQueue);

                // Reset player session structure
                //
                if (SPlayer.sessionTicketNo != 0u)
                {
                    SPlayer.sessionTicketNo = 0u;
                }
                if (SPlayer.ZU000000179 != 0u)
                {
                    SPlayer.ZU000000179 = 0u;
                }

                // Has to update last request flag (reset session join request)
                //
                SPlayer.isReadyToPlay = false;
                SPlayer.isSessionCreator = false;
                SPlayer.ListAutoUpdate.isSessionPlayerListAutoUpdate = false;

                // Iterate to next instance of the list
                //
                indexer--;
            }

            CrntPlayersCount = PlayerList.Count;
        }

        internal bool _Z_SendPlayerListTo(uint playerUID)
        {
            SLobbyPlayer SLPlayer = null;
            SPlayer SPlayer = null;
            int ListControlCount = 0;
            int Indexer = 0;

            SLPlayer = CrntConnedRef.ZU000000099.ZU000000450
                ._Z_SGetPlayer(playerUID);
            if (SLPlayer == null) // The player must exist at the server for this call
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.SendPlayerListTo(...) | Player UID not found at the lobby!");
                }
                return false;
            }

            if (!SLPlayer.ZU000000098.isReadyForLobbying || SLPlayer.ZU000000098.isTagForLobbyRemoval) // The player much be ready and not be marked for removal
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.SendPlayerListTo(...) | Player not ready for lobbying or scheduled for removal!");
                }
                return false;
            }

            SPlayer Requester = GetPlayer(playerUID);
            if (Requester == null) // Does the player exist
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.SendPlayerListTo(...) | Player UID not found on session!");
                }
                return false;
            }

            string Serialized = null;
            uint ticknoHolder = 0u;
            ListControlCount = CrntPlayersCount;
            if (ListControlCount == 0)
            {
                if (CrntConnedRef.ZU000000030.ZU000000027)
                {
                    CrntConnedRef.ZU000000030.InsertMessage(
                        "W| SGameSession.SendPlayerListTo(...) | No player on list yet!");
                }
                return false;
            }

            while (Indexer < ListControlCount)
            {
                try
                {
                    SPlayer = PlayerList[Indexer];
                    ticknoHolder = TicketNoList[Indexer];
                }
                catch
                {
                    Indexer += 1;
                    continue;
                }

                if (Serialized != null) Serialized += "|";

                SPlayer._Z_CheckForStatusChange();

                Serialized += SPlayer.ZU000000604 + "!"
                    + ticknoHolder.ToString() + "!"
                    + SPlayer.gameMetaString;

                Indexer += 1;
            }

            if (Serialized != null)
            {
                BDWriter.SetDefault();
                BDWriter.ZU000000268 = true;
                BDWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(Serialized.ToCharArray());
                BDWriter.SendScheme = EVLETIX.Net.Enum.SendScheme.Normal;
                BDWriter.Command = 69;
                CrntConnedRef.SenderMngr.SendBytesData(BDWriter,
                    SendFilter.OnLobby, 0u, Requester.linkedUids, false);

                return true;
            }
            
            if (CrntConnedRef.ZU000000030.ZU000000027)
            {
                CrntConnedRef.ZU000000030.InsertMessage(
                    "W| SGameSession.SendPlayerListTo(...) | Player list is empty!");
            }
            return false;
        }

        internal void _Z_CheckForStatusChange()
        {
            bool isChange = false;

            if (MirroredIsStarted != CrntIsStarted) isChange = true;
            else if (MirroredPlayersCount != CrntPlayersCount) isChange = true;

            if (isChange)
            {
                MirrorStatusVersion++;
                if (MirrorStatusVersion > 9999) MirrorStatusVersion = 0;
                _Z_ReCreateMirrorStatus();
            }
        }

        internal void _Z_ReCreateMirrorStatus()
        {
            MirrorStatus = CrntSessionUID.ToString()
                + "!" + CrntCreatorUID.ToString()
                + "!" + CrntCreatorName
                + "!" + (CrntIsStarted == true ? "1" : "0")
                + "!" + CrntMaxPlayers.ToString()
                + "!" + CrntPlayersCount.ToString()
                + "!" + (CrntIsPrivate == true ? "1" : "0")
                + "!" + CrntRemarks;

            MirroredIsStarted = CrntIsStarted;
            MirroredPlayersCount = CrntPlayersCount;
        }

        /// <summary>
        /// Get the game's unique ID this session is in
        /// </summary>
        public uint GameUID
        {
            get
            {
                return CrntGameRef.ZU000000067;
            }
        }

        /// <summary>
        /// Get the session's unique ID
        /// </summary>
        public uint SessionUID
        {
            get
            {
                return CrntSessionUID;
            }
        }

        /// <summary>
        /// Get the game session's owner unique ID
        /// </summary>
        public uint CreatorUID
        {
            get
            {
                return CrntCreatorUID;
            }
        }

        /// <summary>
        /// Get the game session's owner name
        /// </summary>
        public string CreatorName
        {
            get
            {
                return CrntCreatorName;
            }
        }

        /// <summary>
        /// Get game session's information/remarks
        /// </summary>
        public string CreatorRemarks
        {
            get
            {
                return CrntRemarks;
            }
        }

        /// <summary>
        /// Get the number of players
        /// </summary>
        public int PlayersCount
        {
            get
            {
                return CrntPlayersCount;
            }
        }

        /// <summary>
        /// To get a list of all player uids in this session
        /// </summary>
        /// <returns>The UIDs of the players in this session</returns>
        public uint[] GetAllPlayerUIDs()
        {
            uint[] collection = new uint[PlayerList.Count];
            for (int a = 0; a < PlayerList.Count; ++a)
            {
                collection[a] = PlayerList[a].PlayerUID;
            }
            return collection;
        }

        /// <summary>
        /// Get the maximum number of players this session can accept
        /// </summary>
        public int MaximumPlayers
        {
            get
            {
                return CrntMaxPlayers;
            }
        }

        /// <summary>
        /// Is this session private
        /// </summary>
        public bool IsPrivateSession
        {
            get
            {
                return CrntIsPrivate;
            }
        }

        /// <summary>
        /// Get the password required to join this session
        /// </summary>
        public string PrivateSessionPassword
        {
            get
            {
                return CrntPassword;
            }
        }

        /// <summary>
        /// To check if all players is ready in a session
        /// </summary>
        /// <returns>True if every player has set the ready sign</returns>
        public bool IsAllPlayersReady()
        {
            for (int a = 0; a < CrntPlayersCount; ++a)
            {
                if (!PlayerList[a].isReadyToPlay) // Has ready sign been set
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the flag to determine if this session has started
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return CrntIsStarted;
            }
        }
    }

    /// <summary>
    /// This class provide ready to embed capability of list mirroring frequency manager
    /// </summary>
    public sealed class SListMmngr
    {
        private LobbyServer CrntConnedRef;
        internal int LobbyPlayerListFreq;
        internal int GamePlayerListFreq;
        internal int GameSessionListFreq;
        internal int SessionPlayerListFreq;
        internal int ZonePlayerListFreq;

        internal SListMmngr(LobbyServer lobbyServer)
        {
            CrntConnedRef = lobbyServer;
            LobbyPlayerListFreq = 512;
            GamePlayerListFreq = 512;
            GameSessionListFreq = 512;
            SessionPlayerListFreq = 512;
            ZonePlayerListFreq = 512;
        }

        /// <summary>
        /// Get or set the main-lobby-player list mirroring frequency
        /// </summary>
        public int LobbyPlayerListMirroringFreq
        {
            get
            {
                return LobbyPlayerListFreq;
            }
            set
            {
                LobbyPlayerListFreq = value;
            }
        }

        /// <summary>
        /// Get or set the game-lobby-player list mirroring frequency
        /// </summary>
        public int GamePlayerListMirroringFreq
        {
            get
            {
                return GamePlayerListFreq;
            }
            set
            {
                GamePlayerListFreq = value;
            }
        }


        /// <summary>
        /// Get or set the game-session mirroring frequency
        /// </summary>
        public int GameSessionListMirroringFreq
        {
            get
            {
                return GameSessionListFreq;
            }
            set
            {
                GameSessionListFreq = value;
            }
        }

        /// <summary>
        /// Get or set the session-player list mirroring frequency
        /// </summary>
        public int SessionPlayerListMirroringFreq
        {
            get
            {
                return SessionPlayerListFreq;
            }
            set
            {
                SessionPlayerListFreq = value;
            }
        }

        /// <summary>
        /// Get or set the zone-player list mirroring frequency
        /// </summary>
        public int ZonePlayerListMirroringFreq
        {
            get
            {
                return ZonePlayerListFreq;
            }
            set
            {
                ZonePlayerListFreq = value;
            }
        }
    }
}
