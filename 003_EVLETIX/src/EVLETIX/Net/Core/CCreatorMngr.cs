/*
 * Lets the player who creates a session drive it: create, start and close it, and kick, ban or
 * unban players. CreateSession, StartSession and CloseSession first check the shared LobbyClient
 * state in a fixed order (service started, not aborting, connected, joined to a game), then the
 * IsGameCreator flag. Each failed check logs a warning when warnings are enabled. Each request
 * then builds a bracketed text message tagged with a fresh message ID, sends it through
 * SendSysMessage and waits for the reply. KickPlayer, BanPlayer and UnBanPlayer check only
 * IsGameCreator. The flag is set by a create reply with command 40 and cleared by _Z_DataRelease,
 * which the session manager's DataReset also calls.
 */
using System;
using System.Text;
using System.Timers;

namespace EVLETIX.Net.Core
{
    public class CCreatorMngr
    {
        /// <summary>
        /// The owning client, through which this class reaches the connection state, the sender,
        /// the messenger and the session manager.
        /// </summary>
        private LobbyClient   m_LClient;
        /// <summary>
        /// Becomes true only through a create reply with command 40. It gates StartSession,
        /// CloseSession, the kick and ban calls and IsAllPlayersReady, and it blocks a second
        /// CreateSession.
        /// </summary>
        internal bool        IsGameCreator;

        internal CCreatorMngr(LobbyClient lClient)
        {
            m_LClient = lClient;
            // Starts out as non-creator, using the same reset the session manager's DataReset
            // runs.
            _Z_DataRelease();
        }

        internal void _Z_DataRelease()
        {
            IsGameCreator = false;
        }

        public EVLETIX.Net.Enum.CCreateSessionResult CreateSession(CSessionCfg sessionConfig)
        {
            // The first failing check decides the result, and every check except the creator check
            // returns FAILED_OPERATION_CLIENT_PROBLEM.
            if (m_LClient.IsClientServiceStarted == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.CreateSession(...) | Invoking method while client service not yet started!");
                return EVLETIX.Net.Enum.CCreateSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if(m_LClient.IsAborting == true)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.CreateSession(...) | Invoking method while the system is aborting network operations!");
                return EVLETIX.Net.Enum.CCreateSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if (m_LClient.LobbyMngr.IsConnected == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.CreateSession(...) | Invoking method while client is not yet connected to server!");
                return EVLETIX.Net.Enum.CCreateSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            if(m_LClient.GameMngr.IsJoined == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.CreateSession(...) | Invoking method while not yet joined to a particular game!");
                return EVLETIX.Net.Enum.CCreateSessionResult.FAILED_OPERATION_CLIENT_PROBLEM;
            }
            // Already being creator counts as a precondition failure rather than a client problem,
            // so a caller can tell the two cases apart.
            if (IsGameCreator == true)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.CreateSession(...) | Invoking method while already created a session!");
                return EVLETIX.Net.Enum.CCreateSessionResult.FAILED_OPERATION_PRECONDITION_NOT_FOUND;
            }
            return _Z_CreateSession(sessionConfig);
        }

        private EVLETIX.Net.Enum.CCreateSessionResult _Z_CreateSession(CSessionCfg sessionCfg)
        {                  
            // The unique ID tags the request so the reply can be paired with it. The message is
            // [BEGCCNS|tag|text from sessionCfg._Z_Unify(GAMEUID, SERIAL)|CCNSEND]; for tag 7 it
            // starts [BEGCCNS|7|.
            int             iTag      = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            string          pTmp      = "[BEGCCNS|" + iTag.ToString() + "|" + sessionCfg._Z_Unify(m_LClient.GameMngr.GAMEUID, m_LClient.GameMngr.SERIAL) + "|CCNSEND]";
            Byte[]          pByteMsg  = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message         pRcv;
            // The messenger's ZU000000286 is false only while SendSysMessage waits for the reply,
            // and is set back to true once it returns.
            m_LClient.m_Messenger.ZU000000286 = false;
            pRcv = m_LClient.SendSysMessage("CNS", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000286 = true;
            // A null reply maps to a connection problem and leaves session state untouched, unlike
            // the two non-success branches below.
            if (pRcv == null)
            {
                return EVLETIX.Net.Enum.CCreateSessionResult.CONNECTION_PROBLEM_WHILE_CREATING_SESSION;
            }
            else if (pRcv.Command == 40)
            {
                SysData SData = pRcv.DATA as SysData;
                // DataReset must run before the fields below are set, because it clears
                // IsGameCreator and the session IDs; in the other order it would wipe the new
                // session.
                m_LClient.SessionMngr.DataReset();
                m_LClient.SessionMngr.CreatorMngr.IsGameCreator                    = true;
                m_LClient.ME.INSESSION                                               = true;
                // The reply's userOne becomes both the session UID and the player list's UID.
                // userTwo becomes the ticket number that start, close and creator requests send
                // later.
                m_LClient.SessionMngr.SESSIONUID                                     = SData.userOne;
                m_LClient.SessionMngr.SESSIONTICKETNO                                = SData.userTwo;
                m_LClient.SessionMngr.SESSIONJOINED                                  = true;
                m_LClient.SessionMngr.SessionPlayerMngr.UID                          = SData.userOne;
                return EVLETIX.Net.Enum.CCreateSessionResult.CCNSQ_RECEIVED;
            }
            else if (pRcv.Command == 41)
            {
                // Reply 41 and any other command both reset session state, so a failed create also
                // drops any session that was held before.
                m_LClient.SessionMngr.DataReset();
                return EVLETIX.Net.Enum.CCreateSessionResult.CCNSD_RECEIVED;
            }
            else
            {
                m_LClient.SessionMngr.DataReset();
                return EVLETIX.Net.Enum.CCreateSessionResult.CONNECTION_PROBLEM_WHILE_CREATING_SESSION;
            }
        }

        public EVLETIX.Net.Enum.RequestResult StartSession()
        {
            // Uses the same checks as CreateSession. Failures up to the connection check return
            // REQUEST_FAILED_DEVICE_NOT_READY and the rest return
            // REQUEST_FAILED_UNABLE_TO_INITIATE. Here the creator flag must already be set.
            if (m_LClient.IsClientServiceStarted == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.StartSession() | Invoking method while client service not yet started!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (m_LClient.IsAborting == true)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.StartSession() | Invoking method while the system is aborting network operations!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (m_LClient.LobbyMngr.IsConnected == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.StartSession() | Invoking method while client is not yet connected to server!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_DEVICE_NOT_READY;
            }
            if (m_LClient.GameMngr.IsJoined == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.StartSession() | Invoking method while not yet joined to a particular game!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            if(IsGameCreator == false)
            {
                if (m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.StartSession(...) | Invoking method while already not game creator!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            return _Z_StartSession();
        }


        private EVLETIX.Net.Enum.RequestResult _Z_StartSession()
        {
            int iTag                                  = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            // Example: tag 7, game 3, session 12 and ticket 5 give [BEGCSGS|7|3|12|5|CSGSEND].
            string pTmp                               = "[BEGCSGS|" + iTag.ToString() + "|" + m_LClient.GameMngr.GAMEUID.ToString() + "|" + m_LClient.SessionMngr.SESSIONUID.ToString() + "|" + m_LClient.SessionMngr.SESSIONTICKETNO + "|CSGSEND]";
            Byte[] pByteMsg                           = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message           pRcv;
            // Shares the ZU000000290 flag with _Z_CreatorRequest, which also sends under the SGS
            // type.
            m_LClient.m_Messenger.ZU000000290  = false;
            pRcv = m_LClient.SendSysMessage("SGS", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000290  = true;
            // Only reply command 1 counts as success. This method changes no local state, not even
            // SESSIONSTARTED.
            if (pRcv == null)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_SERVER_NOT_RESPONDING_IN_TIMELY_MANNER;
            }
            else if (pRcv.Command == 1)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
            }
            else
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
        }

        public EVLETIX.Net.Enum.RequestResult CloseSession()
        {
           // Every failing check here returns REQUEST_FAILED_UNABLE_TO_INITIATE.
           if (m_LClient.IsClientServiceStarted == false)
           {
               if (m_LClient.ClientLogMngr.LogWarning == true) 
                   m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.CloseSession() | Calling method while client service not yet started!");
               return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
           }
            if(m_LClient.IsAborting == true)
            {
                if(m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.CloseSession() | Calling method while the system is aborting network operations!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
           if (m_LClient.LobbyMngr.IsConnected == false)
           {
               if (m_LClient.ClientLogMngr.LogWarning == true) 
                   m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.CloseSession() | Calling the method while client is not yet connected to server!");
               return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
           }
           if (m_LClient.GameMngr.IsJoined == false)
           {
               if (m_LClient.ClientLogMngr.LogWarning == true) 
                   m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.CloseSession() | Calling the method while not yet joined to a particular game!");
               return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
           }
            if(IsGameCreator == false)
            {
                if(m_LClient.ClientLogMngr.LogWarning == true) 
                    m_LClient.ClientLogMngr.InsertMessage("W| LobbyClient.SessionMngr.CreatorMngr.CloseSession(...) | Invoking method while not a session creator!");
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            return _Z_CloseSession();
        }

        private EVLETIX.Net.Enum.RequestResult _Z_CloseSession()
        {
            // Sends CLS with zero in both player fields. Local state is reset only after a command
            // 1 reply, so on failure the creator keeps the session.
            if (_Z_CreatorRequest("CLS", 0, 0) == false)
            {
                return EVLETIX.Net.Enum.RequestResult.REQUEST_FAILED_UNABLE_TO_INITIATE;
            }
            // DataReset also clears IsGameCreator, so creator calls fail until a new session is
            // created.
            m_LClient.SessionMngr.DataReset();
            return EVLETIX.Net.Enum.RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER;
        }

        // Asks the server for a creator's action on the session (KIK, BAN, UBN, CLS); answered as SGS is
        private bool _Z_CreatorRequest(string command, UInt32 playerUID, UInt32 playerTicketNo)
        {
            // Example: KickPlayer(9, 2) with tag 7, game 3, session 12 and ticket 5 builds
            // [BEGCKIK|7|3|12|5|9|2|CKIKEND]. BAN and UBN send 0 as the ticket, and CLS sends 0 in
            // both player fields.
            int iTag                                  = m_LClient.SenderMngr.m_Transmitter.GenerateMessageUniqueID();
            string pTmp                               = "[BEGC" + command + "|" + iTag.ToString() + "|" + m_LClient.GameMngr.GAMEUID.ToString() + "|" + m_LClient.SessionMngr.SESSIONUID.ToString() + "|" + m_LClient.SessionMngr.SESSIONTICKETNO + "|" + playerUID.ToString() + "|" + playerTicketNo.ToString() + "|C" + command + "END]";
            Byte[] pByteMsg                           = System.Text.Encoding.UTF8.GetBytes(pTmp.ToCharArray());
            Message           pRcv;
            m_LClient.m_Messenger.ZU000000290  = false;
            pRcv = m_LClient.SendSysMessage("SGS", iTag, pByteMsg);
            m_LClient.m_Messenger.ZU000000290  = true;
            // True only for a non-null reply with command 1; a missing reply and any other command
            // both give false.
            return pRcv != null && pRcv.Command == 1;
        }

        public bool KickPlayer(UInt32 playerUID , UInt32 playerTicketNo)
        {
            // These three calls check only IsGameCreator, skipping the service and connection
            // checks, and return false without logging.
            if (IsGameCreator == false)
            {
                return false;
            }

            return _Z_CreatorRequest("KIK", playerUID, playerTicketNo);
        }

        public bool BanPlayer(UInt32 playerUID)
        {
            if (IsGameCreator == false)
            {
                return false;
            }

            return _Z_CreatorRequest("BAN", playerUID, 0);
        }

        public bool UnBanPlayer(UInt32 playerUID)
        {
            if (IsGameCreator == false)
            {
                return false;
            }

            return _Z_CreatorRequest("UBN", playerUID, 0);
        }



        /// <summary>
        /// Public read-only view of IsGameCreator.
        /// </summary>
        public bool IsCreator
        {
            get { return IsGameCreator; }
        }



        public bool IsAllPlayersReady
        {
            get
            {
                // Non-creators get false, with a warning when warnings are logged.
                if (IsGameCreator == false)
                {
                    if (m_LClient.ClientLogMngr.LogWarning == true) 
                        m_LClient.ClientLogMngr.InsertMessage("W| Client.SessionMngr.CreatorMngr.IsAllPlayersReady() | Invoking method while not a session creator!");
                    return false;
                }
                else {
                    // Visits ARR_PlayerCount entries; with zero players the loop does nothing and
                    // the result is true.
                    for (int i = 0; i < m_LClient.SessionMngr.SessionPlayerMngr.ARR_PlayerCount; i++)
                    {
                        // Any exception while reading an entry, such as a null slot or an index
                        // past the array, counts as a player who is not ready.
                        try {
                            if (m_LClient.SessionMngr.SessionPlayerMngr.ARR_Player[i].READY == false) return false;
                        } catch {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }




    }
}
