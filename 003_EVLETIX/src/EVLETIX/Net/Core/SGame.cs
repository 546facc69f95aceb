/*
 * Keeps one game room on the lobby server: two parallel lists hold the game's players and the
 * ticket numbers they joined with, and a session manager holds the room's sessions. AcceptPlayer
 * checks a lobby player's pending join request against its ticket, removes that player from other
 * games where it sits under a different ticket, appends it here, posts system message 32 and
 * queues a raw join reply on the lobby player. RemovePlayerByKicking and RemovePlayerByRequest
 * walk the lists backwards. For each match they first kick the player from every session, then
 * drop both list entries, reset the player's game fields, broadcast command 28 and post message
 * 35. Lookups are bounded by the cached mPlayersCount, which the add and remove paths refresh from
 * mPlayers.Count. Two buffers, one for messages and one for sending, are shared by all these
 * methods and are reset before each use.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EVLETIX.Net.Core
{
    public sealed class SGame
    {
        /// <summary>
        /// The owning server. It supplies the lobby manager lookups, the logger, the sender and
        /// message managers, and the GAMES array that AcceptPlayer scans.
        /// </summary>
        private LobbyServer mLNetServer = null;
        internal uint mGameUID = 0;
        internal SSessionMngr mSessionMngr = null;
        internal string mGameName = null;
        /// <summary>
        /// mPlayers and mPlayerTicketNos are parallel lists: index i of each describes the same
        /// entry. Every add and RemoveAt in this class touches both lists at the same index.
        /// </summary>
        internal List<SPlayer> mPlayers = null;
        internal List<uint> mPlayerTicketNos = null;
        /// <summary>
        /// Cached player count. GetPlayer, GetPlayerIndex and _Z_IsPlayerExist bound their loops by
        /// this value rather than by mPlayers.Count, so it must be refreshed after each list
        /// change.
        /// </summary>
        internal int mPlayersCount = 0;
        internal int mGameType = 0;
        internal int mGameIndex = 0;
        internal uint ZU000000067 { get { return mGameUID; } set { mGameUID = value; } }
        internal int ZU000000574 { get { return mGameIndex; } set { mGameIndex = value; } }
        internal int ZU000000318 { get { return mPlayersCount; } }
        internal List<SPlayer> ZU000000585 { get { return mPlayers; } }
        /// <summary>
        /// Both this property and Sessions below return the same manager as the public SessionMngr.
        /// </summary>
        internal SSessionMngr ZU000000101 { get { return mSessionMngr; } }
        internal SSessionMngr Sessions { get { return mSessionMngr; } }

        /// <summary>
        /// Reusable send buffer for the removal broadcasts. SetDefault is called before each fill
        /// so that fields from the previous send do not carry over.
        /// </summary>
        private BytesDataWriter mSenderBytesData = null;
        /// <summary>
        /// Reusable system-message record, shared by join, deny and leave notices. ResetData clears
        /// it before each fill.
        /// </summary>
        private MessageState mLObj_MsgData = null;

        /// <summary>
        /// Creates empty player and ticket lists and both buffers. It also creates a session
        /// manager that receives both the server and this game.
        /// </summary>
        internal SGame(LobbyServer netserver)
        {
            mLNetServer = netserver;
            mPlayers = new List<SPlayer>();
            mPlayerTicketNos = new List<uint>();
            mLObj_MsgData = new MessageState();
            mSenderBytesData = new BytesDataWriter();
            mSessionMngr = new SSessionMngr(netserver, this);
        }
        /// <summary>
        /// Zeroes the cached count and resets the two shared buffers. The player and ticket lists
        /// themselves are not touched here.
        /// </summary>
        internal void _Z_Init()
        {
            mPlayersCount = 0;
            mLObj_MsgData.ResetData();
            mSenderBytesData.SetDefault();
        }
        /// <summary>
        /// Clears and releases the player list and cleans up the session manager, then nulls both.
        /// The player, removal and session methods dereference these fields, so they cannot be used
        /// on this game afterwards.
        /// </summary>
        internal void _Z_CleanUp()
        {
            if (mPlayers != null)
            {
                mPlayers.Clear();
                mPlayers.TrimExcess();
                mPlayers = null;
            }
            if (mSessionMngr != null)
            {
                mSessionMngr._Z_CleanUp();
                mSessionMngr = null;
            }
        }

        #region Public functions

        public SSessionMngr SessionMngr
        {
            get { return mSessionMngr; }
        }

        /// <summary>
        /// Returns true when the player ends up listed in a game under ticketNo, either newly added
        /// here or already present. It returns false when validation fails or the join is denied.
        /// </summary>
        public bool AcceptPlayer(uint playerUID, uint ticketNo, Enum.AcceptOption acceptOption)
        {
            SLobbyPlayer cpLobbyPlayer = null;
            bool playerAlreadyInGame = false;
            byte[] byData = null;

            // The player must still be in the lobby, have a player object, and not be scheduled
            // for removal.
            cpLobbyPlayer = mLNetServer.LobbyMngr._Z_SGetPlayer(playerUID);
            if (cpLobbyPlayer == null || cpLobbyPlayer.mPlayer == null || cpLobbyPlayer.mPlayer.IsScheduledForRemoval)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| Server.GAME[X].AcceptPlayer() | Not accepting | Player UID not found or removed already from lobby | PUID = " + playerUID.ToString());
                }
                return false;
            }
            // A join must be pending (nonzero request tick), and ticketNo must equal the ticket
            // stored on the lobby player. A ticket of 0 is refused even when the stored ticket is
            // also 0.
            if (cpLobbyPlayer.mReqGameJoinTick == 0 || ticketNo != cpLobbyPlayer.mGameJoinTicketNo || ticketNo == 0)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| Server.GAME[X].AcceptPlayer() | Not accepting | Player not requesting to join this game or invalid ticket no | Player = " + cpLobbyPlayer.mPlayer.PlayerUID.ToString() + ":" + cpLobbyPlayer.mPlayer.mPlayerTicketNo);
                }
                return false;
            }
            // Denial sets the accept status to 2, queues a reject reply and posts system message
            // 33 carrying the game UID and the requested ticket. The game lists are left
            // unchanged.
            if (acceptOption == Enum.AcceptOption.Denied)
            {
                cpLobbyPlayer.mLobbyGameAcceptStatus = 2;//disallow
                // For example, a request tick of 500 gives "[BEGCJOG|500|2|0|CJOGEND]". A reject
                // always carries 0 as the game ticket.
                byData = Encoding.UTF8.GetBytes("[BEGCJOG|" + cpLobbyPlayer.mReqGameJoinTick.ToString() + "|2|0|CJOGEND]");//CJOG|ReqTicket|AcceptOption|GameTicket|END stands for game join reject.
                // The lobby player's queue is only written under its own lock object, here and in
                // the acceptance reply below.
                lock (cpLobbyPlayer.MessageQueueLockObj)
                {
                    cpLobbyPlayer.mMsgQue.Enqueue(byData);
                }
                mLObj_MsgData.ResetData();
                mLObj_MsgData.mMessageType = Enum.MessageType.SYSDATA;
                mLObj_MsgData.mMessageCode = 33;
                mLObj_MsgData.mSenderUID = 0;
                mLObj_MsgData.mSenderUName = "System";
                mLObj_MsgData.mAdditionalMessageInfo.PlayerUID = cpLobbyPlayer.mPlayer.PlayerUID;
                mLObj_MsgData.mAdditionalMessageInfo.mPlayerTicketNo = cpLobbyPlayer.mPlayer.mPlayerTicketNo;
                mLObj_MsgData.mAdditionalMessageInfo.mGameUID = mGameUID;
                // mTempUID carries the join ticket. mPlayerTicketNo is taken from the player
                // object's own field, which is separate from the join ticket.
                mLObj_MsgData.mAdditionalMessageInfo.mTempUID = ticketNo;
                mLNetServer.MessageMngr.SetMessageData(mLObj_MsgData);

                return false;
            }

            SPlayer cpPlayer = null;
            uint cpPlayerTicketNo = 0;
            SGame cpGame = null;

            //Removing by request
            int arrSize = mLNetServer.GAMES.Length;
            int playerCount = 0;
            for (int i = 0; i < arrSize; i++)
            {
                // A failed read of a slot or index skips it instead of aborting the scan.
                try { cpGame = mLNetServer.GAMES[i]; }
                catch { continue; }
                if (cpGame == null) continue;

                playerCount = cpGame.mPlayers.Count - 1;
                while (playerCount > -1)
                {
                    try
                    {
                        cpPlayer = mLNetServer.GAMES[i].mPlayers[playerCount];
                        cpPlayerTicketNo = mLNetServer.GAMES[i].mPlayerTicketNos[playerCount];
                    }
                    catch { playerCount--; continue; }
                    // Null player entries found in any game are pruned from both of that game's
                    // lists.
                    if (cpPlayer == null)
                    {
                        mLNetServer.GAMES[i].mPlayers.RemoveAt(playerCount);
                        mLNetServer.GAMES[i].mPlayerTicketNos.RemoveAt(playerCount);
                        playerCount--;
                        continue;
                    }
                    if (cpPlayer.PlayerUID != playerUID)
                    {
                        playerCount--;
                        continue;
                    }
                    // A match with the same ticket in any game, not only this one, counts as
                    // already joined. For example, if player 7 asks to join with ticket 100 and
                    // sits in game B with ticket 90, B.RemovePlayerByRequest(7, 90, Accept) runs.
                    // That call only removes the player if the lobby player passes its pre-checks,
                    // including mGameLPReqStatus not being above 0.
                    if (cpPlayerTicketNo == ticketNo)
                    {
                        playerAlreadyInGame = true;
                    }
                    else
                    {//Removing not-legitimate player.
                        cpGame.RemovePlayerByRequest(playerUID, cpPlayerTicketNo, Enum.AcceptOption.Accept);
                        if (mLNetServer._ServerLogger.JSystemMsg)
                        {
                            mLNetServer._ServerLogger.InsertMessage("W| Server.GAME[X].AcceptPlayer() | Player removed from other games while joining the game | PUID = " + playerUID.ToString());
                        }
                    }
                    playerCount--;
                }
            }


            // On a new join the player's game fields are set and its ready and team state reset.
            // It is then appended to both lists at the same index, and the count is refreshed
            // before system message 32 is posted.
            if (playerAlreadyInGame == false)
            {
                cpLobbyPlayer.mPlayer.mPlayerTicket = ticketNo;
                cpLobbyPlayer.mPlayer.mGameTypeNo = mGameType;
                cpLobbyPlayer.mPlayer.mGameUID = mGameUID;
                cpLobbyPlayer.mPlayer.IsReady = false;
                cpLobbyPlayer.mPlayer.mPlayerTeamID = 0;
                cpLobbyPlayer.mPlayer.SendReadyStatus = false;
                mPlayers.Add(cpLobbyPlayer.mPlayer);
                mPlayerTicketNos.Add(ticketNo);
                mPlayersCount = mPlayers.Count;

                mLObj_MsgData.ResetData();
                mLObj_MsgData.mMessageType = Enum.MessageType.SYSDATA;
                mLObj_MsgData.mMessageCode = 32;//Join game
                mLObj_MsgData.mSenderUID = 0;
                mLObj_MsgData.mSenderUName = "System";
                mLObj_MsgData.mAdditionalMessageInfo.PlayerUID = cpLobbyPlayer.mPlayer.PlayerUID;
                mLObj_MsgData.mAdditionalMessageInfo.mPlayerTicketNo = cpLobbyPlayer.mPlayer.mPlayerTicketNo;
                mLObj_MsgData.mAdditionalMessageInfo.mGameUID = mGameUID;
                mLObj_MsgData.mAdditionalMessageInfo.mTempUID = ticketNo;
                mLNetServer.MessageMngr.SetMessageData(mLObj_MsgData);//Send message

                //Clear players command queues
                cpLobbyPlayer.mReadyStateQue.Clear();
                cpLobbyPlayer.mSetStateQue.Clear();

                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("M| Server.GAME[X].AcceptPlayer() | Player was ACCEPTED to join game lobby | Player = " + cpLobbyPlayer.mPlayer.PlayerUID.ToString() + ":" + cpLobbyPlayer.mPlayer.mPlayerTicketNo);
                }
            }
            else
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| Server.GAME[X].AcceptPlayer() | Player already in the game | PUID = " + playerUID.ToString());
                }
            }
            // Both the new-join and already-joined cases end here. The status is set to 1 and an
            // acceptance reply is queued that carries the stored join ticket, which equals
            // ticketNo after the earlier check. For example: "[BEGCJOG|500|1|100|CJOGEND]".
            cpLobbyPlayer.mLobbyGameAcceptStatus = 1;//allow
            byData = Encoding.UTF8.GetBytes("[BEGCJOG|" + cpLobbyPlayer.mReqGameJoinTick.ToString() + "|1|" + cpLobbyPlayer.mGameJoinTicketNo.ToString() + "|CJOGEND]");//CJOG|ReqTicket|AcceptOption|GameTicket|END stands for game join acceptance.
            lock (cpLobbyPlayer.MessageQueueLockObj)
            {
                cpLobbyPlayer.mMsgQue.Enqueue(byData);
            }
            return true;
        }
        /// <summary>
        /// If the index is outside 0..mPlayersCount-1, the method returns null with the out ticket
        /// left at 0. Otherwise it returns the entry together with the ticket stored at the same
        /// index.
        /// </summary>
        public SPlayer GetPlayer(int index, out uint playerTicketNo)
        {
            playerTicketNo = 0;

            if (index < 0 || index >= mPlayersCount)
            {
                return null;
            }
            playerTicketNo = mPlayerTicketNos[index];//the second layer of security, the number has to match. In case the angry hackers try to get into other room!

            return mPlayers[index];
        }
        /// <summary>
        /// Linear search that needs both the UID and the ticket stored in the parallel list to
        /// match. It returns the first such entry.
        /// </summary>
        public SPlayer GetPlayer(uint playerUID, uint ticketNo)
        {
            for (int i = 0; i < mPlayersCount; i++)
            {
                if (mPlayers[i].PlayerUID == playerUID && mPlayerTicketNos[i] == ticketNo)
                {
                    return mPlayers[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on UID only. If a UID were listed twice, the entry at the lower index is
        /// returned.
        /// </summary>
        public SPlayer GetPlayer(uint playerUID)
        {
            for (int i = 0; i < mPlayersCount; i++)
            {
                if (mPlayers[i].PlayerUID == playerUID)
                {
                    return mPlayers[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Besides the range check against the cached count, a failed list read also yields null.
        /// </summary>
        public SPlayer GetPlayer(int index)
        {
            if (index < 0 || index >= mPlayersCount)
            {
                return null;
            }
            try { return mPlayers[index]; }
            catch { return null; }
        }
        /// <summary>
        /// On a miss the method returns false and index stays -1. On a hit index is the first
        /// matching position.
        /// </summary>
        public bool GetPlayerIndex(uint playerUID, out int index)
        {
            index = -1;
            for (int i = 0; i < mPlayersCount; i++)
            {
                if (mPlayers[i].PlayerUID == playerUID)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same as the UID-only overload, but the ticket stored at that index must also equal
        /// ticketNo.
        /// </summary>
        public bool GetPlayerIndex(uint playerUID, uint ticketNo, out int index)
        {
            index = -1;
            for (int i = 0; i < mPlayersCount; i++)
            {
                if (mPlayers[i].PlayerUID == playerUID && mPlayerTicketNos[i] == ticketNo)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares the player object's mPlayerTicket field rather than the parallel ticket list.
        /// AcceptPlayer sets that field to the join ticket, and the removal methods reset it to 0.
        /// </summary>
        internal bool _Z_IsPlayerExist(uint playerUID, uint ticketNo)
        {
            for (int i = 0; i < mPlayersCount; i++)
            {
                if (mPlayers[i].PlayerUID == playerUID && mPlayers[i].mPlayerTicket == ticketNo)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A ticketNo of 0 acts as a wildcard here: every entry with this UID is removed, whatever
        /// its ticket. Returns true if at least one entry was removed.
        /// </summary>
        public bool RemovePlayerByKicking(uint playerUID, uint ticketNo)
        {
            SGameSession cpSess = null;
            SPlayer cpPlayer = null;
            SLobbyPlayer cpLobbyPlr = null;
            bool res = false;
            uint cpTicketNo = 0;
            string strMsg = "";

            int playersCount = mPlayers.Count - 1;
            while (playersCount > -1)
            {
                try
                {
                    cpPlayer = mPlayers[playersCount];
                    cpTicketNo = mPlayerTicketNos[playersCount];
                }
                catch { playersCount--; continue; }
                // Null entries met during the walk are pruned from both lists, and the count is
                // refreshed.
                if (cpPlayer == null)
                {
                    mPlayers[playersCount] = null;
                    mPlayers.RemoveAt(playersCount);
                    mPlayerTicketNos.RemoveAt(playersCount);
                    mPlayersCount = mPlayers.Count;
                    playersCount--;
                    continue;
                }
                if (cpPlayer.PlayerUID != playerUID)
                {
                    playersCount--;
                    continue;
                }
                if (ticketNo != 0)
                {
                    if (cpTicketNo != ticketNo)
                    {
                        playersCount--;
                        continue;
                    }
                }

                // Kicks the player from every session that lists it, using the session count read
                // before the loop, before the player leaves the game lists.
                int ssionCount = mSessionMngr.mSessionCount;
                for (int j = 0; j < ssionCount; j++)//session terminafition
                {
                    try
                    {
                        cpSess = mSessionMngr.mSessions[j];
                    }
                    catch { continue; }
                    if (cpSess == null) continue;
                    cpPlayer = cpSess.GetPlayer(playerUID);
                    if (cpPlayer == null) continue;
                    cpSess.RemovePlayerByKicking(playerUID, 0, false);
                }

                // cpPlayer was overwritten by the session lookups above, so the game's own entry
                // is read again before it is removed.
                cpPlayer = mPlayers[playersCount];
                mPlayers[playersCount] = null;//Cleaning item from list.
                mPlayers.RemoveAt(playersCount);
                mPlayerTicketNos.RemoveAt(playersCount);
                mPlayersCount = mPlayers.Count;

                // The lobby player's pending ready and state commands are cleared once it is out
                // of the game.
                cpLobbyPlr = mLNetServer.LobbyMngr._Z_SGetPlayer(cpPlayer.PlayerUID);
                if (cpLobbyPlr != null)
                {
                    cpLobbyPlr.mReadyStateQue.Clear();
                    cpLobbyPlr.mSetStateQue.Clear();
                }

                res = true;
                // Payload is "UID!GameUID!Ticket", for example "7!3!100". It uses the stored
                // ticket, so a wildcard call still reports the real ticket.
                strMsg = playerUID.ToString() + "!" + mGameUID.ToString() + "!" + cpTicketNo.ToString();
                mSenderBytesData.SetDefault();
                mSenderBytesData.IsJson = true;
                mSenderBytesData.BYTESDATA = Encoding.UTF8.GetBytes(strMsg);
                mSenderBytesData.Command = 28;//Send player kick instruction to all players in game
                mSenderBytesData.SendScheme = Enum.SendScheme.Normal;
                // The same buffer is sent twice with only the command changed: 28 goes to everyone
                // on this game's UID, then 29 goes to the kicked player's lobbies.
                mLNetServer.SenderMngr.SendBytesData(mSenderBytesData, Enum.SendFilter.OnGame, mGameUID, null, false);
                mSenderBytesData.Command = 29;//Send player kick instruction to player.
                mLNetServer.SenderMngr.SendBytesData(mSenderBytesData, Enum.SendFilter.OnLobby, 0, cpPlayer.mLobbiesInIDs, false);
                //Reset player information
                cpPlayer.mPlayerTicket = 0;
                cpPlayer.mGameUID = 0;
                cpPlayer.mGameTypeNo = 0;
                cpPlayer.TeamPlayer.mInTeam = false;
                cpPlayer.TeamPlayer.mTeamLeader = false;
                cpPlayer.mPlayerStatus = 0;
                cpPlayer.mPlayerTeamID = 0;
                cpPlayer.TeamPlayer.mIgnoreDuringMTos = false;
                cpPlayer.IsReady = false;
                cpPlayer.SendReadyStatus = false;

                mLObj_MsgData.ResetData();
                mLObj_MsgData.mMessageType = Enum.MessageType.SYSDATA;
                mLObj_MsgData.mMessageCode = 35;//Leave game
                mLObj_MsgData.mSenderUID = 0;
                mLObj_MsgData.mSenderUName = "System";
                mLObj_MsgData.mAdditionalMessageInfo.PlayerUID = playerUID;
                mLObj_MsgData.mAdditionalMessageInfo.mPlayerTicketNo = cpPlayer.mPlayerTicketNo;
                mLObj_MsgData.mAdditionalMessageInfo.mGameUID = mGameUID;
                // mTempUID carries the ticket the entry was actually stored under.
                mLObj_MsgData.mAdditionalMessageInfo.mTempUID = cpTicketNo;
                mLNetServer.MessageMngr.SetMessageData(mLObj_MsgData);//Send message
                playersCount--;
            }
            if (res == false)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByKicking(...) | Players not found from game! | Game UID = " + this.mGameUID + " | Player UID:TicketNo = " + playerUID.ToString() + ":" + ticketNo.ToString());
                }
            }
            return res;
        }
        /// <summary>
        /// Removes entries matching both UID and ticket, after pre-checks on the lobby player.
        /// Unlike kicking, it notifies the game with command 28 only and answers the player with a
        /// raw leave reply. Returns true if at least one entry was removed.
        /// </summary>
        public bool RemovePlayerByRequest(uint playerUID, uint ticketNo, Enum.AcceptOption acceptOption)
        {
            SLobbyPlayer cpLobbyPlayer = null;
            SGameSession cpSess = null;
            SPlayer cpPlayer = null;
            uint cpTicketNo = 0;
            int playersCount = mPlayers.Count - 1;
            bool res = false;
            
#region Phase 0, Pre-scanning
            // Zero is refused here rather than treated as a wildcard, so a requested leave always
            // targets one ticket.
            if (ticketNo == 0)
            {// make sure this not zero
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByRequest(...) | Player game Ticket No. cannot be set to 0! | Game UID = " + this.mGameUID + " | Player UID = " + playerUID.ToString());
                }
                return false;
            }

            //double check
            cpLobbyPlayer = mLNetServer.LobbyMngr._Z_SGetPlayer(playerUID);
            if (cpLobbyPlayer == null)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByRequest(...) | Player not found from lobby! | Game UID = " + this.mGameUID + " | Player UID = " + playerUID.ToString());
                }
                return false;
            }
            if (cpLobbyPlayer.mPlayer.IsScheduledForRemoval)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByRequest(...) | Player schedule for lobby removal! | Game UID = " + this.mGameUID + " | Player UID = " + playerUID.ToString());
                }
                return false;
            }
            // Only a lobby player whose leave status is 0 or below may leave. Both a denial (2)
            // and a successful removal (1) set it above 0, so a further request is refused until
            // that status is reset.
            if (cpLobbyPlayer.mGameLPReqStatus > 0)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByRequest(...) | Player not requesting to leave game! | Game UID = " + this.mGameUID + " | Player UID = " + playerUID.ToString());
                }
                return false;
            }
#endregion

            // Denial sets the status to 2 and queues a reject reply, for example
            // "[BEGCLFG|800|2|CLFGEND]" for request tick 800. It returns false with the lists
            // unchanged.
            if (acceptOption == Enum.AcceptOption.Denied)
            {//Deny removal
                cpLobbyPlayer.mGameLPReqStatus = 2;//disallow
                byte[] byData = Encoding.UTF8.GetBytes("[BEGCLFG|" + cpLobbyPlayer.mGameLeaveReqTick.ToString() + "|2|CLFGEND]");
                lock (cpLobbyPlayer.MessageQueueLockObj)
                {
                    cpLobbyPlayer.mMsgQue.Enqueue(byData);
                }
                return false;
            }

            // Same backward walk as RemovePlayerByKicking: null entries are pruned, and other UIDs
            // or tickets are skipped.
            while (playersCount > -1)
            {
                try
                {
                    cpPlayer = mPlayers[playersCount];
                    cpTicketNo = mPlayerTicketNos[playersCount];
                }
                catch { playersCount--; continue; }
                if (cpPlayer == null)
                {//Invalid entries
                    mPlayers[playersCount] = null;
                    mPlayers.RemoveAt(playersCount);
                    mPlayerTicketNos.RemoveAt(playersCount);
                    mPlayersCount = mPlayers.Count;
                    playersCount--;
                    continue;
                }
                if (cpPlayer.PlayerUID != playerUID)
                {//The player not in game room.
                    playersCount--;
                    continue;
                }
                if (cpTicketNo != ticketNo)
                {
                    playersCount--;
                    continue;
                }

                // Session kicks come first, as in RemovePlayerByKicking. This is also why cpPlayer
                // is read again from the list below.
                int sessionCount = mSessionMngr.mSessionCount;
                for (int j = 0; j < sessionCount; j++)//Session termination
                {
                    try
                    {
                        cpSess = mSessionMngr.mSessions[j];
                    }
                    catch { continue; }
                    if (cpSess == null) continue;
                    cpPlayer = cpSess.GetPlayer(playerUID);
                    if (cpPlayer == null) continue;
                    cpSess.RemovePlayerByKicking(playerUID, 0, false);
                }

                cpPlayer = mPlayers[playersCount];
                mPlayers[playersCount] = null;//Cleaning item from list.
                mPlayers.RemoveAt(playersCount);
                mPlayerTicketNos.RemoveAt(playersCount);
                mPlayersCount = mPlayers.Count;
                res = true;

                cpLobbyPlayer.mReadyStateQue.Clear();
                cpLobbyPlayer.mSetStateQue.Clear();

                mSenderBytesData.SetDefault();
                mSenderBytesData.IsJson = true;
                // Same "UID!GameUID!Ticket" payload as for kicking, built here from the requested
                // ticket, which equals the stored one for every matched entry.
                mSenderBytesData.BYTESDATA = Encoding.UTF8.GetBytes(playerUID.ToString() + "!" + mGameUID.ToString() + "!" + ticketNo.ToString());
                mSenderBytesData.Command = 28;//Send player req-removal instruction to all players in game
                mSenderBytesData.SendScheme = Enum.SendScheme.Normal;
                mLNetServer.SenderMngr.SendBytesData(mSenderBytesData, Enum.SendFilter.OnGame, mGameUID, null, false);

                // The status update and the acceptance reply sit inside the loop, so they are
                // repeated for each removed entry.
                cpLobbyPlayer.mGameLPReqStatus = 1;//allow
                byte[] byData = Encoding.UTF8.GetBytes("[BEGCLFG|" + cpLobbyPlayer.mGameLeaveReqTick.ToString() + "|1|CLFGEND]");//CLFG|ReqTick|Accept|END stands for game leave acceptance info.
                lock (cpLobbyPlayer.MessageQueueLockObj)
                {
                    cpLobbyPlayer.mMsgQue.Enqueue(byData);
                }

                //Reset player information
                cpPlayer.mPlayerTicket = 0;
                cpPlayer.mGameUID = 0;
                cpPlayer.mGameTypeNo = 0;
                cpPlayer.TeamPlayer.mInTeam = false;
                cpPlayer.TeamPlayer.mTeamLeader = false;
                cpPlayer.mPlayerStatus = 0;
                cpPlayer.mPlayerTeamID = 0;
                cpPlayer.IsReady = false;
                cpPlayer.SendReadyStatus = false;
                cpPlayer.TeamPlayer.mIgnoreDuringMTos = false;

                mLObj_MsgData.ResetData();
                mLObj_MsgData.mMessageType = Enum.MessageType.SYSDATA;
                mLObj_MsgData.mMessageCode = 35;//Left game
                mLObj_MsgData.mSenderUID = 0;
                mLObj_MsgData.mSenderUName = "System";
                mLObj_MsgData.mAdditionalMessageInfo.PlayerUID = cpPlayer.PlayerUID;
                mLObj_MsgData.mAdditionalMessageInfo.mPlayerTicketNo = cpPlayer.mPlayerTicketNo;
                mLObj_MsgData.mAdditionalMessageInfo.mGameUID = mGameUID;
                mLObj_MsgData.mAdditionalMessageInfo.mTempUID = ticketNo;
                mLNetServer.MessageMngr.SetMessageData(mLObj_MsgData);//Send message
                playersCount--;
            }
            if (res == false)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| SGame.RemovePlayerByRequest(...) | Players not found from game! | Game UID = " + this.mGameUID + " | Player UID:TicketNo = " + playerUID.ToString() + ":" + ticketNo.ToString());
                }
            }
            return res;
        }
        /// <summary>
        /// Sessions are closed first. Then entry 0 is removed repeatedly until the list is empty.
        /// </summary>
        public void RemoveAllPlayers()
        {//This function also terminates all sessions & removes the players from sessions (if session cannot, this will do it from game)
            mSessionMngr.CloseAllSession();

            uint cpPlayerUID = 0;
            uint cpPlayerTicketNo = 0;
            while (mPlayers.Count > 0)
            {
                try
                {
                    // A null first entry or a missing ticket entry throws, which ends the loop.
                    // The Clear below then drops whatever players remain.
                    cpPlayerUID = mPlayers[0].PlayerUID;
                    cpPlayerTicketNo = mPlayerTicketNos[0];
                }
                catch { break; }
                // Tries a kick with the stored ticket, then the wildcard 0. If both fail, entry 0
                // is removed from both lists directly, so each pass either shortens the list or
                // breaks out.
                if (RemovePlayerByKicking(cpPlayerUID, cpPlayerTicketNo) == false)
                {
                    if (RemovePlayerByKicking(cpPlayerUID, 0) == false)
                    {
                        mPlayers.RemoveAt(0);
                        mPlayerTicketNos.RemoveAt(0);
                    }
                }
            }
            mPlayers.Clear();
            // The count is only refreshed after the loop ends. The direct RemoveAt fallback does
            // not update it.
            mPlayersCount = mPlayers.Count;
        }
        public uint[] GetAllPlayerUIDs()
        {
            // Sized from mPlayers.Count rather than the cached count. The UIDs come out in list
            // order.
            uint[] uids = new uint[mPlayers.Count];
            for (int i =0; i < mPlayers.Count; i++)
            {
                uids[i] = mPlayers[i].PlayerUID;
            }
            return uids;
        }
        /// <summary>
        /// Sends this game's player list to one requester. The requester must be in the lobby, not
        /// scheduled for removal, and listed in this game by UID. Returns false on any failed check
        /// or when the list comes out empty.
        /// </summary>
        public bool _Z_SendPlayerListTo(uint playerUID)
        {
            SLobbyPlayer cpLPlayerPrefered = null;
            SPlayer cpPlayerPrefered = null;
            cpLPlayerPrefered = mLNetServer.LobbyMngr._Z_SGetPlayer(playerUID);
            if (cpLPlayerPrefered == null)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| ZU000000404.GAMES[X].SendPlayerListTo() | Player UID not found at the lobby!");
                }
                return false;
            }
            if (cpLPlayerPrefered.mPlayer.IsInLobby == false || cpLPlayerPrefered.mPlayer.IsScheduledForRemoval)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| ZU000000404.GAMES[X].SendPlayerListTo() | Player not ready for lobbying or scheduled for removal!");
                }
                return false;
            }
            cpPlayerPrefered = GetPlayer(playerUID);
            if (cpPlayerPrefered == null)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| ZU000000404.GAMES[X].SendPlayerListTo() | Player UID not belong to this game!");
                }
                return false;
            }
            // The cached count bounds the loop. Entries that fail to read are skipped.
            int tempCount = this.mPlayersCount;
            string tempPLs = null;
            uint cpTicketNo = 0;
            if (tempCount == 0)
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| ZU000000404.GAMES[X].SendPlayerListTo() | No player on list!");
                }
                return false;
            }
            for (int i = 0; i < tempCount; i++)
            {
                try
                {
                    cpPlayerPrefered = mPlayers[i];
                    cpTicketNo = this.mPlayerTicketNos[i];
                }
                catch { continue; }

                // Null entries, players scheduled for removal and players not in the lobby are
                // left out of the list.
                if (cpPlayerPrefered == null || cpPlayerPrefered.IsScheduledForRemoval || !cpPlayerPrefered.IsInLobby)
                {
                    continue;
                }
                // tempPLs starts as null, so no separator precedes the first entry. Concatenating
                // onto null yields just the entry, because C# treats a null string as empty. For
                // example: "7!100!NameA|9!101!NameB".
                if (tempPLs != null) tempPLs += "|";
                // Each listed player's status check runs before its fields are read into the
                // entry.
                cpPlayerPrefered._Z_CheckForStatusChange();
                tempPLs += cpPlayerPrefered.PlayerUID + "!" + cpTicketNo.ToString() + "!" + cpPlayerPrefered.NameInGame;
            }
            if (tempPLs != null)
            {
                // A fresh writer is used here, so the shared mSenderBytesData buffer is not
                // touched. The list goes out as command 26 only to the requester's lobbies.
                BytesDataWriter writer = new BytesDataWriter();
                writer.SetDefault();
                writer.BYTESDATA = Encoding.UTF8.GetBytes(tempPLs.ToCharArray());
                writer.IsJson = true;
                writer.SendScheme = Enum.SendScheme.Normal;
                writer.Command = 26;
                mLNetServer.SenderMngr.SendBytesData(writer, Enum.SendFilter.OnLobby, 0, cpLPlayerPrefered.mPlayer.mLobbiesInIDs, false);

                return true;
            }
            else
            {
                if (mLNetServer._ServerLogger.JSystemMsg)
                {
                    mLNetServer._ServerLogger.InsertMessage("W| ZU000000404.GAMES[X].SendPlayerListTo() | Player list is empty!");
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the cached count, not mPlayers.Count.
        /// </summary>
        public int PlayersCount
        {
            get { return mPlayersCount; }
        }
        public uint GameUID
        {
            get { return mGameUID; }
        }
        public string GameName
        {
            get { return mGameName; }
            set { mGameName = value; }
        }
#endregion
    }
}
