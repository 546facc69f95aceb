using System.Collections.Generic;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    public sealed class SSessionMngr
    {
        #region Fields.

        private LobbyServer fServer;
        private SGame fGame;
        private MessageState fMessage;
        private BytesDataWriter fWriter;

        #region Internals.

        internal List<SGameSession> fSessionList;
        internal int fSessionCount;
        internal List<SGameSession> mSessions { get { return this.fSessionList; } }
        internal List<SGameSession> Storage { get { return this.fSessionList; } }
        internal int ZU000000318 { get { return this.fSessionCount; } set { this.fSessionCount = value; } }
        internal int mSessionCount { get { return this.fSessionCount; } set { this.fSessionCount = value; } }
        internal int Tracker { get { return this.fSessionCount; } }

        internal uint fLastSessionUID; // Last issued session UID
        internal bool fSessionUIDFull; // Session UID range was exhausted

        #endregion // Internals

        #endregion // Fields.

        internal SSessionMngr(LobbyServer server,
                              SGame game)
        {
            this.fServer = server;
            this.fGame = game;

            this.fSessionList = new List<SGameSession>();
            this.fSessionCount = 0;

            this.fMessage = new MessageState();
            this.fWriter = new BytesDataWriter();
        }

        internal void _Z_CleanUp()
        {
            if (this.fSessionList != null)
            {
                this.CloseAllSession();

                this.fSessionList = null;
            } /// dispose sessionlist

            if (this.fServer.ZU000000030.ZU000000027)
            {
                this.fServer.ZU000000030.InsertMessage(
                    "Host | Session Manager | Successfully disposed, shutdown and terminated. ");
            }
        }

        public SGameSession GetSession(uint sessionUID)
        {
            for (int i = 0; i < this.fSessionCount; i++)
            {
                if (this.fSessionList[i].ZU000000179 == sessionUID)
                    return this.fSessionList[i];
            }

            return null;
        }

        public SGameSession GetSession(int index)
        {
            if (index < 0 || index >= this.fSessionCount)
            {
                return null;
            }

            return this.fSessionList[index];
        }

        internal bool _Z_IsSessionExist(uint sessionUID)
        {
            for (int i = 0; i < this.fSessionCount; i++)
            {
                if (this.fSessionList[i].ZU000000179 == sessionUID)
                    return true;
            }

            return false;
        }
        #region SGame Lobby Command 451, 421

        /// SP:(UserUID, AcceptOption)
        ///  AcceptOption (Accept and Deny)
        public bool CreateSession(uint playerUID,
                                  AcceptOption acceptOption)
        {
            SLobbyPlayer player = this.fServer.ZU000000099.ZU000000450._Z_SGetPlayer(playerUID);
            if (player == null)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| SGame.SessionMngr.CreateSession(...) | Player UID not found at the lobby!");
                }

                return false;
            }

            if (player.ZU000000098.isTagForLobbyRemoval) /// Is player schedule for lobby removal?
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| SGame.SessionMngr.CreateSession(...) | Player already schedule for lobby removal!");
                }

                return false;
            }

            int playerIndex = -1;
            this.fGame.GetPlayerIndex(playerUID, out playerIndex);
            if (playerIndex == -1)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| SGame.SessionMngr.CreateSession(...) | Player UID not found from game!");
                }

                return false;
            }

            if (player.ZU000000098.isSessionCreator || player.ZU000000098.ZU000000179 != 0)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| SGame.SessionMngr.CreateSession(...) | Player already joined a particular game session!");
                }

                player.ZU000000674 = 2; /// unable to create session, already joined other session

                return false;
            }

            if (player.ZU000000674 > 0)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| SGame.SessionMngr.CreateSession(...) | Player is not requesting to create game session!");
                }

                return false;
            }

            if (acceptOption == AcceptOption.Accept)
            {
                uint newSessionUID = this._Z_GetNewSessionUID();
                if (newSessionUID == 0)
                {
                    if (this.fServer.ZU000000030.ZU000000027)
                    {
                        this.fServer.ZU000000030.InsertMessage(
                           "W| SGame.SessionMngr.CreateSession(...) | Session counts reaches Million!");
                    }

                    this.fMessage.ResetState();
                    this.fMessage.ZU000000262 = MessageType.SYSDATA;
                    this.fMessage.ZU000000270 = 199; /// Session UID is full .. fail msg user
                    this.fMessage.ZU000000269 = 0;
                    this.fMessage.ZU000000272 = "System";

                    this.fServer.MessageMngr.ProcessMessage(this.fMessage);
                    player.ZU000000674 = 2;

                    return false;
                } /// SessionUID == 0

                SGameSession session = new SGameSession(this.fServer, this.fGame);
                session.ZU000000179 = newSessionUID;
                session.ZU000000310 = player.ZU000000098.ZU000000180;
                session.ZU000000311 = player.ZU000000098.playerName;
                session.CrntRemarks = player.ZU000000675.Remarks;

                if (player.ZU000000675.PrivatePassword != null
                    && player.ZU000000675.PrivatePassword != ""
                    && player.ZU000000675.PrivatePassword != "0")
                {
                    session.CrntIsPrivate = true;
                    session.CrntPassword = player.ZU000000675.PrivatePassword;
                } /// If not default value is provided
                else
                {
                    session.CrntIsPrivate = false; /// Set not private
                    session.CrntPassword = "";
                }

                session.CrntMaxPlayers = player.ZU000000675.MaxPlayer;

                this.fSessionList.Add(session);
                this.fSessionCount = this.fSessionList.Count;
                session._Z_ReCreateMirrorStatus();

                if (!session.AcceptPlayer(playerUID, player.ZU000000667, AcceptOption.Accept))
                {
                    player.ZU000000674 = 2;

                    if (this.fServer.ZU000000030.ZU000000027)
                    {
                        this.fServer.ZU000000030.InsertMessage(
                            "E| SGame.SessionMngr.CreateSession(...) | Unable to add creator to session!");
                    }

                    int lastIndex = this.fSessionCount - 1;
                    this.fSessionList[lastIndex] = null;
                    this.fSessionList.RemoveAt(lastIndex);
                    this.fSessionCount = this.fSessionList.Count;

                    return false;
                } /// Failed to AcceptPlayer

                player.ZU000000674 = 1;
                player.ZU000000098.sessionTicketNo = player.ZU000000667;
                player.ZU000000098.isSessionCreator = true;
                player.ZU000000098.isReadyToPlay = false; /// Since consider already joined therefore not needed 

                string packet = "[BEGCCNS|" + player.ZU000000673.ToString() + "|" + newSessionUID.ToString()
                               + "|" + player.ZU000000667.ToString() + "|1|CCNSEND]";
                byte[] packetBytes = System.Text.Encoding.UTF8.GetBytes(packet.ToCharArray());
                lock (player.ZU000000592)
                {
                    player.ZU000000593.Enqueue(packetBytes);
                }
                /// Start: SERVER MESSAGE

                this.fMessage.ResetState();
                this.fMessage.ZU000000262 = MessageType.SYSDATA;
                this.fMessage.ZU000000270 = 52; // sid changed to (lb uid)
                this.fMessage.ZU000000269 = 0;
                this.fMessage.ZU000000272 = "System";
                this.fMessage.ZU000000284.playerUid = player.ZU000000098.ZU000000180;
                this.fMessage.ZU000000284.playerName = player.ZU000000098.playerName;
                this.fMessage.ZU000000284.gameUid = this.fGame.ZU000000067;
                this.fMessage.ZU000000284.sessionUid = player.ZU000000098.ZU000000179;
                this.fServer.MessageMngr.ProcessMessage(this.fMessage);

                this.fMessage.ResetState();
                this.fMessage.ZU000000262 = MessageType.SYSDATA;
                this.fMessage.ZU000000270 = 74; // sid changed to (world, sessionuid, lb uid)
                this.fMessage.ZU000000269 = 0;
                this.fMessage.ZU000000272 = "System";
                this.fMessage.ZU000000284.playerUid = player.ZU000000098.ZU000000180;
                this.fMessage.ZU000000284.playerName = player.ZU000000098.playerName;
                this.fMessage.ZU000000284.gameUid = this.fGame.ZU000000067;
                this.fMessage.ZU000000284.sessionUid = player.ZU000000098.ZU000000179;
                this.fMessage.ZU000000284.ticketNo = player.ZU000000098.sessionTicketNo;
                this.fServer.MessageMngr.ProcessMessage(this.fMessage);
                /// End: SERVER MESSAGE

                return true;
            } /// AcceptOption.Accept

            else
            {
                player.ZU000000674 = 2;
                string denyPacket = "[BEGCCNS|" + player.ZU000000673.ToString() + "|0|2|CCNSEND]";
                byte[] denyBytes = System.Text.Encoding.UTF8.GetBytes(denyPacket.ToCharArray());
                lock (player.ZU000000592)
                {
                    player.ZU000000593.Enqueue(denyBytes);
                }

                return false;
            } /// End: AcceptOption.Deny
        }

        internal uint _Z_GetNewSessionUID()
        {
            this.fLastSessionUID++;
            if (this.fSessionUIDFull || this.fLastSessionUID > 9999999)
            {
                this.fSessionUIDFull = true;
                this.fLastSessionUID = 0;

                bool found;
                while (true)
                {
                    this.fLastSessionUID++;
                    if (this.fLastSessionUID > 9999999)
                        return 0; // Session UID is full, no more room for creation of sessions

                    found = false;
                    int index = 0;
                    while (index < this.fSessionCount)
                    {
                        try
                        {
                            if (this.fSessionList[index].ZU000000179 == this.fLastSessionUID)
                            {
                                found = true;
                                break;
                            }
                        }
                        catch { }

                        index++;
                    }
                    if (!found)
                    {
                        break;
                    } /// Found UID not exist
                }
            }
            return this.fLastSessionUID;
        }

        #endregion // SGame Lobby command 451, 421

        #region SGame Lobby Command 430, 431
        /// SP1: Session UID
        /// SP2: Creator UID
        /// SP3: Accept option
        /// 
        public bool StartSession(uint sessionUID, uint creatorUID, AcceptOption acceptOption)
        {
            SGameSession session = this.GetSession(sessionUID);
            if (session == null)
            {
                return false;
            } /// Session UID not exist

            if (session.ZU000000310 != creatorUID) /// Not equal to creator UID
            {
                return false;
            } /// Make sure it is the creator requesting to start the session

            SLobbyPlayer creator = this.fServer.LobbyMngr._Z_SGetPlayer(creatorUID);
            if (creator == null || creator.ZU000000098.isTagForLobbyRemoval) /// Player not exist or scheduled for removal?
            {
                return false;
            }

            if (session.IsStarted)
            {
                return false;
            } /// Session has started already

            if (acceptOption == AcceptOption.Denied)
            {
                creator.ZU000000677 = 2;
                string deniedPacket = "[BEGCSGS|" + creator.ZU000000676.ToString()
                               + "|" + creator.ZU000000098.ZU000000179.ToString()
                               + "|" + creator.ZU000000098.sessionTicketNo.ToString()
                               + "|2|CSGSEND]";
                byte[] deniedBytes = System.Text.Encoding.UTF8.GetBytes(deniedPacket.ToCharArray());
                lock (creator.ZU000000592)
                {
                    creator.ZU000000593.Enqueue(deniedBytes);
                }

                return false;
            }
            else
            {
                creator.ZU000000677 = 1;
                string acceptedPacket = "[BEGCSGS|" + creator.ZU000000676.ToString()
                               + "|" + creator.ZU000000098.ZU000000179.ToString()
                               + "|" + creator.ZU000000098.sessionTicketNo.ToString()
                               + "|1|CSGSEND]";
                byte[] acceptedBytes = System.Text.Encoding.UTF8.GetBytes(acceptedPacket.ToCharArray());
                lock (creator.ZU000000592)
                {
                    creator.ZU000000593.Enqueue(acceptedBytes);
                }
            } /// AcceptOption.Accept

            session.ZU000000312 = true;
            /// players will start (include creator)
            int playerIndex = 0;
            while (playerIndex < session.PlayersCount)
            {
                try
                {
                    session.ZU000000585[playerIndex].isReadyToPlay = true; // start flag
                }
                catch
                {
                }

                playerIndex++;
            } /// players for session.

            /// broadcast to lobby members
            this.fWriter.SetDefault();

            this.fWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(sessionUID.ToString());
            this.fWriter.ZU000000268 = true;
            this.fWriter.SendScheme = SendScheme.Normal;
            this.fWriter.Command = 42;

            this.fServer.SenderMngr.SendBytesData(this.fWriter,
                                                       SendFilter.OnSession,
                                                       sessionUID,
                                                       null,
                                                       false);

            this.fMessage.ResetState();
            this.fMessage.ZU000000262 = MessageType.SYSDATA;
            this.fMessage.ZU000000270 = 54; //sid changed to (sessionid)
            this.fMessage.ZU000000269 = 0;
            this.fMessage.ZU000000272 = "System";
            this.fMessage.ZU000000284.gameUid = this.fGame.ZU000000067;
            this.fMessage.ZU000000284.sessionUid = sessionUID;
            this.fServer.MessageMngr.ProcessMessage(this.fMessage);

            return true;
        }
        #endregion // SGame Lobby 430, 431

        public bool StopSession(uint sessionUID)
        {
            uint playerUID = 0;
            for (int i = 0; i < this.fSessionCount; i++)
            {
                if (this.fSessionList[i].ZU000000179 == sessionUID)
                {
                    for (int j = 0; j < this.fSessionList[i].PlayersCount; j++)
                    {
                        this.fSessionList[i].GetPlayer(j, out playerUID).isReadyToPlay = false;
                    }

                    this.fSessionList[i].ZU000000312 = false;

                    return true;
                }
            }

            return false;
        }

        #region SGame Lobby Command 510, 511

        public bool CloseSession(uint sessionUID)
        {
            SGameSession session;

            int i = 0;
            /// run thru
            for (; i < this.fSessionCount; i++)
            {
                session = this.fSessionList[i];
                if (session.ZU000000179 == sessionUID)
                {
                    string closePacket = this.fGame.ZU000000067.ToString() + "!" + session.ZU000000179.ToString();
                    /// Tell the session's players that it closes
                    this.fWriter.SetDefault();
                    this.fWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(closePacket);
                    this.fWriter.ZU000000268 = true;
                    this.fWriter.Command = 87;
                    this.fWriter.SendScheme = SendScheme.Normal;
                    this.fServer.SenderMngr.SendBytesData(this.fWriter,
                                                               SendFilter.OnSession,
                                                               session.ZU000000179,
                                                               null,
                                                               false);
                    /// Remove all players from the session
                    session.RemoveAllPlayers();
                    /// Force send all players in game to leave the session towards close
                    this.fWriter.SetDefault();
                    this.fWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(closePacket);
                    this.fWriter.ZU000000268 = true;
                    this.fWriter.Command = 32; // force unloading of all player on close session ie: unload 5 on leave.
                    this.fWriter.SendScheme = SendScheme.Normal;
                    this.fServer.SenderMngr.SendBytesData(this.fWriter,
                                                               SendFilter.OnGame,
                                                               this.fGame.ZU000000067,
                                                               null,
                                                               false);

                    this.fMessage.ResetState();
                    this.fMessage.ZU000000262 = MessageType.SYSDATA;
                    this.fMessage.ZU000000270 = 64; //sid changed to (session uid)
                    this.fMessage.ZU000000269 = 0;
                    this.fMessage.ZU000000272 = "System";
                    this.fMessage.ZU000000284.gameUid = this.fGame.ZU000000067;
                    this.fMessage.ZU000000284.sessionUid = session.ZU000000179;
                    this.fServer.MessageMngr.ProcessMessage(this.fMessage);

                    /// remove session information
                    this.fSessionList[i]._Z_CleanUp();
                    this.fSessionList[i] = null;
                    session = null;
                    this.fSessionList.RemoveAt(i);

                    this.fSessionCount = this.fSessionList.Count;
                    return true;
                } /// found it
            } /// search for same session UID

            return false;
        }


        public void CloseAllSession()
        {
            int i = this.fSessionList.Count - 1;

            while (i > -1)
            {
                this.fSessionList[i]._Z_CleanUp();
                this.fSessionList[i] = null;
                this.fSessionList.RemoveAt(i); /// FREED
                i--;
            }

            this.fSessionCount = this.fSessionList.Count;
        }

        #endregion // SGame Lobby Command 510, 511

        public int SessionsCount
        {
            get { return this.fSessionCount; }
        }

        #region Lobby Command 490

        internal bool _Z_SendSessionListTo(uint playerUID)
        {
            /// Check player if available in the lobby?
            SLobbyPlayer player = this.fServer.ZU000000099.ZU000000450._Z_SGetPlayer(playerUID);
            if (player == null)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                        "W| INTERNAL | SSessionMngr.SendSessionListTo(...) | Player UID not found at the lobby!");
                }

                return false;
            } /// not found in lobby player list

            if (!player.ZU000000098.isReadyForLobbying || player.ZU000000098.isTagForLobbyRemoval)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| INTERNAL | SSessionMngr.SendSessionListTo(...) | Player not ready for lobbying or scheduled for removal!");
                }

                return false;
            }

            if (player.ZU000000098.GameUID == 0)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| INTERNAL | SSessionMngr.SendSessionListTo(...) | Player not joined on game!");
                }

                return false;
            }

            if (!player.ZU000000098.ListAutoUpdate.isGameSessionListAutoUpdate)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| INTERNAL | SSessionMngr.SendSessionListTo(...) | Player session list autoupdate is disabled!");
                }

                return false;
            }

            if (player.ZU000000098.ZU000000067 != this.fGame.ZU000000067)
            {
                if (this.fServer.ZU000000030.ZU000000027)
                {
                    this.fServer.ZU000000030.InsertMessage(
                       "W| INTERNAL | SSessionMngr.SendSessionListTo(...) | Player not on game list!");
                }

                return false;
            }

            /// Check game list list
            int sessionCount = this.fSessionCount;

            SGameSession session = null;
            string sessionList = null;

            int i = 0;
            while (i < sessionCount)
            {
                try
                {
                    session = this.fSessionList[i];
                }
                catch
                {
                    session = null;
                }

                if (session != null)
                {
                    if (sessionList != null) sessionList += "|";

                    sessionList += this.fGame.ZU000000067.ToString()
                       + "!" + session.ZU000000179.ToString()
                       + "!" + session.ZU000000310.ToString()
                       + "!" + session.ZU000000311
                       + "!" + (session.ZU000000312 ? "1" : "0")
                       + "!" + session.CrntMaxPlayers.ToString()
                       + "!" + (session.ZU000000318).ToString()
                       + "!" + (session.CrntIsPrivate ? "1" : "0")
                       + "!" + session.CrntRemarks;
                }

                i++;
            } /// run thru sessions waiting list

            if (sessionList == null) sessionList = "0";

            /// Send it..
            this.fWriter.SetDefault();
            this.fWriter.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(sessionList.ToCharArray());
            this.fWriter.ZU000000268 = true;
            this.fWriter.SendScheme = SendScheme.Normal;
            this.fWriter.Command = 30;

            this.fServer.SenderMngr.SendBytesData(this.fWriter,
                                                       SendFilter.OnLobby,
                                                       0,
                                                       player.ZU000000098.linkedUids,
                                                       false);

            return true;
        }
        #endregion // SGame Lobby Command 490
    }
}
