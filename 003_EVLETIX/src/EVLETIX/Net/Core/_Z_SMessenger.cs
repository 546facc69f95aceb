/*
 * Turns raw frames received from lobby players into parsed messages, or handles them as control
 * requests. _Z_ProcessMessBlockToMessData first looks up the sender and reads an opt code at byte
 * 4. Tagged control frames are split on pipes and sent, by a three-letter tag, to one handler
 * each. Other frames are decrypted if marked, their four-field header and payload are checked, and
 * the result goes to MessageMngr. Handlers answer a repeated sequence number by resending a stored
 * status; a new one is usually forwarded as a SYSDATA command to the server's MessageMngr. All
 * per-frame state sits in reused instance fields.
 */
using System;
using System.Text;

using System.IO;
using ZCommon;
using EVLETIX.Net;
using EVLETIX;
using EVLETIX.Net.Enum;

using System.Security.Cryptography;


namespace EVLETIX.Net.Core
{
    /// <summary>
    /// One instance belongs to one LobbyServer. It owns a MessageMngr, a single reusable
    /// MessageState and the cipher objects. Per-frame parse results are kept in fields rather than
    /// locals, so each call overwrites the values left by the previous one. Two calls running at
    /// the same time on one instance would share and corrupt that state.
    /// </summary>
    sealed internal class _Z_SMessenger
    {
        /// <summary>
        /// The owning server. Player lookup, the games array, settings, debug logging and the
        /// server-wide MessageMngr used by the control handlers are all reached through it.
        /// </summary>
        LobbyServer m_server;
        /// <summary>
        /// Receives the data messages parsed by this class. It is created in the constructor and
        /// nulled by _Z_CleanUp. After cleanup, both aliases below also return null because they
        /// read this field.
        /// </summary>
        internal MessageMngr MessageMngr;
        internal MessageMngr ZU000000135 { get { return MessageMngr; } }
        internal MessageMngr Reader { get { return MessageMngr; } }
        /// <summary>
        /// Key copied from server settings at construction. The decrypt call in this class passes
        /// m_server.ProcMsgMngr._Z_ASE_KEY as the key, not this field.
        /// </summary>
        internal byte[] _Z_ASE_KEY;

        /// <summary>
        /// Created anew inside each _Z_DecryptBytes branch, then disposed and nulled before that
        /// method returns. Outside that method they are null.
        /// </summary>
        private MemoryStream msEncryption; //RIJN & TDES
        private CryptoStream csEncryption; //RIJN & TDES
        /// <summary>
        /// Built once in _Z_Initialize and reused. Each decrypt only asks them for a new decryptor
        /// with the given key and the IV from server settings.
        /// </summary>
        private Rijndael rijndael; //RIJN
        private TripleDES tripleDES; //TDES

        /// <summary>
        /// The one MessageState shared by every path. Each path calls CleanUp on it before filling
        /// it, then hands the same object to a message manager. The next frame overwrites it in
        /// place.
        /// </summary>
        private MessageState m_message;

        /// <summary>
        /// Reset at the start of every frame. It is set for opt code 200; that frame then takes the
        /// same parsing path as an unencrypted data frame.
        /// </summary>
        bool criticalActionFlag;
        uint m_maxMessageRawSize;
        int m_recvSize;
        int m_recvDataSize;
        uint m_messageCounter;
        int m_parseHeaderIndex;

        /// <summary>
        /// Set for opt code 67 on a frame longer than five bytes. It sends the frame to the tag
        /// dispatcher instead of the header parser, and is reset at the start of every frame.
        /// </summary>
        bool internalMessageFlag;
        string tsz2;
        /// <summary>
        /// Player that sent the current frame, looked up from fromUID on every call. Every handler
        /// reads and updates this player's request counters, state flags and send queue.
        /// </summary>
        SLobbyPlayer m_player;
        /// <summary>
        /// Log label built per frame as LocalUID:PlayerName.
        /// </summary>
        string NameId;

        /// <summary>
        /// Byte 4 of the frame. The encryption and compression levels below are reset to None each
        /// call and are set only for opt codes under 60 other than 48.
        /// </summary>
        byte n1OptCode;
        EVLETIX.Net.Enum.EncryptionType n1EncryptionType;
        EVLETIX.Net.Enum.CompressionType n1CompressionType;

        /// <summary>
        /// End of the usable frame. It starts as dataSize and is replaced by the rebuilt length
        /// after decryption. It bounds the header scan, the trailing counter read and the payload
        /// slice.
        /// </summary>
        int n1endOfMessageIdx; //endofMessage
        /// <summary>
        /// First the index of the fourth pipe, then one past it, so that it marks the first payload
        /// byte.
        /// </summary>
        int n1beginDelimiterIdx;
        int n1DelimiterCtr;
        EVLETIX.Net.Enum.MessageType n1MessageType;
        uint n1MessageCounter;
        int n1MessageSecurity;
        int n1MessageSubType;
        string[] SenderParts;
        uint n1OriginUid;
        int n1OriginType;
        string NIM;
        string[] PayloadParts;
        bool n1HasTags;
        int n1PayloadLength;
        int n1Tags2;
        int n1Tag1;
        int n1PayloadTotalLength;
        string m_line;
        /// <summary>
        /// Pipe-split fields of the frame. For a control frame this is the whole frame, so [0] is
        /// the opening tag and the last element the closing tag. Each handler checks Length before
        /// indexing.
        /// </summary>
        string[] dataParts;
        int n1MultipleTag;
        bool exitflag;
        bool n1IsInternal;
        bool n1IsMultiple;
        bool n1IsProcessed;
        bool n1b;

        int e;
        /// <summary>
        /// Cipher chosen from the digit six bytes before the frame end.
        /// </summary>
        EVLETIX.Net.Enum.EncryptionType n1DecryptionType;
        /// <summary>
        /// Eight-byte scratch block filled with frame bytes 2 to 5, written twice. Its first four
        /// bytes become the tag bytes at both ends of the rebuilt plain frame.
        /// </summary>
        byte[] bh;
        /// <summary>
        /// bbd holds the encrypted body cut from the frame and bd the decrypted bytes. Both are set
        /// to null once copied.
        /// </summary>
        byte[] bbd;
        byte[] bd;


        /// <summary>
        /// Creates the message manager and the reusable MessageState and copies the key. It then
        /// calls _Z_Initialize, which must run before any decrypt because rijndael and tripleDES
        /// start out null.
        /// </summary>
        internal _Z_SMessenger(LobbyServer server)
        {
            m_server = server;
            this.MessageMngr = new MessageMngr(server);
            m_message = new MessageState();
            _Z_ASE_KEY = server.serverSettings.ZU000000565;
            _Z_Initialize();
        }

        /// <summary>Initialize class variables for raw message data processing and encryption engine</summary>
        internal void _Z_Initialize()
        {
            // The algorithm objects are created here once; only decryptors are created per frame.
            this.rijndael = this.rijndael = System.Security.Cryptography.Rijndael.Create();
            this.tripleDES = System.Security.Cryptography.TripleDES.Create();
            bh = new byte[8];
        }


        /// <summary>
        /// Releases and nulls the message manager and the MessageState. A frame processed after
        /// this would dereference the null m_message, so this must follow the last frame. A second
        /// call skips both blocks because each one checks for null first.
        /// </summary>
        internal void _Z_CleanUp()
        {
            if (this.MessageMngr != null)
            {
                MessageMngr._Z_CleanUp();
                this.MessageMngr = null;
            }

            if (m_message != null)
            {
                m_message.CleanUp();
                m_message = null;
            }

            if (m_server._Z_General.DoDebug)
            {
                m_server._Z_General.InsertMessage("M| Message Manager | Successfully disposed, shutdown and terminated.");
            }
        }


        #region _Z_ProcessMessBlockToMessData
        /// <summary>
        /// Handles one received frame of dataSize bytes from player fromUID. The caller must pass
        /// at least five bytes, because byte 4 is read before any length check. A frame that fails
        /// a check is dropped and usually reported to _Z_IsReachPlayerGarbageFailsLimit. Frames
        /// from unknown or disposed players, and frames whose decryption yields nothing, are
        /// dropped without that report.
        /// </summary>
        internal void _Z_ProcessMessBlockToMessData(byte[] bData, int dataSize, uint fromUID)
        {
            // Clear the per-frame flags and levels so nothing from the previous frame carries
            // over.
            criticalActionFlag = false;
            internalMessageFlag = false;

            n1endOfMessageIdx = dataSize;

            n1EncryptionType = EVLETIX.Net.Enum.EncryptionType.None;
            n1CompressionType = EVLETIX.Net.Enum.CompressionType.None;

            m_player = m_server._Z_Lobby.LobbyPlayers._Z_SGetPlayer(fromUID);

            // A missing player, or one whose connector is disposed, is treated as disconnected.
            // The frame is dropped without counting as garbage.
            if ((m_player == null) || (m_player.PlayerConnectorClient.IsDisposedFlag))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Ignoring message from disconnected player | PUID = " + fromUID.ToString());
                return;
            }

            //save timestamp
            m_player.PlayerConnectorClient.LastMsgSt = System.Environment.TickCount;
            // Built once here and reused by every log line below and in the handlers.
            NameId = m_player.PlayerConnectorClient.LocalUID.ToString() + ":" + m_player.PlayerConnectorClient.PlayerName;
            n1b = false;

            //get n1OptCode
            n1OptCode = bData[4];
            // Opt code routing. 200 marks a critical frame and 48 a plain one; both go to the
            // parser below without decryption. 67 on a frame longer than five bytes is a tagged
            // control frame. Any other value under 60 is mapped to encryption and compression
            // levels, and everything else is garbage. For example, 67 on a five-byte frame misses
            // the 67 branch, is not 48 and is not under 60, so it is rejected.
            if (n1OptCode == 200) // internal communication - critical message
            {
                criticalActionFlag = true;
            }
            else if ((n1OptCode == 67) && (dataSize > 5)) //internal  archaic communication - critical message
            {
                internalMessageFlag = true;
            }
            else if (n1OptCode != 48) //"0"
            {
                if (n1OptCode < 60)
                {
                    // Only the encryption level is used below. A level of None sends the frame
                    // straight to the plain parser.
                    NetHelper.GetOptCodeEncryptionLevel(n1OptCode, out n1EncryptionType, out n1CompressionType);
                }
                else
                {
                    //unknown statement
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("Message processing | Unknown packet type | " + n1OptCode.ToString() + " | Player = " + NameId);
                    // Counted toward the player's garbage limit, then dropped.
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }
            }

            if (internalMessageFlag)
            {
                // A control frame must be at least 17 bytes long. Bytes 4 to 7 must also equal the
                // four bytes that start eight from the end. For example, a frame opening with
                // [BEGCPIN and closing with CPINEND] has CPIN at both places and passes.
                if (!((n1endOfMessageIdx >= 17)
                    && (bData[4] == bData[n1endOfMessageIdx - 8])
                    && (bData[5] == bData[n1endOfMessageIdx - 7])
                    && (bData[6] == bData[n1endOfMessageIdx - 6])
                    && (bData[7] == bData[n1endOfMessageIdx - 5])))
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Internal message processing | GARBAGE | Mismatch internal message block | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }

                // The whole frame is decoded and split on pipes. The tag is characters 5 to 7 of
                // the first field, so [BEGCPIN gives PIN.
                m_line = Encoding.UTF8.GetString(bData, 0, n1endOfMessageIdx);
                dataParts = m_line.Split('|');
                tsz2 = dataParts[0].Substring(5, 3);
                // Each known tag calls its handler and returns. The handlers read dataParts,
                // m_player, NameId and tsz2 as set above, so none of them can be called on its
                // own. An unknown tag counts as garbage.
                switch (tsz2)
                {
                    case "PIN":
                        _Z_CriticalAction_CPIN();
                        return;

                    case "PON":
                        _Z_CriticalAction_CPON();
                        return;

                    case "CON":
                        _Z_CriticalAction_CCON();
                        return;

                    case "LOG":
                        _Z_CriticalAction_CLOG();
                        return;

                    case "DIS":
                        _Z_CriticalAction_CDIS();
                        return;

                    case "JOG":
                        _Z_CA_GAMEMNGR_Join_Request_JOG();
                        return;

                    case "LFG":
                        _Z_CA_GAMEMNGR_Leave_Request_LFG();
                        return;

                    case "CNS":
                        _Z_CA_SESSIONMNGR_CreateNewSession();
                        return;

                    case "SGS":
                        _Z_CA_SESSIONMNGR_StartGameSession();
                        return;

                    // These four tags share one handler, which reads tsz2 to choose the action.
                    case "KIK":
                    case "BAN":
                    case "UBN":
                    case "CLS":
                        _Z_CA_SESSIONMNGR_CreatorRequest();
                        return;

                    case "JOS":
                        _Z_CA_GAMESESSION_Join_Request_JOS();
                        return;

                    case "LFS":
                        _Z_CA_GAMESESSION_Leave_Request_LFS();
                        return;

                    case "RTP":
                        _Z_CA_GAMESESSION_ReadyToPlay_RTP();
                        return;

                    case "RLU":
                        _Z_CriticalAction_CRLU();
                        return;

                    case "KAD":
                        _Z_CriticalAction_CKAD();
                        return;

                    case "OKA":
                        _Z_CriticalAction_COKA();
                        return;

                    default:
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| Internal message processing | GARBAGE | Unknown internal message type | Player = " + NameId);
                        m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                        return;
                }
            }

            // An encrypted frame must carry CHAR_E at byte 1 and seven bytes before the end. A
            // frame marked for encryption that lacks either marker goes on to the plain parser
            // unchanged.
            if (n1EncryptionType != EVLETIX.Net.Enum.EncryptionType.None)
            {
                if ((bData[1] == ByteMarker.CHAR_E) && (bData[n1endOfMessageIdx - 7] == ByteMarker.CHAR_E))
                {
                    // Copies frame bytes 2 to 5 twice. Only bh[0] to bh[3] are used again, as the
                    // four tag bytes at both ends of the rebuilt frame.
                    bh[0] = bData[2];
                    bh[1] = bData[3];
                    bh[2] = bData[4];
                    bh[3] = bData[5];
                    bh[4] = bData[2];
                    bh[5] = bData[3];
                    bh[6] = bData[4];
                    bh[7] = bData[5];

                    // The encrypted body is everything between the first seven bytes and the last
                    // seven. For example, a 40-byte frame gives a 26-byte body copied from bytes 7
                    // to 32.
                    bbd = new byte[n1endOfMessageIdx - 7 - 7];
                    Buffer.BlockCopy(bData, 7, bbd, 0, bbd.Length);

                    // One character six bytes before the end selects the cipher: 1 ASE, 2 RSA, 3
                    // RIJNDAEL, 4 TDSE, 5 SHA512. A digit that fails to parse or falls outside 1
                    // to 5 keeps ASE.
                    e = CommonHelper.StrToInt(Encoding.UTF8.GetString(bData, n1endOfMessageIdx - 6, 1));
                    n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.ASE;

                    switch (e)
                    {
                        case 1:
                            n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.ASE;
                            break;
                        case 2:
                            n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.RSA;
                            break;
                        case 3:
                            n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.RIJNDAEL;
                            break;
                        case 4:
                            n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.TDSE;
                            break;
                        case 5:
                            n1DecryptionType = EVLETIX.Net.Enum.EncryptionType.SHA512;
                            break;
                    }

                    bd = null;
                    // The length passed on is the body length; _Z_DecryptBytes writes exactly that
                    // many bytes into the decryptor.
                    n1endOfMessageIdx = bbd.Length;
                    // Only the RIJNDAEL and TDSE types give a result. For any other type bd comes
                    // back null.
                    _Z_DecryptBytes(ref bbd, ref n1endOfMessageIdx, ref bh, ref m_server.ProcMsgMngr._Z_ASE_KEY, out bd, ref n1DecryptionType);
                    bbd = null;
                    // A null result comes from an unhandled cipher type or a decryption that
                    // threw. The frame is dropped without a garbage report.
                    if (bd == null)
                    {
                        return;
                    }
                    bData = null;
                    // Rebuilds a plain frame around the decrypted bytes: '[', the four tag bytes,
                    // a pipe, the payload, a pipe, the same four tag bytes, then ']'. For example,
                    // 20 decrypted bytes give a 32-byte frame. The payload sits at bytes 6 to 25,
                    // the closing pipe at 26, the tag bytes at 27 to 30 and ']' at 31.
                    bData = new byte[6 + bd.Length + 6];
                    int _beginEndIndex = bData.Length;
                    int byteDelimCtr = 0;
                    int byteCurPos = 6;
                    bData[0] = ByteMarker.OPEN_BRACKET;
                    bData[1] = bh[0];
                    bData[2] = bh[1];
                    bData[3] = bh[2];
                    bData[4] = bh[3];
                    bData[5] = ByteMarker.PIPE;
                    for (int i = 0; i < bd.Length; i++)
                    {
                        bData[byteCurPos] = bd[i];
                        byteCurPos++;
                        if (bData[byteCurPos] == ByteMarker.PIPE)
                            byteDelimCtr++;
                    }

                    bData[_beginEndIndex - 6] = ByteMarker.PIPE;
                    bData[_beginEndIndex - 5] = bh[0];
                    bData[_beginEndIndex - 4] = bh[1];
                    bData[_beginEndIndex - 3] = bh[2];
                    bData[_beginEndIndex - 2] = bh[3];
                    bData[_beginEndIndex - 1] = ByteMarker.CLOSE_BRACKET;
                    // From here on the parser works on the rebuilt length, not the original
                    // dataSize.
                    n1endOfMessageIdx = _beginEndIndex;
                    bd = null;
                }
            }

            // Scans for the fourth pipe. The header is everything up to and including it, and the
            // payload starts right after it.
            n1DelimiterCtr = 0;
            n1beginDelimiterIdx = 0;
            for (int j = 0; j < n1endOfMessageIdx; j++)
            {
                if (bData[j] == ByteMarker.PIPE) n1DelimiterCtr++;
                if (n1DelimiterCtr == 4)
                {
                    n1beginDelimiterIdx = j;
                    break;
                }
            }

            // Fewer than four pipes means the header is incomplete, so the frame is counted as
            // garbage and no message is produced.
            if (n1DelimiterCtr < 4)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W|Message processing| GARBAGE DATA | Invalid delimiters count | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
            }
            else if (n1beginDelimiterIdx == 0)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message data parameters | Player = " + fromUID.ToString());
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
            }
            else
            {
                // Moving one past the pipe makes the index the first payload byte. The header
                // string then ends with that pipe, so splitting it leaves an empty fifth field
                // after prefix, marker, sender and payload descriptor.
                n1beginDelimiterIdx = n1beginDelimiterIdx + 1;
                m_line = Encoding.UTF8.GetString(bData, 0, n1beginDelimiterIdx);
                dataParts = m_line.Split('|');

                int n1TypeNo = 0;
                string tsz;
                int n1EndCounter;
                n1b = false;
                // The while(true) loop runs once and stops at the first failed parse. The marker
                // field is read by position: a type digit, a four-digit counter, a security digit,
                // a subtype digit and a multiple-tag digit. For example, 31234500 gives type 3,
                // counter 1234, security 5, subtype 0 and multiple tag 0.
                while (true)
                {
                    n1TypeNo = CommonHelper.StrToInt(dataParts[1].Substring(0, 1), out n1b);
                    if (n1b) break;

                    n1MessageCounter = CommonHelper.StrToUInt(dataParts[1].Substring(1, 4), out n1b);
                    if (n1b) break;

                    n1MessageSecurity = CommonHelper.StrToInt(dataParts[1].Substring(5, 1), out n1b);
                    if (n1b) break;

                    n1MessageSubType = CommonHelper.StrToInt(dataParts[1].Substring(6, 1), out n1b);
                    if (n1b) break;

                    n1MultipleTag = CommonHelper.StrToInt(dataParts[1].Substring(7, 1), out n1b);
                    if (n1b) break;

                    break;
                }

                // Any digit that fails to parse, or a type above 9, counts as garbage.
                if (n1b)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse message marker | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }
                else if (n1TypeNo > 9)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message type | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }


                #region MessageType
                // Digits 0 to 8 map to message types. A 9 passes the check above but stays UNKNOWN
                // and is rejected just below.
                n1MessageType = EVLETIX.Net.Enum.MessageType.UNKNOWN;
                switch (n1TypeNo)
                {
                    case 0:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                        break;
                    case 1:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.OBJDATA;
                        break;
                    case 2:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.CMETADATA;
                        break;
                    case 3:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.TEXTDATA;
                        break;
                    case 4:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.BYTESDATA;
                        break;
                    case 5:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.BMETADATA;
                        break;
                    case 6:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.VOICEDATA;
                        break;
                    case 7:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.LIVEENTITY;
                        break;
                    case 8:
                        n1MessageType = EVLETIX.Net.Enum.MessageType.CRITICAL;
                        break;
                }
                #endregion

                if (n1MessageType == EVLETIX.Net.Enum.MessageType.UNKNOWN)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message type");
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }

                n1b = false;
                // The trailing counter is the four characters starting eight bytes before the end.
                // It must parse and equal the counter from the header marker, otherwise the frame
                // is garbage.
                tsz = Encoding.UTF8.GetString(bData, n1endOfMessageIdx - 8, 4);
                n1EndCounter = CommonHelper.StrToInt(tsz, out n1b);

                if (n1b)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse end message ctr | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }
                else if (n1MessageCounter != n1EndCounter)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Message counter mismatch | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }


                if (n1MessageSubType == 0)
                    n1IsMultiple = true;
                else
                    n1IsMultiple = false;

                SenderParts = null;
                // The sender field must split into exactly three colon-separated parts: uid, type
                // and tag. The uid and type must parse as numbers, and the tag is kept as text.
                SenderParts = dataParts[2].Split(':');

                n1b = false;
                if (SenderParts.Length == 3)
                {
                    while (true)
                    {
                        n1OriginUid = CommonHelper.StrToUInt(SenderParts[0], out n1b);
                        if (n1b) break;

                        n1OriginType = CommonHelper.StrToInt(SenderParts[1], out n1b);
                        if (n1b) break;

                        NIM = SenderParts[2];
                        break;
                    }
                }
                else
                    n1b = true;

                if (n1b)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse UID's marker | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }

                PayloadParts = null;
                // The payload field is either one number, the declared length, or four numbers:
                // length, raw size, text size and total. Any other part count is garbage.
                PayloadParts = dataParts[3].Split(':');

                n1b = false;
                // With one part there are no tags, raw size 0, text size 1, and the total equals
                // the declared length. A failed parse sets n1b, which rejects the frame below.
                if (PayloadParts.Length == 1)
                {
                    n1HasTags = false;
                    n1PayloadLength = CommonHelper.StrToInt(PayloadParts[0], out n1b);
                    n1Tags2 = 0;
                    n1Tag1 = 1;
                    n1PayloadTotalLength = n1PayloadLength;
                }
                else if (PayloadParts.Length == 4)
                {
                    n1HasTags = true;
                    while (true)
                    {
                        n1PayloadLength = CommonHelper.StrToInt(PayloadParts[0], out n1b);
                        if (n1b) break;

                        n1Tags2 = CommonHelper.StrToInt(PayloadParts[1], out n1b);
                        if (n1b) break;

                        n1Tag1 = CommonHelper.StrToInt(PayloadParts[2], out n1b);
                        if (n1b) break;

                        n1PayloadTotalLength = CommonHelper.StrToInt(PayloadParts[3], out n1b);
                        if (n1b) break;

                        break;
                    }
                }
                else
                    n1b = true;

                if (n1b)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse payload marker | Player = " + NameId);
                    m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                    return;
                }

                // Reset the shared MessageState, then copy the parsed header into it. IsMultiple
                // comes from the multiple-tag digit, not from the subtype.
                m_message.CleanUp();
                m_message.MessageType = n1MessageType;
                m_message.MessageCounter = n1MessageCounter;
                m_message.MessageSecurity = n1MessageSecurity;
                m_message.WholeDataPart = n1Tags2;
                m_message.MessageSubType = n1MessageSubType;
                m_message.IsMultiple = n1MultipleTag == 1;
                m_message.OriginUID = n1OriginUid;
                m_message.MessageSubTypeCMD = n1OriginType;
                m_message.OriginatorTag = NIM;

                // Origin UID 0 names the sending player. Any other UID is looked up in the lobby,
                // and Disconnected is used when it is not found.
                if (n1OriginUid == 0)
                {
                    m_message.Originator = m_player.PlayerConnectorClient.PlayerName;
                }
                else
                {
                    int _PlayerIdx = -1;
                    m_message.OriginUID = n1OriginUid;
                    if (m_server.LobbyMngr.GetPlayerIndex(n1OriginUid, out _PlayerIdx))
                        m_message.Originator = m_server.LobbyMngr.GetPlayer(_PlayerIdx).PlayerName;
                    else
                        m_message.Originator = "Disconnected";
                }

                // The payload numbers map as follows: RawDataSize takes the second number,
                // RawDataSizeDelivered the first, TextDataSize the third and TextDataSizeDelivered
                // the fourth.
                m_message.RawDataPayloadOnlyUpgraded = n1HasTags;
                m_message.RawDataSize = n1Tags2;
                m_message.RawDataSizeDelivered = n1PayloadLength;
                m_message.TextDataSize = n1Tag1;
                m_message.TextDataSizeDelivered = n1PayloadTotalLength;

                // The payload runs from the first byte after the header to eight bytes before the
                // end. For metadata and text, the declared length is compared with the decoded
                // character count, not the byte count. Multi-byte UTF-8 text therefore matches
                // only if the sender counted characters.
                if (m_message.MessageType == EVLETIX.Net.Enum.MessageType.CMETADATA)
                {
                    m_message.MetaDataString = Encoding.UTF8.GetString(bData, n1beginDelimiterIdx, n1endOfMessageIdx - n1beginDelimiterIdx - 8);
                    if (n1PayloadLength != m_message.MetaDataString.Length)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!| Player = " + m_message.OriginUID + ":" + m_message.OriginPort);
                        m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                        return;
                    }
                }
                else if (m_message.MessageType == EVLETIX.Net.Enum.MessageType.TEXTDATA)
                {
                    m_message.TextDataString = Encoding.UTF8.GetString(bData, n1beginDelimiterIdx, n1endOfMessageIdx - n1beginDelimiterIdx - 8);
                    if (n1PayloadLength != m_message.TextDataString.Length)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!| Player = " + m_message.OriginUID + ":" + m_message.OriginPort);
                        m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                        return;
                    }
                }
                else if ((m_message.MessageType == EVLETIX.Net.Enum.MessageType.BYTESDATA) || (m_message.MessageType == EVLETIX.Net.Enum.MessageType.OBJDATA) || (m_message.MessageType == EVLETIX.Net.Enum.MessageType.VOICEDATA))
                {
                    // Binary types check the byte count, then copy the payload. For example, a
                    // 60-byte frame whose payload starts at 30 gives 22 bytes, so the header must
                    // declare 22. Other message types carry no payload into the MessageState.
                    m_message.RawByteDataBuffer = new byte[n1endOfMessageIdx - n1beginDelimiterIdx - 8];
                    if (n1PayloadLength != m_message.RawByteDataBuffer.Length)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!| Player = " + m_message.OriginUID + ":" + m_message.OriginPort);
                        m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                        return;
                    }
                    Buffer.BlockCopy(bData, n1beginDelimiterIdx, m_message.RawByteDataBuffer, 0, m_message.RawByteDataBuffer.Length);
                }

                // Parsed data frames go to this instance's MessageMngr, while the control handlers
                // below forward to m_server.MessageMngr.
                MessageMngr._Z_ProcessMessage(m_message);
            }
        }
        #endregion

        #region CPIN
        /// <summary>
        /// Ping with four fields. It queues the shared PongMsg. Like every enqueue in this class,
        /// it holds SyncSendBuffer, the lock object paired with SendBuffer.
        /// </summary>
        private void _Z_CriticalAction_CPIN()
        {
            if (dataParts.Length != 4)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing| PING | GARBAGE | Invalid length to server PING! | " + m_player.PlayerUID + ":" + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int ind1; int.TryParse(dataParts[2], out ind1);

            lock (m_player.SyncSendBuffer)
            {
                m_player.SendBuffer.Enqueue(NetHelper.PongMsg);
            }
        }
        #endregion

        #region CPON
        /// <summary>
        /// Pong with four fields. It records the receive time in ticks and clears IsWaitingPong; no
        /// other field is checked.
        /// </summary>
        private void _Z_CriticalAction_CPON()
        {
            if (dataParts.Length != 4)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing| PONG | GARBAGE | Invalid length to server PONG! | " + m_player.PlayerUID + ":" + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
            else
            {
                m_player.LastPongReceivedSt = System.Environment.TickCount;

                m_player.IsWaitingPong = false;
            }
        }
        #endregion

        #region CCON
        /// <summary>
        /// Connection request with five fields: tag, sequence, application ID, local port and
        /// closing tag. It replies with the sequence and the player's LocalUID.
        /// </summary>
        private void _Z_CriticalAction_CCON()
        {
            bool isErr = false;

            if (dataParts.Length != 5)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CON | GARBAGE | Invalid length to parse player connection request!");
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            // A player with no LocalUID yet gets no reply and no garbage count.
            if (m_player.PlayerConnectorClient.LocalUID == 0)
                return;

            // Sequences below 1001 are rejected here and in most of the handlers below.
            int rno1 = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || rno1 < 1001)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CON | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // The application ID and its string form are set only when still null, so later
            // requests cannot change them.
            if (m_player.PlayerConnector.Native_Application_ID == null)
            {
                m_player.PlayerConnector.Native_Application_ID = dataParts[2];
            }

            if (m_player.PlayerConnector.Native_Application_UIDStr == null)
            {
                m_player.PlayerConnector.Native_Application_UIDStr = m_player.PlayerConnector.Native_Application_ID_UInt.ToString();
            }

            int _UDPPort = CommonHelper.StrToInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CON | GARBAGE | Unable to parse player local port no. | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // The port is stored only while LocalPort is 0, so the first accepted value stays.
            if (m_player.PlayerConnector.LocalPort == 0)
            {
                m_player.PlayerConnector.LocalPort = _UDPPort;
            }

            // The reply echoes the client's sequence, so a resent request gets a matching answer.
            string line = "[BEGCCON|" + rno1.ToString() + "|" + m_player.PlayerConnectorClient.LocalUID.ToString() + "|CCONEND]";
            byte[] CCONMsg = Encoding.UTF8.GetBytes(line.ToCharArray());

            lock (m_player.SyncSendBuffer)
            {
                m_player.SendBuffer.Enqueue(CCONMsg);
            }
        }
        #endregion

        #region CLOG
        /// <summary>
        /// Login with five fields: tag, sequence, player name, rights in hex and closing tag.
        /// </summary>
        private void _Z_CriticalAction_CLOG()
        {
            if (dataParts.Length != 5)
            {
                if (m_server._Z_General.DoDebug)
                {
                    m_server._Z_General.InsertMessage("W| Message processing | LOG | GARBAGE | Invalid length to parse login data!");
                }
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            bool isErr = false;
            int rno2 = CommonHelper.StrToInt(dataParts[1], out isErr);
            // A bad sequence here returns without a garbage count, unlike the bad field count
            // above.
            if (isErr || rno2 < 1001)
            {
                if (m_server._Z_General.DoDebug)
                {
                    m_server._Z_General.InsertMessage("W| Message processing | LOG | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                }
                return;
            }

            // A repeat of the last login sequence only resends the reply, with the current retry
            // count and server name. A new sequence records itself, resets the retry count, stores
            // name and rights, and forwards command 3.
            if (m_player.OnLoginReq == rno2)
            {
                string line = "[BEGCLOG|" + rno2.ToString() + "|" + m_player.LogRetriesCounter.ToString() + "|" + m_server.ServerName + "|CLOGEND]";
                byte[] CLOGMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CLOGMsg);
                }
            }
            else
            {
                m_player.OnLoginReq = rno2;
                m_player.LogRetriesCounter = 0;

                m_player.PlayerConnectorClient.PlayerName = dataParts[2];
                m_player.PlayerConnectorClient.AccountRightsHex = dataParts[3];

                m_message.CleanUp();
                m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                m_message.MessageSubTypeCMD = 3;
                m_message.OriginUID = 0;
                m_message.Originator = "System";

                m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
                m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
                m_message.SubTypeCMD3.RightsHex = m_player.PlayerConnectorClient.AccountRightsHex;
                m_message.SubTypeCMD3.Datas = new string[1];
                // The rights string is sent both in RightsHex and as the only entry in Datas.
                m_message.SubTypeCMD3.Datas[0] = m_player.PlayerConnectorClient.AccountRightsHex;

                m_server.MessageMngr._Z_ProcessMessage(m_message);
            }
        }
        #endregion

        #region CDIS
        /// <summary>
        /// Disconnect request with three fields: tag, sequence and closing tag.
        /// </summary>
        private void _Z_CriticalAction_CDIS()
        {
            bool isErr = false;
            if (dataParts.Length != 3)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | DIS | GARBAGE | Invalid length for parsing | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
            int rno3 = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || rno3 < 1001)
            {
                if (m_server._Z_General.DoDebug)
                {
                    m_server._Z_General.InsertMessage("W| Message processing | DIS | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                }
                return;
            }

            // The reply goes out before the duplicate check, so every valid request is
            // acknowledged. Only a new sequence resets ExitRequestCounter and forwards command 6.
            string line = "[BEGCDIS|" + rno3.ToString() + "|CDISEND]";
            byte[] CDISMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
            lock (m_player.SyncSendBuffer)
            {
                m_player.SendBuffer.Enqueue(CDISMsg);
            }

            if (m_player.OnDscReq == rno3)
            {
                return;
            }

            m_player.OnDscReq = rno3;
            m_player.ExitRequestCounter = 0;

            m_message.CleanUp();
            m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
            m_message.MessageSubTypeCMD = 6;
            m_message.OriginUID = 0;
            m_message.Originator = "System";

            m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
            m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;

            m_server.MessageMngr._Z_ProcessMessage(m_message);
        }
        #endregion

        #region CA_GAMEMNGR_Join_Request_JOG //JOG
        /// <summary>
        /// Game join request with four fields: tag, sequence, game UID and closing tag.
        /// </summary>
        private void _Z_CA_GAMEMNGR_Join_Request_JOG()
        {
            bool isErr = false;
            if (dataParts.Length != 4)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOG | GARBAGE | Invalid message length | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Seqno = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || __Seqno < 1001)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOG | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                return;
            }

            uint __UID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOG | GARBAGE | Unable to parse game UID | Player = " + NameId);
                return;
            }

            // For a repeated sequence, nothing is sent while TempGameTicketNo is 0, meaning still
            // pending. Otherwise the stored ticket and retry count are resent.
            if (m_player.OnGameJoinReq == __Seqno)
            {
                if (m_player.TempGameTicketNo == 0)
                    return;

                string line = "[BEGCJOG|" + __Seqno.ToString() + "|" + m_player.TempGameTicketNo.ToString() + "|" + m_player.SendGameJoinRetriesCtr.ToString() + "|CJOGEND]";
                byte[] CJOGMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CJOGMsg);
                }
            }
            else
            {
                bool notfound1 = true;

                //search the game
                if (m_server.GAMES != null)
                {
                    for (int i = 0; i < m_server.GAMES.Length; i++)
                    {
                        if ((m_server.GAMES[i] != null) && (m_server.GAMES[i].GameUID == __UID))
                        {
                            notfound1 = false;
                            break;
                        }
                    }
                }

                // Unknown game: status 2 is stored and sent at once, so a retry with the same
                // sequence gets 2 again.
                if (notfound1)
                {
                    m_player.OnGameJoinReq = __Seqno;
                    m_player.TempGameTicketNo = 2;

                    string line = "[BEGCJOG|" + __Seqno.ToString() + "|2|" + m_player.SendGameJoinRetriesCtr.ToString() + "|CJOGEND]";
                    byte[] CJOGMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(CJOGMsg);
                    }

                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| Internal message processing | JOG | GARBAGE | Received invalid game UID or no games available | Player = " + NameId);
                }
                else
                {
                    //new request
                    m_player.OnGameJoinReq = __Seqno;
                    m_player.TempGameTicketNo = 0;

                    // SendGameJoinRetriesCtr cycles through 1 to 99, with 1 following 99. The new
                    // value is forwarded as GameTag and appears in later resends.
                    m_player.SendGameJoinRetriesCtr = m_player.SendGameJoinRetriesCtr + 1;
                    if (m_player.SendGameJoinRetriesCtr > 99)
                    {
                        m_player.SendGameJoinRetriesCtr = 1;
                    }

                    m_message.CleanUp();
                    m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                    m_message.MessageSubTypeCMD = 31;
                    m_message.OriginUID = 0;
                    m_message.Originator = "System";

                    m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
                    m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
                    m_message.SubTypeCMD3.GameUID = __UID;
                    m_message.SubTypeCMD3.GameTag = m_player.SendGameJoinRetriesCtr;

                    m_server.MessageMngr._Z_ProcessMessage(m_message);
                }
            }
        }
        #endregion

        #region CA_GAMEMNGR_Leave_Request_LFG //LFG
        /// <summary>
        /// Game leave request with five fields: tag, sequence, game UID, ticket and closing tag.
        /// </summary>
        private void _Z_CA_GAMEMNGR_Leave_Request_LFG()
        {
            bool isErr = false;
            if (dataParts.Length != 5)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFG | GARBAGE | Invalid length for parsing | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int rno5 = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || rno5 < 1001)
            {
                if (m_server._Z_General.DoDebug)
                {
                    m_server._Z_General.InsertMessage("W| Message processing | LFG | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                }
                return;
            }

            uint __UID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFG | GARBAGE | Unable to parse game UID | Player = " + NameId);
                return;
            }

            uint __TicketNo = CommonHelper.StrToUInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFG | GARBAGE | Unable to parse game ticket no | Player = " + NameId);
                return;
            }

            // A repeat of the last leave sequence resends the stored exit ticket, or stays silent
            // while it is 0. A new sequence resets the ticket to 0 and forwards command 34 with
            // the frame's ticket as GameTag.
            if (m_player.OnGameLeaveReq == rno5)
            {
                if (m_player.TempGameExitTicketNo == 0)
                {
                    return;
                }

                string line = "[BEGCLFG|" + rno5.ToString() + "|" + m_player.TempGameExitTicketNo.ToString() + "|CLFGGEND]";
                byte[] CLFGMsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CLFGMsg);
                }
            }
            else
            {
                m_player.OnGameLeaveReq = rno5;
                m_player.TempGameExitTicketNo = 0;

                m_message.CleanUp();
                m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                m_message.MessageSubTypeCMD = 34;
                m_message.OriginUID = 0;
                m_message.Originator = "System";

                m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
                m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
                m_message.SubTypeCMD3.GameUID = __UID;
                m_message.SubTypeCMD3.GameTag = __TicketNo;

                m_server.MessageMngr._Z_ProcessMessage(m_message);
            }
        }
        #endregion

        #region CKAD
        /// <summary>
        /// Keep-alive acknowledgement with three fields. C and S are accepted and nothing else
        /// happens; any other value counts as garbage.
        /// </summary>
        private void _Z_CriticalAction_CKAD()
        {
            //CKAD|S or CKAD|C
            if (dataParts.Length != 3)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | GARBAGE | Invalid length keep alive data! | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            if (dataParts[1] == "C")
            {
                //ack from player client
                return;
            }
            else if (dataParts[1] == "S")
            {
                //ignore this -- this is ack from the server!!
                return;
            }
            else
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | KAD | GARBAGE | Invalid optcode found!");

                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
        }
        #endregion

        #region COKA
        /// <summary>
        /// Only validates the frame: it needs three fields and an all-numeric second field. A valid
        /// frame triggers no further action.
        /// </summary>
        private void _Z_CriticalAction_COKA()
        {
            //COKA|XXXXXX
            if (dataParts.Length != 3)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | GARBAGE | Invalid length to stop acking! | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
            if (!CommonHelper.StrIsAllNumeric(ref dataParts[1]))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | GARBAGE | Invalid length to stop acking! | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
        }
        #endregion

        #region CRLU
        /// <summary>
        /// Turns one of five list auto-updates on or off. The six fields are tag, sequence, UID,
        /// scheme 1 to 5, activation 0 or 1, and closing tag. The scheme decides which
        /// _Z_RluSetting flag changes and which list is cleared. Most paths end by forwarding
        /// SYSDATA with the command held in msgcat1 and tags from __uid1 to __uid4.
        /// </summary>
        private void _Z_CriticalAction_CRLU()
        {
            // These stay 0 unless a scheme sets them; at the end they become GameUID, SessionUID,
            // SessionTag and GameTag.
            uint __uid1 = 0;
            uint __uid2 = 0;
            uint __uid3 = 0;
            uint __uid4 = 0;

            if (dataParts.Length != 6)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | RLU | GARBAGE | Invalid message length | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            bool b1 = false;


            // No 1001 floor applies to the sequence in this handler.
            int __Mseq = CommonHelper.StrToInt(dataParts[1], out b1);
            if (b1)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | RLU | GARBAGE | Unable to parse message sequencer | Player = " + NameId);

                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            uint __UID = CommonHelper.StrToUInt(dataParts[2], out b1);
            if (b1)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | RLU | INVALID | Unable to parse UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            int __SchemeSet = CommonHelper.StrToInt(dataParts[3], out b1);
            if (b1 || __SchemeSet < 1 || __SchemeSet > 5)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | RLU | INVALID | Unable to parse scheme set | S =" + __SchemeSet.ToString() + " | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            int __Activation = CommonHelper.StrToInt(dataParts[4], out b1);
            if (b1 || __Activation < 0 || __Activation > 1)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | RLU | INVALID | Unable to parse playerlist setting | S =" + __SchemeSet.ToString() + " | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            string line = "";
            byte[] outmsg = null;
            int msgcat1 = 0;

            // Scheme 1: lobby player list. A repeated sequence resends RluOnReqStateCtr. A new one
            // is recorded before any state change.
            if (__SchemeSet == 1) //Set lobby player autoupdate
            {
                if (m_player.TempRluActionReqNo == __Mseq)
                {
                    line = "[BEGCRLU|" + __Mseq.ToString() + "|" + m_player.RluOnReqStateCtr.ToString() + "|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }

                m_player.TempRluActionReqNo = __Mseq;

                if (__Activation == 1)
                {
                    // Asking for a state that is already set only resets RluOnReqStateCtr to 1 and
                    // returns, with no forward.
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluPlayerList)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling lobby player list auto update, while already enable | Player = " + NameId);

                        m_player.RluOnReqStateCtr = 1;
                        return;
                    }

                    // Enabling sets the flag, clears LobbyRluList and sends the full lobby player
                    // list, then forwards command 8. Disabling clears the same list and forwards
                    // 9.
                    m_player.PlayerConnectorClient._Z_RluSetting.RluPlayerList = true;
                    m_player.LobbyRluList.Clear();
                    m_player.RluOnReqStateCtr = 1;

                    m_server.LobbyMngr._Z_SendPlayerListTo(m_player.PlayerConnectorClient.PlayerUID);

                    msgcat1 = 8;
                }
                else
                {
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluPlayerList == false)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Disabling lobby player list auto update, while already disabled | Player = " + NameId);

                        m_player.RluOnReqStateCtr = 1;
                        return;
                    }

                    m_player.PlayerConnectorClient._Z_RluSetting.RluPlayerList = false;
                    m_player.LobbyRluList.Clear();
                    m_player.RluOnReqStateCtr = 1;

                    msgcat1 = 9;
                }
            }
            else if (__SchemeSet == 2)//Set game or game-session player autoupdate
            {
                // Scheme 2: game player list. The UID names a game, and __uid4 carries the
                // player's game ticket. This scheme has no repeated-sequence check, so each
                // request repeats the work and the reply.
                __uid1 = __UID;
                __uid4 = m_player.PlayerConnectorClient.GameTicketNo;

                SGame _Game = null;

                int _Idx = 0;
                // Scan GAMES for the UID, skipping null slots. The catch around the null test also
                // skips a slot whose read throws.
                while (_Idx < m_server.GAMES.Length)
                {
                    try
                    {
                        if (m_server.GAMES[_Idx] == null)
                        {
                            _Idx = _Idx + 1;
                            continue;
                        }
                    }
                    catch
                    {
                        _Idx = _Idx + 1;
                        continue;
                    }

                    if (m_server.GAMES[_Idx].GameUID == __uid1)
                    {
                        _Game = m_server.GAMES[_Idx];
                        break;
                    }
                    _Idx = _Idx + 1;
                }

                // An unknown game, or a game the player is not in, gets reply status 0 and no
                // forward.
                if (_Game == null)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling/Disabling game-player-list auto update | Game UID not found! | Player = " + NameId);

                    line = "[BEGCRLU|" + __Mseq.ToString() + "|0|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }

                if (m_player.PlayerConnectorClient.GameUID != __uid1)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling/Disabling game-player-list auto update | Game UID/Ticket No. mismatch | Player = " + NameId);

                    line = "[BEGCRLU|" + __Mseq.ToString() + "|0|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }

                // Enabling an already enabled list only adds a log line. Either way the flag is
                // set, PlayerRluList cleared, status 1 sent and the game's player list pushed,
                // then command 37 is forwarded. Disabling does the same without the push and
                // forwards 38.
                if (__Activation == 1)
                {
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluGamePlayerList == true)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling game-player-list auto update, while already enabled | Player = " + NameId);
                    }
                    m_player.PlayerConnectorClient._Z_RluSetting.RluGamePlayerList = true;
                    m_player.PlayerRluList.Clear();
                    line = "[BEGCRLU|" + __Mseq.ToString() + "|1|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    _Game._Z_SendPlayerListTo(m_player.PlayerConnectorClient.PlayerUID);

                    msgcat1 = 37;
                }
                else
                {
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluGamePlayerList == false)
                    {
                        if (m_server._Z_General.DoDebug)
                        {
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Disabling game player list auto update, while already disabled | Player = " + NameId);
                        }
                    }
                    m_player.PlayerConnectorClient._Z_RluSetting.RluGamePlayerList = false;
                    m_player.PlayerRluList.Clear();
                    line = "[BEGCRLU|" + __Mseq.ToString() + "|1|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }

                    msgcat1 = 38;
                }
            }
            else if (__SchemeSet == 3)//Set session player autoupdate
            {
                // Scheme 3: session player list. The UID names a session, and the player's own
                // game UID and session ticket fill the other tags.
                __uid1 = m_player.PlayerConnectorClient.GameUID;
                __uid2 = __UID;
                __uid4 = m_player.PlayerConnectorClient.SessionTicketNo;

                // A repeated sequence resends RluChgSessionPlayerListMsgRetry without touching any
                // state.
                if (m_player.TempRluSessionActionReqNo == __Mseq) // [NOTE] REPLY TO THE REPEATED REQUEST, ONCE THE STATUS IS SET
                {
                    line = "[BEGCRLU|" + __Mseq.ToString() + "|" + m_player.RluChgSessionPlayerListMsgRetry.ToString() + "|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }
                m_player.TempRluSessionActionReqNo = __Mseq;

                if (__Activation == 1)
                {
                    // A session UID of 0, or one that differs from the player's own, ends the
                    // request with no reply and no forward.
                    if (m_player.PlayerConnectorClient.SessionUID != __uid2 || m_player.PlayerConnectorClient.SessionUID == 0)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Requesting auto session-player-list | Session UID mismatch | Player = " + NameId);

                        m_player.PlayerConnectorClient._Z_RluSetting.RluGamePlayerList = false;
                        return;
                    }

                    // Enabling an already enabled list sets the retry value to 1 and returns, with
                    // no forward.
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluSessionPlayerList == true)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling session player list auto update, while already enabled | Player = " + NameId);

                        m_player.RluChgSessionPlayerListMsgRetry = 1;
                        return;
                    }

                    bool notfound1 = false;

                    SGame _Game = null;
                    try
                    {
                        // The game is read from the player's stored GameIndex. An index whose read
                        // throws leaves the game null, the retry value is set to 0 and nothing is
                        // forwarded.
                        _Game = m_server.GAMES[m_player.PlayerConnectorClient.GameIndex];
                    }
                    catch
                    {
                        _Game = null;
                    }

                    if (_Game == null)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Session | Enabling sesion player list auto update | Game UID not found | Player = " + NameId);

                        m_player.RluChgSessionPlayerListMsgRetry = 0;
                        return;
                    }

                    SGameSession _Session = null;
                    // Sessions are scanned up to Sessions.Tracker. When the UID matches, notfound1
                    // becomes true, the flag is set, SessionRluList cleared and the session's
                    // player list sent. Command 79 is forwarded only in that case.
                    for (int i = 0; i < _Game.Sessions.Tracker; i++)
                    {
                        try
                        {
                            _Session = _Game.Sessions.Storage[i];
                        }
                        catch
                        {
                            continue;
                        }

                        if (_Session.SessionUID == __uid2)
                        {
                            m_player.PlayerConnectorClient._Z_RluSetting.RluSessionPlayerList = true;
                            m_player.SessionRluList.Clear();
                            _Session._Z_SendPlayerListTo(m_player.PlayerConnectorClient.PlayerUID);
                            m_player.RluChgSessionPlayerListMsgRetry = 1;
                            notfound1 = true;
                            break;
                        }
                    }

                    msgcat1 = 79;
                    if (notfound1 == false)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Session | INVALID REQUEST | Enabling session player list auto update | Session UID not found! | Player = " + NameId);

                        m_player.RluChgSessionPlayerListMsgRetry = 0;
                        return;
                    }
                }
                else
                {
                    // Disabling an already disabled list sets the retry value to 1 and returns.
                    // Otherwise the flag is cleared, the list emptied and command 80 forwarded.
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluSessionPlayerList == false)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Disabling session player list auto update, while already disabled | Player = " + NameId);

                        m_player.RluChgSessionPlayerListMsgRetry = 1;
                        return;
                    }
                    m_player.PlayerConnectorClient._Z_RluSetting.RluSessionPlayerList = false;
                    m_player.SessionRluList.Clear();
                    m_player.RluChgSessionPlayerListMsgRetry = 1;

                    msgcat1 = 80;
                }
            }
            else if (__SchemeSet == 4)//Set session auto list update
            {
                // Scheme 4 only fills the tag fields. msgcat1 stays 0, so the forward at the end
                // carries command 0.
                __uid3 = __UID;
                __uid4 = m_player.PlayerConnectorClient.RoomTicketNo;
            }
            else if (__SchemeSet == 5)//Set game or game-session lobby autoupdate
            {
                // Scheme 5: session list of a game. The checks match scheme 2. Enabling sends
                // status 1 and pushes the game's session list, then forwards 39. Disabling clears
                // SessionListRluList, sends status 1 and forwards 40.
                __uid1 = __UID;
                __uid4 = m_player.PlayerConnectorClient.GameTicketNo;

                SGame _Game = null;

                int _Idx = 0;
                while (_Idx < m_server.GAMES.Length)
                {
                    try
                    {
                        if (m_server.GAMES[_Idx] == null)
                        {
                            _Idx = _Idx + 1;
                            continue;
                        }
                    }
                    catch
                    {
                        _Idx = _Idx + 1;
                        continue;
                    }

                    if (m_server.GAMES[_Idx].GameUID == __uid1)
                    {
                        _Game = m_server.GAMES[_Idx];
                        break;
                    }
                    _Idx = _Idx + 1;
                }

                if (_Game == null)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling/Disabling game-session-list auto update | Game UID not found! | Player = " + NameId);

                    line = "[BEGCRLU|" + __Mseq.ToString() + "|0|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }

                if (m_player.PlayerConnectorClient.GameUID != __uid1)
                {
                    if (m_server._Z_General.DoDebug)
                        m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling/Disabling game-session-list auto update | Game UID/Ticket No. mismatch | Player = " + NameId);

                    line = "[BEGCRLU|" + __Mseq.ToString() + "|0|CRLUEND]";
                    outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                    lock (m_player.SyncSendBuffer)
                    {
                        m_player.SendBuffer.Enqueue(outmsg);
                    }
                    return;
                }

                if (__Activation == 1)
                {
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluGameSessionList)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Enabling game-session-list auto update while already enabled | Player = " + NameId);
                    }
                    m_player.PlayerConnectorClient._Z_RluSetting.RluGameSessionList = true;

                    {
                        line = "[BEGCRLU|" + __Mseq.ToString() + "|1|CRLUEND]";
                        outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                        lock (m_player.SyncSendBuffer)
                        {
                            m_player.SendBuffer.Enqueue(outmsg);
                        }
                        _Game.Sessions._Z_SendSessionListTo(m_player.PlayerConnectorClient.PlayerUID);
                    }
                    msgcat1 = 39;
                }
                else
                {
                    if (m_player.PlayerConnectorClient._Z_RluSetting.RluGameSessionList == false)
                    {
                        if (m_server._Z_General.DoDebug)
                            m_server._Z_General.InsertMessage("W| INTERNAL | RLU | Disabling game session list auto update while already disabled | Player = " + NameId);
                    }
                    m_player.PlayerConnectorClient._Z_RluSetting.RluGameSessionList = false;
                    m_player.SessionListRluList.Clear();
                    {
                        line = "[BEGCRLU|" + __Mseq.ToString() + "|1|CRLUEND]";
                        outmsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                        lock (m_player.SyncSendBuffer)
                        {
                            m_player.SendBuffer.Enqueue(outmsg);
                        }
                    }

                    msgcat1 = 40;
                }
            }

            // Forward with the command chosen above. Early returns in the schemes skip this step
            // entirely.
            m_message.CleanUp();
            m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
            m_message.MessageSubTypeCMD = msgcat1;
            m_message.OriginUID = 0;
            m_message.Originator = "System";

            m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
            m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
            m_message.SubTypeCMD3.GameUID = __uid1;
            m_message.SubTypeCMD3.SessionUID = __uid2;
            m_message.SubTypeCMD3.SessionTag = __uid3;
            m_message.SubTypeCMD3.GameTag = __uid4;

            m_server.MessageMngr._Z_ProcessMessage(m_message);
        }
        #endregion CRLU

        #region CA_SESSIONMNGR_CreateNewSession //CNS
        /// <summary>
        /// Session creation request with ten fields. After the tag come sequence, game UID, ticket,
        /// max players, remarks, private flag, password and session parameters, then the closing
        /// tag.
        /// </summary>
        private void _Z_CA_SESSIONMNGR_CreateNewSession()
        {
            bool isErr = false;
            if (dataParts.Length != 10)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Invalid message length | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Mseq = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || (__Mseq < 1001))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }


            uint __UID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse game UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __TicketNo = CommonHelper.StrToUInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse player game ticker no | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __MaxPlayers = CommonHelper.StrToInt(dataParts[4], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse max players | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            string __Remarks = dataParts[5];

            // The private flag must be exactly 0 or 1.
            if (dataParts[6] != "0" && dataParts[6] != "1")
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse tag for private session | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }
            bool __IsPrivate = dataParts[6] == "1";

            string __PrivatePassword = dataParts[7];
            string __SessionParams = dataParts[8];

            bool noSuchGameExists = true;

            //search the game
            if (m_server.GAMES != null)
            {
                for (int i = 0; i < m_server.GAMES.Length; i++)
                {
                    if ((m_server.GAMES[i] != null) && (m_server.GAMES[i].GameUID == __UID))
                    {
                        noSuchGameExists = false;
                        break;
                    }
                }
            }

            // Unknown game or empty GAMES: status 2 is stored and the reply carries 0 for session
            // and ticket and 2 for status.
            if (noSuchGameExists == true)
            {
                m_player.OnSessionCreateReq = __Mseq;
                m_player.TempSessionReqStatus = 2;
                string line = "[BEGCCNS|" + __Mseq.ToString() + "|0|0|2|CCNSEND]";

                byte[] CCNSmsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CCNSmsg);
                }
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Received invalid game UID or no games available | Player = " + NameId);
            }
            else
            {
                //new request
                m_player.OnSessionCreateReq = __Mseq;
                // Known game: the session settings are staged on the player and
                // SendGameCreateRetriesCtr advances, wrapping to 1 after 99. Command 51 is then
                // forwarded with the raw parameter string in Datas[0] and the frame's ticket as
                // GameTag.
                m_player.TempSessionReqStatus = 0;
                m_player.NewSessionParams.MaxPlayer = __MaxPlayers;
                m_player.NewSessionParams.IsPrivate = __IsPrivate;
                m_player.NewSessionParams.PrivatePassword = __PrivatePassword;
                m_player.NewSessionParams.Remarks = __Remarks;

                m_player.SendGameCreateRetriesCtr = m_player.SendGameCreateRetriesCtr + 1;
                if (m_player.SendGameCreateRetriesCtr > 99)
                {
                    m_player.SendGameCreateRetriesCtr = 1;
                }

                m_message.CleanUp();
                m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                m_message.MessageSubTypeCMD = 51;
                m_message.OriginUID = 0;
                m_message.Originator = "System";

                m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
                m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
                m_message.SubTypeCMD3.GameUID = __UID;
                m_message.SubTypeCMD3.GameTag = __TicketNo;
                m_message.SubTypeCMD3.Datas = new string[1];
                m_message.SubTypeCMD3.Datas[0] = __SessionParams;

                m_server.MessageMngr._Z_ProcessMessage(m_message);
            }
        }
        #endregion CA_SESSIONMNGR_CreateNewSession

        #region CA_SESSIONMNGR_StartGameSession //SGS
        /// <summary>
        /// Session start request with six fields: tag, sequence, game UID, session UID, ticket and
        /// closing tag.
        /// </summary>
        private void _Z_CA_SESSIONMNGR_StartGameSession()
        {
            if (dataParts.Length != 6)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | SGS | GARBAGE | Invalid message length | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Mseq = 0;
            // Fields are parsed with TryParse, and the sequence has no 1001 floor here.
            if (!int.TryParse(dataParts[1], out __Mseq))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __UID = 0;
            if (!uint.TryParse(dataParts[2], out __UID))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse game UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __SUID = 0;
            if (!uint.TryParse(dataParts[3], out __SUID))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse game UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __TicketNo = 0;
            if (!uint.TryParse(dataParts[4], out __TicketNo))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse player game ticker no | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // A repeated sequence resends the stored status, or stays silent while it is 0. The
            // session UID and ticket in the resend come from the current frame.
            if (m_player.OnSessionStartReq == __Mseq)
            {
                if (m_player.TempSessionReqByPlayerStatus == 0)
                    return;

                string line = "[BEGCSGS|" + __Mseq.ToString() + "|" + __SUID.ToString() + "|" + __TicketNo.ToString() + "|" + m_player.TempSessionReqByPlayerStatus.ToString() + "|CSGSEND]";
                byte[] outmsg1 = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(outmsg1);
                }
                return;
            }

            // The player must be in a game and match its game UID, session UID and ticket.
            // Otherwise status 2 is stored and sent.
            if (!((m_player.PlayerConnectorClient.InGame == true) && (m_player.PlayerConnectorClient.GameUID == __UID) && (m_player.PlayerConnectorClient.SessionUID == __SUID) && (m_player.PlayerConnectorClient.SessionTicketNo == __TicketNo)))
            {
                m_player.OnSessionStartReq = __Mseq;
                m_player.TempSessionReqByPlayerStatus = 2;
                string line = "[BEGCSGS|" + __Mseq.ToString() + "|" + __SUID.ToString() + "|" + __TicketNo.ToString() + "|2|CSGSEND]";
                byte[] outmsg1 = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(outmsg1);
                }

                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Request to start game denied, player changes status | Player = " + NameId);

                return;
            }

            bool notfound1 = true;

            //search the game and session
            if (m_server.GAMES != null)
            {
                // Search for a game with this UID whose sessions contain the session UID.
                for (int i = 0; i < m_server.GAMES.Length; i++)
                {
                    if (m_server.GAMES[i] != null)
                    {
                        if (m_server.GAMES[i].GameUID == __UID)
                        {
                            if (m_server.GAMES[i].Sessions._Z_IsSessionExist(__SUID))
                            {
                                notfound1 = false;
                                break;
                            }
                        }
                    }
                }
            }

            // Not found: reply with status 2.
            if (notfound1)
            {
                m_player.OnSessionCreateReq = __Mseq;
                m_player.TempSessionReqStatus = 2;
                string line = "[BEGCSGS|" + __Mseq.ToString() + "|" + __SUID.ToString() + "|" + __TicketNo.ToString() + "|2|CSGSEND]";
                byte[] outmsg1 = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(outmsg1);
                }
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | CNS | GARBAGE | Received invalid game/session UID | Player = " + NameId);
            }
            else
            {
                //new request
                m_player.OnSessionStartReq = __Mseq;
                m_player.TempSessionReqByPlayerStatus = 0;

                m_message.CleanUp();
                m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
                m_message.MessageSubTypeCMD = 53;
                m_message.OriginUID = 0;
                m_message.Originator = "System";

                m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
                m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
                m_message.SubTypeCMD3.GameUID = __UID;
                m_message.SubTypeCMD3.SessionUID = __SUID;
                m_message.SubTypeCMD3.GameTag = __TicketNo;

                m_server.MessageMngr._Z_ProcessMessage(m_message);
            }
        }
        #endregion CA_SESSIONMNGR_StartGameSession

        #region CA_SESSIONMNGR_CreatorRequest //KIK, BAN, UBN, CLS
        /// <summary>
        /// Kick, ban, unban or close, requested by a session's creator. The frame needs eight
        /// fields, six of them numbers: sequence, game UID, session UID, caller's ticket, target
        /// UID and target ticket. It shares OnSessionStartReq and TempSessionReqByPlayerStatus with
        /// SGS, so a sequence equal to the last start request only resends that status.
        /// </summary>
        private void _Z_CA_SESSIONMNGR_CreatorRequest()
        {
            int __Mseq = 0;
            uint __UID = 0, __SUID = 0, __TicketNo = 0, __PUID = 0, __PTicketNo = 0;
            if (dataParts.Length != 8 || !int.TryParse(dataParts[1], out __Mseq) || !uint.TryParse(dataParts[2], out __UID) || !uint.TryParse(dataParts[3], out __SUID)
                || !uint.TryParse(dataParts[4], out __TicketNo) || !uint.TryParse(dataParts[5], out __PUID) || !uint.TryParse(dataParts[6], out __PTicketNo))
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | " + tsz2 + " | GARBAGE | Unable to parse creator request | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            if (m_player.OnSessionStartReq != __Mseq)
            {
                //new request, done only for the session's creator
                SGame game = null;
                // The loop has no break, so when several games share the UID the last one wins.
                for (int i = 0; m_server.GAMES != null && i < m_server.GAMES.Length; i++)
                    if ((m_server.GAMES[i] != null) && (m_server.GAMES[i].GameUID == __UID)) game = m_server.GAMES[i];
                SGameSession session = (game == null) ? null : game.Sessions.GetSession(__SUID);
                // The action runs only if the session exists, its ZU000000310 equals the caller's
                // LocalUID, and the caller's session ticket matches.
                bool done = (session != null) && (session.ZU000000310 == m_player.PlayerConnectorClient.LocalUID) && (m_player.PlayerConnectorClient.SessionTicketNo == __TicketNo);
                if (done && tsz2 == "KIK") done = session.RemovePlayerByKicking(__PUID, __PTicketNo, true);
                // Ban adds the UID and kicks with ticket 0; done stays true whatever the kick
                // returns. Kick, unban and close take done from the call's result.
                if (done && tsz2 == "BAN") { session.BannedUIDList.Add(__PUID); session.RemovePlayerByKicking(__PUID, 0, true); }
                if (done && tsz2 == "UBN") done = session.BannedUIDList.Remove(__PUID);
                if (done && tsz2 == "CLS") done = game.Sessions.CloseSession(__SUID);
                m_player.OnSessionStartReq = __Mseq;
                // 1 means done, 2 means refused or failed. The CSGS reply below is sent for new
                // and repeated requests alike.
                m_player.TempSessionReqByPlayerStatus = done ? 1 : 2;
            }

            string line = "[BEGCSGS|" + __Mseq.ToString() + "|" + __SUID.ToString() + "|" + __TicketNo.ToString() + "|" + m_player.TempSessionReqByPlayerStatus.ToString() + "|CSGSEND]";
            byte[] outmsg1 = Encoding.UTF8.GetBytes(line.ToCharArray());
            lock (m_player.SyncSendBuffer)
            {
                m_player.SendBuffer.Enqueue(outmsg1);
            }
        }
        #endregion CA_SESSIONMNGR_CreatorRequest

        #region CA_GAMESESSIONMGR_Join //JOS
        /// <summary>
        /// Session join request with five fields: tag, sequence, game UID, session UID and closing
        /// tag.
        /// </summary>
        private void _Z_CA_GAMESESSION_Join_Request_JOS()
        {
            bool isErr = false;
            if (dataParts.Length != 5)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Invalid message length | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Seqno = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || __Seqno < 1001)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __UID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Unable to parse game UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __SUID = CommonHelper.StrToUInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Unable to parse session UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // A repeated sequence resends the stored join status with SendGameCreateRetriesCtr, or
            // stays silent while the status is 0.
            if (m_player.OnSessionJoinReq == __Seqno)
            {
                if (m_player.TempSessionJoinStatus == 0)
                    return;

                string line = "[BEGCJOS|" + __Seqno.ToString() + "|" + m_player.TempSessionJoinStatus.ToString() + "|" + m_player.SendGameCreateRetriesCtr.ToString() + "|CJOSEND]";
                byte[] CJOSMsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CJOSMsg);
                }
                return;
            }

            // The player must already be in the named game. A mismatch or a GameUID of 0 stores
            // and sends status 2 and also counts as garbage.
            if (m_player.PlayerConnectorClient.GameUID != __UID || m_player.PlayerConnectorClient.GameUID == 0)
            {
                //client does not belong to game
                m_player.OnSessionJoinReq = __Seqno;
                m_player.TempSessionJoinStatus = 2;

                string line = "[BEGCJOS|" + __Seqno.ToString() + "|2|0|CJOSEND]";
                byte[] CJOSMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CJOSMsg);
                }

                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message | JOS | GARBAGE | Game UID mismatch player's game UID | Player = " + NameId);

                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            bool notfound1 = false;
            SGame _TargetGame = null;
            SGameSession _TargetSession = null;
            //search the game
            try
            {
                // The game is read by the player's GameIndex. If that read throws, status 2 is
                // sent and counted as garbage.
                _TargetGame = m_server.GAMES[m_player.PlayerConnectorClient.GameIndex];
            }
            catch
            {
                m_player.OnSessionJoinReq = __Seqno;
                m_player.TempSessionJoinStatus = 2;

                string line = "[BEGCJOS|" + __Seqno.ToString() + "|2|0|CJOSEND]";
                byte[] CJOSMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CJOSMsg);
                }
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Game UID not found | Player = " + NameId);

                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // Sessions are scanned up to Sessions.Tracker, skipping slots whose read throws.
            // notfound1 becomes true when the UID matches.
            for (int i = 0; i < _TargetGame.Sessions.Tracker; i++)
            {
                try
                {
                    _TargetSession = _TargetGame.Sessions.Storage[i];
                }
                catch
                {
                    continue;
                }

                if (_TargetSession.SessionUID == __SUID)
                {
                    notfound1 = true;
                    break;
                }
            }

            if (notfound1 == false)
            {
                m_player.OnSessionJoinReq = __Seqno;
                m_player.TempSessionJoinStatus = 2;

                string line = "[BEGCJOS|" + __Seqno.ToString() + "|2|0|CJOSEND]";
                byte[] CJOSMsg = Encoding.UTF8.GetBytes(line.ToCharArray());

                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CJOSMsg);
                }
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | JOS | GARBAGE | Session UID not found | Session UID = " + __SUID.ToString() + " | Player = " + NameId);

                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            //new request
            m_player.OnSessionJoinReq = __Seqno;
            m_player.TempSessionJoinStatus = 0;


            // Shares SendGameCreateRetriesCtr with CNS. The advanced value goes out as GameTag
            // with command 73.
            m_player.SendGameCreateRetriesCtr = m_player.SendGameCreateRetriesCtr + 1;
            if (m_player.SendGameCreateRetriesCtr > 99)
            {
                m_player.SendGameCreateRetriesCtr = 1; //sequencer
            }

            m_message.CleanUp();
            m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
            m_message.MessageSubTypeCMD = 73;
            m_message.OriginUID = 0;
            m_message.Originator = "System";

            m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
            m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
            m_message.SubTypeCMD3.GameUID = __UID;
            m_message.SubTypeCMD3.SessionUID = __SUID;
            m_message.SubTypeCMD3.GameTag = m_player.SendGameCreateRetriesCtr;

            m_server.MessageMngr._Z_ProcessMessage(m_message);
        }
        #endregion CA_GAMESESSIONMGR_Join

        #region CA_GAMESESSIONMGR_Exit - CA_GAMEMNGR_Exit //LFS
        /// <summary>
        /// Session leave request with five fields: tag, sequence, session UID, ticket and closing
        /// tag. Parse errors here return without a garbage count.
        /// </summary>
        private void _Z_CA_GAMESESSION_Leave_Request_LFS()
        {
            bool isErr = false;
            if (dataParts.Length != 5)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFS | GARBAGE | Invalid length for parsing | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Seqno = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || __Seqno < 1001)
            {
                if (m_server._Z_General.DoDebug)
                {
                    m_server._Z_General.InsertMessage("W| Message processing | LFS | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                }
                return;
            }

            uint __SUID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFS | GARBAGE | Unable to parse session UID | Player = " + NameId);
                return;
            }

            uint __TicketNo = CommonHelper.StrToUInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | LFS | GARBAGE | Unable to parse session ticket no | Player = " + NameId);
                return;
            }

            // A repeated sequence resends the stored leave status, or stays silent while it is 0.
            if (m_player.OnSessionLeaveReq == __Seqno)
            {
                if (m_player.TempSessionLeaveStatus == 0)
                {
                    return;
                }

                string line = "[BEGCLFS|" + __Seqno.ToString() + "|" + m_player.TempSessionLeaveStatus.ToString() + "|CLFSEND]";
                byte[] CLFSMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CLFSMsg);
                }

                return;
            }

            m_player.OnSessionLeaveReq = __Seqno;
            m_player.TempSessionLeaveStatus = 0;

            m_message.CleanUp();
            m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
            m_message.MessageSubTypeCMD = 76;
            m_message.OriginUID = 0;
            m_message.Originator = "System";

            m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
            m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
            // The game UID comes from the player's current state, not from the frame.
            m_message.SubTypeCMD3.GameUID = m_player.PlayerConnectorClient.GameUID;
            m_message.SubTypeCMD3.SessionUID = __SUID;
            m_message.SubTypeCMD3.GameTag = __TicketNo;

            m_server.MessageMngr._Z_ProcessMessage(m_message);
        }
        #endregion CA_GAMESESSIONMGR_Exit - CA_GAMEMNGR_Exit

        #region CA_GAMESESSIONMGR_SetPlayerReady - CA_GAMEMNGR_SetPlayerReady

        /// <summary>
        /// Ready-state change with six fields: tag, sequence, session UID, ticket, readiness and
        /// closing tag.
        /// </summary>
        private void _Z_CA_GAMESESSION_ReadyToPlay_RTP()
        {
            bool isErr = false;
            if (dataParts.Length != 6)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | TRP | GARBAGE | Invalid length for parsing | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Seqno = CommonHelper.StrToInt(dataParts[1], out isErr);
            if (isErr || __Seqno < 1001)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Message processing | TRP | GARBAGE | Unable to parse message sequencer | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __SUID = CommonHelper.StrToUInt(dataParts[2], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | TRP | GARBAGE | Unable to parse session UID | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            uint __TicketNo = CommonHelper.StrToUInt(dataParts[3], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | TRP | GARBAGE | Unable to parse session ticket no | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            int __Readiness = CommonHelper.StrToInt(dataParts[4], out isErr);
            if (isErr)
            {
                if (m_server._Z_General.DoDebug)
                    m_server._Z_General.InsertMessage("W| Internal message processing | TRP | GARBAGE | Unable to parse readiness | Player = " + NameId);
                m_player.PlayerConnector._Z_IsReachPlayerGarbageFailsLimit();
                return;
            }

            // Frames for a different session or ticket are ignored, with no reply and no garbage
            // count.
            if ((m_player.PlayerConnectorClient.SessionUID != __SUID) || (m_player.PlayerConnectorClient.SessionTicketNo != __TicketNo))
            {
                return;
            }

            if (m_player.OnReadyMessReq == __Seqno)
            {
                if (m_player.TempGameReadyStatus == 0)
                    return;

                string line = "[BEGCRTP|" + __Seqno.ToString() + "|CRTPEND]";
                byte[] CRTPMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CRTPMsg);
                }
                return;
            }

            // TempGameReadyStatus is set to 1 at once, so a retry with this sequence gets the CRTP
            // acknowledgement.
            m_player.OnReadyMessReq = __Seqno;
            m_player.TempGameReadyStatus = 1;

            // Readiness equal to the current state only acknowledges. Otherwise IsReady changes
            // and command 81 (ready) or 82 (not ready) is forwarded; this path sends no
            // acknowledgement.
            if ((m_player.PlayerConnectorClient.IsReady && __Readiness == 1) || (!m_player.PlayerConnectorClient.IsReady && __Readiness == 0))
            {
                string line = "[BEGCRTP|" + __Seqno.ToString() + "|CRTPEND]";
                byte[] CRTPMsg = Encoding.UTF8.GetBytes(line.ToCharArray());
                lock (m_player.SyncSendBuffer)
                {
                    m_player.SendBuffer.Enqueue(CRTPMsg);
                }
                return;
            }

            m_player.PlayerConnectorClient.IsReady = __Readiness == 1;

            m_message.CleanUp();
            m_message.MessageType = EVLETIX.Net.Enum.MessageType.SYSDATA;
            m_message.MessageSubTypeCMD = __Readiness == 1 ? 81 : 82;
            m_message.OriginUID = 0;
            m_message.Originator = "System";

            m_message.SubTypeCMD3.UID = m_player.PlayerConnectorClient.LocalUID;
            m_message.SubTypeCMD3.Name = m_player.PlayerConnectorClient.PlayerName;
            m_message.SubTypeCMD3.GameUID = m_player.PlayerConnectorClient.GameUID;
            m_message.SubTypeCMD3.SessionUID = __SUID;
            m_message.SubTypeCMD3.GameTag = __TicketNo;

            m_server.MessageMngr._Z_ProcessMessage(m_message);
        }
        #endregion CA_GAMESESSIONMGR_SetPlayerReady - CA_GAMEMNGR_SetPlayerReady

        #region _Z_DecryptBytes
        /// <summary>
        /// Decrypts dataLength bytes of data with the cipher named by encryptionType and returns
        /// the plain bytes in output. Only the RIJNDAEL and TDSE branches set output; any other
        /// type leaves it null.
        /// </summary>
        private void _Z_DecryptBytes(ref byte[] data, ref int dataLength, ref byte[] header, ref byte[] key, out byte[] output, ref EVLETIX.Net.Enum.EncryptionType encryptionType)
        {
            output = null;

            if (encryptionType == EVLETIX.Net.Enum.EncryptionType.RIJNDAEL)
            {
                try
                {
                    msEncryption = new MemoryStream();
                    // A write-mode CryptoStream pushes the ciphertext through a decryptor built
                    // from the given key and the IV in server settings. Close flushes the final
                    // block, and ToArray still works on the closed MemoryStream.
                    csEncryption = new CryptoStream(msEncryption, rijndael.CreateDecryptor(key, m_server.serverSettings.ZU000000566), CryptoStreamMode.Write);
                    csEncryption.Write(data, 0, dataLength);
                    csEncryption.Close();
                    output = msEncryption.ToArray();
                }
                catch
                {
                    output = null;
                }

                // Both streams are disposed and nulled after success or failure, so none outlives
                // the call.
                if (csEncryption != null)
                {
                    csEncryption.Dispose();
                    csEncryption = null;
                }
                if (msEncryption != null)
                {
                    msEncryption.Dispose();
                    msEncryption = null;
                }
            }
            else if (encryptionType == EVLETIX.Net.Enum.EncryptionType.TDSE)
            {
                try
                {
                    msEncryption = new MemoryStream();
                    // Same steps as the Rijndael branch, using the TripleDES object; the key size
                    // must suit TripleDES.
                    csEncryption = new CryptoStream(msEncryption, tripleDES.CreateDecryptor(key, m_server.serverSettings.ZU000000566), CryptoStreamMode.Write);
                    csEncryption.Write(data, 0, dataLength);
                    csEncryption.Close();
                    output = msEncryption.ToArray();
                }
                catch
                {
                    output = null;
                }

                if (csEncryption != null)
                {
                    csEncryption.Dispose();
                    csEncryption = null;
                }
                if (msEncryption != null)
                {
                    msEncryption.Dispose();
                    msEncryption = null;
                }
            }
        }
        #endregion

        #region _Z_DecompressBytes
        private void _Z_DecompressBytes(ref byte[] data, ref int dataLength, out byte[] output, ref EVLETIX.Net.Enum.CompressionType compressionType)
        {
            output = null;
        }
        #endregion
    }
}
