/*
 * Tracks the client's membership in one session and runs the join, ready-to-play and leave
 * requests. Each request checks the LobbyClient's state and builds a bracketed text message tagged
 * with a fresh message ID. It sends the message with SendSysMessage and updates SESSIONUID,
 * SESSIONTICKETNO and the flags from the reply. DataReset clears all of this state, including the
 * creator flag and the player list; CCreatorMngr calls it too.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Timers;

using ZCommon;

namespace EVLETIX.Net.Core
{
    public class CSessionMngr
    {
        private LobbyClient     m_LClient;
        /// <summary>
        /// Player list for the current session; a successful join sets its UID to the session UID.
        /// </summary>
        internal CSPlayerList           SessionPlayerMngr;
        internal CCreatorMngr         SessionCreatorMngr;
        /// <summary>
        /// SESSIONUID and SESSIONTICKETNO identify this client's place in the session and are sent
        /// with every ready, leave and creator request; DataReset sets both to 0.
        /// </summary>
        internal UInt32             SESSIONUID;
        internal UInt32             SESSIONTICKETNO;
        internal Boolean           SESSIONJOINED;
        internal Boolean           SESSIONSTARTED;
        internal Boolean           READYTOPLAY;
        /// <summary>
        /// Internal aliases: ZU000000055 for the player list and m_boSessionStarted for
        /// SESSIONSTARTED; m_Dispose just calls DataReset.
        /// </summary>
        internal CSPlayerList       ZU000000055 { get { return SessionPlayerMngr; } }
        internal Boolean            m_boSessionStarted { get { return SESSIONSTARTED; } set { SESSIONSTARTED = value; } }
        internal void               m_Dispose() { DataReset(); }


        //////////////////////////////////////////////////////////////////////////
        internal CSessionMngr(LobbyClient LClient)
        {
            m_LClient         = LClient;
            SessionPlayerMngr = new CSPlayerList(LClient);
            SessionCreatorMngr = new CCreatorMngr(LClient);
        }

        internal void LostCnt()
        {
        }

        /// <summary>
        /// Clears the IDs and flags, then the creator flag and the player list. Callers set new
        /// values only after calling this, so the new values survive.
        /// </summary>
        internal void DataReset()
        {
            SESSIONUID        = 0;
            SESSIONTICKETNO    = 0;
            SESSIONJOINED     = false;
            SESSIONSTARTED    = false;
            READYTOPLAY       = false;
            SessionCreatorMngr._Z_DataRelease();
            SessionPlayerMngr.DataReset();
        }

        public Enum.CJoinSessionResult Join(UInt32 sessionUID)
        {
            if(m_LClient.IsClientServiceStarted == false)
            {
                return EVLETIX.Net.Enum.CJoinSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.IsAborting == true)
            {
                return EVLETIX.Net.Enum.CJoinSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.LobbyMngr.IsConnected == false)
            {
                return EVLETIX.Net.Enum.CJoinSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.GameMngr.IsJoined == false)
            {
                return EVLETIX.Net.Enum.CJoinSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            // Joining while already joined is a precondition failure rather than a client problem.
            if (SESSIONJOINED == true)
            {
                return EVLETIX.Net.Enum.CJoinSessionResult.FAILED_OPERATION_PRECONDITION_NOT_FOUND;
            }
            // Runs CommonHelper.DoBlockingDelay(2000) before every join that passes the checks.
            CommonHelper.DoBlockingDelay(2000);
            return _Z_JoinSession(sessionUID);
        }

        private Enum.CJoinSessionResult _Z_JoinSession(UInt32 sessionUID)
        {
            int           iTag      = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            // Example: tag 7, game 3 and session 12 give [BEGCJOS|7|3|12|CJOSEND].
            string        pTmp      = "[BEGCJOS|" + iTag.ToString() + "|" + m_LClient.GameMngr.GAMEUID.ToString() + "|" + sessionUID.ToString() + "|CJOSEND]";
            Byte[]        pByteMsg  = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message       pRcv;
            m_LClient.m_Messenger.ZU000000291 = false;
            pRcv = m_LClient.SendSysMessage("JOS", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000291 = true;
            if (pRcv == null) return EVLETIX.Net.Enum.CJoinSessionResult.CONNECTION_PROBLEM_WHILE_JOINED_SESSION;
            else if (pRcv.Command == 60)
            {
                // The reset runs first so any creator flag and old IDs are gone; the ticket number
                // is parsed from the reply's Tag text.
                DataReset();
                SESSIONUID           = sessionUID;
                SESSIONTICKETNO      = CommonHelper.StrToUInt(pRcv.Tag);
                SESSIONJOINED        = true;
                SessionPlayerMngr.UID = sessionUID;
                return EVLETIX.Net.Enum.CJoinSessionResult.CJOSQ_RECEIVED;
            }
            else if (pRcv.Command == 61)
            {
                // Reply 61 returns without changing local state.
                return EVLETIX.Net.Enum.CJoinSessionResult.CJOSD_RECEIVED;
            }
            return EVLETIX.Net.Enum.CJoinSessionResult.CONNECTION_PROBLEM_WHILE_JOINED_SESSION;
        }

        public Enum.RequestResult SetReadyToPlay(bool ready)
        {
            if (m_LClient.IsClientServiceStarted == false)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (m_LClient.LobbyMngr.IsConnected == false)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (m_LClient.IsAborting == true)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            if (m_LClient.SessionMngr.SESSIONJOINED == false)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            // Asking for the state already held returns success without sending anything.
            if (ready == true)
            {
                if (READYTOPLAY == true)
                {
                    return EVLETIX.Net.Enum.RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
                }
            }
            if (ready == false)
            {
                if (READYTOPLAY == false)
                {
                    return EVLETIX.Net.Enum.RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
                }
            }
            int           iTag      = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            // Example: tag 7, session 12, ticket 5 and ready true give [BEGCRTP|7|12|5|1|CRTPEND].
            string        pTmp      = "[BEGCRTP|" + iTag.ToString() + "|" + SESSIONUID.ToString() + "|" + SESSIONTICKETNO.ToString() + "|" + ((ready == true) ? "1" : "0") + "|CRTPEND]";
            Byte[]        pByteMsg  = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message       pRcv      = null;
            m_LClient.m_Messenger.ZU000000292 = false;
            pRcv = m_LClient.SendSysMessage("RTP", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000292 = true;
            // Any non-null reply counts as success and updates READYTOPLAY, whatever its command.
            if (pRcv == null) return Enum.RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            else
            {
                READYTOPLAY     = ready;
                return Enum.RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
        }
        public bool IsReadyToPlay(){
            return READYTOPLAY;
        }
        public Enum.CLeaveSessionResult Leave()
        {
            if (m_LClient.IsClientServiceStarted == false)
            {
                return EVLETIX.Net.Enum.CLeaveSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.IsAborting == true)
            {
                return EVLETIX.Net.Enum.CLeaveSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.LobbyMngr.IsConnected == false)
            {
                return EVLETIX.Net.Enum.CLeaveSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (SESSIONJOINED == false)
            {
                return EVLETIX.Net.Enum.CLeaveSessionResult.FAILED_OPERATION_PRECONDITION_NOT_FOUND;
            }
            // Runs CommonHelper.DoBlockingDelay(1000) before sending; local state is reset only
            // when the result is CLFSQ_RECEIVED.
            CommonHelper.DoBlockingDelay(1000);
            EVLETIX.Net.Enum.CLeaveSessionResult Result = _Z_LeaveSession();
            if (Result == EVLETIX.Net.Enum.CLeaveSessionResult.CLFSQ_RECEIVED)
            {
                DataReset();
            }
            return Result;
        }

        /// <summary>
        /// Being internal, this can be called without Leave's checks and delay. On reply 62 it
        /// clears ME.INSESSION, but it leaves DataReset to the caller.
        /// </summary>
        internal Enum.CLeaveSessionResult _Z_LeaveSession()
        {
            int         iTag      = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            // Example: tag 7, session 12 and ticket 5 give [BEGCLFS|7|12|5|CLFSEND].
            String      pTmp      = "[BEGCLFS|" + iTag.ToString() + "|" + SESSIONUID.ToString() + "|" + SESSIONTICKETNO.ToString() + "|CLFSEND]";
            Byte[]      pByteMsg  = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message     pRcv;
            m_LClient.m_Messenger.ZU000000293 = false;
            pRcv = m_LClient.SendSysMessage("LFS", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000293 = true;
            if (pRcv == null) return EVLETIX.Net.Enum.CLeaveSessionResult.CONNECTION_PROBLEM_WHILE_LEAVED_SESSION;
            else if (pRcv.Command == 62)
            {
                m_LClient.ME.INSESSION = false;
                return EVLETIX.Net.Enum.CLeaveSessionResult.CLFSQ_RECEIVED;
            }
            else if (pRcv.Command == 63)
            {
                return EVLETIX.Net.Enum.CLeaveSessionResult.CLFSD_RECEIVED;
            }
            return EVLETIX.Net.Enum.CLeaveSessionResult.CONNECTION_PROBLEM_WHILE_LEAVED_SESSION;
        }


        public Boolean IsJoined()
        {
            return SESSIONJOINED;
        }

        public Boolean IsStarted()
        {
            return SESSIONSTARTED;
        }

        public CSPlayerList PlayerList
        {
            get { return SessionPlayerMngr; }
        }

        public CCreatorMngr CreatorMngr
        {
            get { return SessionCreatorMngr; }
        }

    }

}
