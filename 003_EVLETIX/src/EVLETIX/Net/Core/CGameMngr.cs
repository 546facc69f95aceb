/*
 * Tracks whether this client has joined a game room and runs the join and leave exchanges with the
 * server. Join and Leave first check the owning LobbyClient's state. They then send a bracketed
 * text command through LobbyClient.SendSysMessage, which blocks until a matching reply or a
 * timeout, and the reply's Command code picks the result. A successful join records the room UID
 * and the server's Tag value and stamps the room UID into the player and session lists. A
 * successful Leave clears all of that again through m_Initialize.
 */
using System;

namespace EVLETIX.Net.Core
{
    public sealed class CGameMngr
    {
        private LobbyClient         m_clientHandle;
        internal bool               m_boRoomJoined;
        /// <summary>
        /// Room UID given to the last successful Join; 0 while not joined. m_LeaveCore sends it
        /// back to the server.
        /// </summary>
        internal uint               m_nJoinedRoomUID_Ready;
        /// <summary>
        /// Taken from the Tag of the successful join reply; 0 while not joined. m_LeaveCore sends
        /// it back alongside the room UID.
        /// </summary>
        internal uint               m_nJoinedRoomListServerUID;
        internal CGPlayerList       m_pPlayerList;
        internal CGameSessionList   m_pSessionList;
        internal CGPlayerList       ZU000000055 { get { return this.m_pPlayerList; } }
        internal uint               GAMEUID { get { return this.m_nJoinedRoomUID_Ready; } }
        internal uint               SERIAL { get { return this.m_nJoinedRoomListServerUID; } }

        #region === INIT ===
        /// <summary>
        /// Both lists get the same LobbyClient. m_Initialize runs last because it calls into both
        /// lists.
        /// </summary>
        internal CGameMngr(LobbyClient client)
        {
            this.m_clientHandle = client;
            this.m_pPlayerList = new CGPlayerList(client);
            this.m_pSessionList = new CGameSessionList(client);
            this.m_Initialize();
        }
        /// <summary>
        /// Clears join state to 0/false and resets both lists. JoinCore calls it before recording a
        /// new room, so nothing from an earlier room carries over.
        /// </summary>
        internal void m_Initialize()
        {
            this.m_nJoinedRoomUID_Ready         = 0;
            this.m_nJoinedRoomListServerUID     = 0;
            this.m_boRoomJoined                 = false;
            this.m_pPlayerList._Z_Initialize();
            this.m_pSessionList._Z_Initialize();
        }
        /// <summary>
        /// The null checks make a second call skip lists that are already disposed.
        /// </summary>
        internal void m_Dispose()
        {
            if (this.m_pPlayerList != null)
            {
                this.m_pPlayerList.m_Dispose();
                this.m_pPlayerList = null;
            }
            if (this.m_pSessionList != null)
            {
                this.m_pSessionList.m_Dispose();
                this.m_pSessionList = null;
            }
        }
        #endregion

        #region === JOIN ===
        /// <summary>
        /// Every failed check returns before any network traffic. Not started, aborting and lobby
        /// not connected all map to FAILED_SERVICE_NOT_STARTED, so the caller can't tell them
        /// apart. Joining again without a Leave gives FAILED_GAME_ALREADY_JOINED.
        /// </summary>
        public EVLETIX.Net.Enum.CJoinGameResult Join(uint gameUID)
        {
            if (this.m_clientHandle.IsClientServiceStarted == false)
                return EVLETIX.Net.Enum.CJoinGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_clientHandle.IsAborting == true)
                return EVLETIX.Net.Enum.CJoinGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_clientHandle.LobbyMngr.IsConnected == false)
                return EVLETIX.Net.Enum.CJoinGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_boRoomJoined == true)
                return EVLETIX.Net.Enum.CJoinGameResult.FAILED_GAME_ALREADY_JOINED;

            // Blocks the calling thread for 200 ms after the checks pass, before the request is
            // built.
            ZCommon.CommonHelper.DoBlockingDelay(200);

            var ret = this.JoinCore(gameUID);
            return ret;
        }
        private EVLETIX.Net.Enum.CJoinGameResult JoinCore(uint joinRoomUID)
        {
            var uniqueID = this.m_clientHandle.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            // For example, uniqueID 7 and room 42 give "[BEGCJOG|7|42|CJOGEND]". SendSysMessage
            // matches the reply against the same uniqueID and the "JOG" main command.
            var command  = string.Format("[BEGCJOG|{0}|{1}|CJOGEND]", uniqueID, joinRoomUID);
            var data     = System.Text.Encoding.UTF8.GetBytes(command.ToCharArray());

            // The flag is off only while the blocking send runs. It is set back to true straight
            // after, whatever the reply was.
            this.m_clientHandle.m_Messenger.m_boTriggerGameJoinEvents = false;
            var pMessage = this.m_clientHandle.SendSysMessage("JOG", uniqueID, data);
            this.m_clientHandle.m_Messenger.m_boTriggerGameJoinEvents = true;

            // Null comes back when SendSysMessage times out, the client is aborting or disposed,
            // or the data could not be queued.
            if (pMessage == null)
                return EVLETIX.Net.Enum.CJoinGameResult.FAILED_RESPONSE_FALIED;

            if (pMessage.Command == 20)
            {
                // Reset first, then record the new room, so stale list contents are gone before
                // the room UID is stamped into them.
                this.m_Initialize();

                this.m_nJoinedRoomUID_Ready          = joinRoomUID;
                // The Tag text is converted by StrToUInt and is what SERIAL returns.
                this.m_nJoinedRoomListServerUID      = ZCommon.CommonHelper.StrToUInt(pMessage.Tag);
                this.m_boRoomJoined                  = true;

                this.m_pPlayerList.m_nRoomUID        = joinRoomUID;
                this.m_pSessionList.m_nRoomUID       = joinRoomUID;

                return EVLETIX.Net.Enum.CJoinGameResult.RESPONSE_JOIN_SUCCESS;
            }

            // Reply code 20 means joined and 21 means denied; any other code falls through to
            // FAILED_RESPONSE_FALIED.
            if (pMessage.Command == 21)
                return EVLETIX.Net.Enum.CJoinGameResult.RESPONSE_SERVER_DENIED_JOIN;

            return EVLETIX.Net.Enum.CJoinGameResult.FAILED_RESPONSE_FALIED;
        }
        #endregion

        #region === IsJoined ===
        public bool IsJoined
        {
            get { return this.m_boRoomJoined; }
        }
        #endregion

        #region === LEAVE ===
        /// <summary>
        /// Uses the same checks as Join, plus two more: a room must have been joined, and no
        /// session may be running, so a started session has to end first.
        /// </summary>
        public EVLETIX.Net.Enum.CLeaveGameResult Leave()
        {
            if (this.m_clientHandle.IsClientServiceStarted == false)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_clientHandle.IsAborting == true)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_clientHandle.LobbyMngr.IsConnected == false)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_SERVICE_NOT_STARTED;

            if (this.m_boRoomJoined == false)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_GAME_NOT_JOINED_YET;

            if (this.m_clientHandle.SessionMngr.m_boSessionStarted == true)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_DO_SESSION_END_FIRST;
              
            ZCommon.CommonHelper.DoBlockingDelay(200);

            // Local state is reset only on RESPONSE_LEAVE_SUCCESS. After a denial or a timeout the
            // client still counts as joined, and Leave can be called again.
            var ret = this.m_LeaveCore();
            if (ret == EVLETIX.Net.Enum.CLeaveGameResult.RESPONSE_LEAVE_SUCCESS)
            {
                this.m_Initialize();
            }
            return ret;
        }
        /// <summary>
        /// Leaves join state untouched, so a caller using it directly must reset that state itself.
        /// For example, id 8, room 42 and serial 9 give "[BEGCLFG|8|42|9|CLFGEND]".
        /// </summary>
        internal EVLETIX.Net.Enum.CLeaveGameResult m_LeaveCore()
        {
            var uniqueID = this.m_clientHandle.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            var command  = string.Format("[BEGCLFG|{0}|{1}|{2}|CLFGEND]", uniqueID, this.m_nJoinedRoomUID_Ready, this.m_nJoinedRoomListServerUID);
            var data     = System.Text.Encoding.UTF8.GetBytes(command.ToCharArray());

            this.m_clientHandle.m_Messenger.m_boTriggerGameLeaveEvents = false;
            var pMessage = this.m_clientHandle.SendSysMessage("LFG", uniqueID, data);
            this.m_clientHandle.m_Messenger.m_boTriggerGameLeaveEvents = true;

            if (pMessage == null)
                return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_RESPONSE_FALIED;

            // Reply code 22 is success and 23 is denial; anything else counts as failed.
            if (pMessage.Command == 22)
                return EVLETIX.Net.Enum.CLeaveGameResult.RESPONSE_LEAVE_SUCCESS;

            if (pMessage.Command == 23)
                return EVLETIX.Net.Enum.CLeaveGameResult.RESPONSE_SERVER_DENIED_LEAVE;

            return EVLETIX.Net.Enum.CLeaveGameResult.FAILED_RESPONSE_FALIED;
        }
        #endregion

        #region === GAME PLAYER LIST ===
        public CGPlayerList PlayerList
        {
            get { return this.m_pPlayerList;  }
        }
        #endregion

        #region === GAME SESSION LIST ===
        public CGameSessionList SessionList
        {
            get { return this.m_pSessionList; }
        }
        #endregion

        #region === JOINED ROOM UID ===
        /// <summary>
        /// Same value as GAMEUID; 0 whenever no room is joined.
        /// </summary>
        public uint GameUID
        {
            get { return this.m_nJoinedRoomUID_Ready; }
        }
        #endregion
    }
}
