/*
 * Parses raw packets from the lobby connection and turns them into MessageState handovers for
 * ZU000000135.ProcessMessage, plus it drains already-queued data messages and applies them to
 * player and session lists. ProcessReceivedData classifies each packet by its fifth byte. Critical
 * packets are split on '|' and routed by a three-letter code to one of the Process* handlers,
 * which read the shared fields array. Data packets are validated against a header marker, a sender
 * UID triple, a payload marker and a trailing counter. ProcessQueuedMessages pops BYTESDATA
 * messages and dispatches them on Command. The handlers share a single reused messageBlock, and
 * every malformed input goes through RegisterGarbage, which tracks consecutive failures and
 * requests a disconnect past the configured limit.
 */
using System;
using System.Text;
using ZCommon;
using EVLETIX.Net;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
	/// <summary>
	/// Per-packet parse results live in instance fields rather than locals. The handlers called
	/// from ProcessReceivedData read fields, messageText and messageBlock exactly as that call left
	/// them, so two parses must never run interleaved on one instance.
	/// </summary>
	internal sealed class CMessengerMngr
	{
		
		/// <summary>
		/// Owning client, used for logging through ZU000000030, for settings, for the lobby, game,
		/// session and zone managers, and for sending replies.
		/// </summary>
		LobbyClient lobbyClient=null;
		/// <summary>
		/// Manager created in the constructor; it receives every parsed messageBlock from both the
		/// critical path and the data path. Dispose disposes it and sets it to null.
		/// </summary>
		internal MessageMngr ZU000000135=null;	
		internal MessageMngr m_MessageMngr { get { return ZU000000135; } }
		/// <summary>
		/// Wraps the flag that makes ProcessJoinGame return before parsing whenever it is true.
		/// </summary>
		internal bool m_boTriggerGameJoinEvents { get { return ZU000000065; } set { ZU000000065 = value; } }
		/// <summary>
		/// Wraps the flag that makes ProcessLeaveGame return before parsing whenever it is true.
		/// </summary>
		internal bool m_boTriggerGameLeaveEvents { get { return ZU000000074; } set { ZU000000074 = value; } }
		/// <summary>
		/// Same work as Update: drains the queued data messages once.
		/// </summary>
		internal void m_ThreadMain() { ProcessQueuedMessages(); }
		internal void m_Dispose() { Dispose(); }
		
        /// <summary>
        /// The single MessageState reused for every handover. Each handler calls ResetState on it
        /// before filling it, so anything that keeps a reference to the handed-over block will see
        /// the next message's values overwrite it.
        /// </summary>
        private MessageState messageBlock=null;
        internal int ZU000000187=0;
		internal uint ZU000000188=0;
        internal bool ZU000000189=false;
        internal uint ZU000000190=0;
        internal bool ZU000000191=false;                
        internal uint ZU000000192=0;
        internal uint ZU000000193=0;       
        /// <summary>
        /// True from a RegisterGarbage call until some message is accepted. It decides whether the
        /// next garbage call extends the current streak or starts a new one at zero.
        /// </summary>
        private bool lastWasGarbage=false;
        /// <summary>
        /// Consecutive-garbage streak counter, which starts at 0 on the first failure of a streak.
        /// It therefore equals the number of consecutive failures minus one.
        /// </summary>
        private int garbageCount=0;
        /// <summary>
        /// Total number of RegisterGarbage calls. It is never cleared, not even by ResetState.
        /// ProcessReceivedData compares it before and after a critical handler to tell whether that
        /// handler rejected the packet.
        /// </summary>
        private int garbageCalls=0;
        private int spareCounter=0;        
		private EncryptionType encryptionType=EncryptionType.None;        
        /// <summary>
        /// While true, ProcessConnect ignores incoming CON messages entirely.
        /// </summary>
        internal bool ZU000000181 = false;
        private byte[] markerBuffer=null;
        private byte[] auxBuffer1=null;
        private byte[] auxBuffer2=null;                			
		/// <summary>
		/// While true, ProcessLogin ignores incoming LOG messages.
		/// </summary>
		internal bool ZU000000183=false;
		/// <summary>
		/// While true, ProcessDisconnect ignores incoming DIS messages.
		/// </summary>
		internal bool ZU000000184=false;
        internal bool ZU000000065 = false;
		internal bool ZU000000074=false;
        /// <summary>
        /// Gate flag for ProcessCreateSession (CNS); when true the handler returns before parsing.
        /// </summary>
        internal bool ZU000000286 = false;
        /// <summary>
        /// Gate flag for ProcessGameSession (SGS); when true the handler returns before parsing.
        /// </summary>
        internal bool ZU000000290 = false;
        /// <summary>
        /// Gate flag for ProcessJoinSession (JOS); when true the handler returns before parsing.
        /// </summary>
        internal bool ZU000000291 = false;
        /// <summary>
        /// Gate flag for ProcessLeaveTunnel (RTP); when true the handler returns before parsing.
        /// </summary>
        internal bool ZU000000292 = false;
		/// <summary>
		/// Gate flag for ProcessLeaveSession (LFS); when true the handler returns before parsing.
		/// </summary>
		internal bool ZU000000293 = false;
		/// <summary>
		/// Gate flag for ProcessRlu (RLU); when true the handler returns before parsing.
		/// </summary>
		internal bool ZU000000302 = false;
		
		/// <summary>
		/// Game ticket number from the most recent valid JOG message. It is written after the
		/// handover.
		/// </summary>
		internal uint ZU000000285=0;
        /// <summary>
        /// Ticket number written by both ProcessCreateSession and ProcessJoinSession, so it holds
        /// whichever of the two arrived last.
        /// </summary>
        internal uint ZU000000289 = 0;
		
		/// <summary>
		/// Set only when the fifth byte is 200. It is reset at the start of every packet.
		/// </summary>
		private bool isAck = false;
        /// <summary>
        /// These four values are filled by ProcessStopAck from the digits of an OKA message, split
        /// into widths 4, 1, 2 and the remainder.
        /// </summary>
        private uint stopAckCounter=0;
        private int stopAckType=0;
        private int stopAckCode=0;
        private uint stopAckValue=0;
		
		private int keepAliveValue=0;
		
        /// <summary>
        /// Marks the current packet as a critical text message, which takes the early-return branch
        /// in ProcessReceivedData.
        /// </summary>
        private bool isCritical=false;    
        
        /// <summary>
        /// The three characters at offsets 5 to 7 of the first '|' field of a critical packet.
        /// </summary>
        private string criticalCode=null;
        private string spareCode=null;
                
        /// <summary>
        /// Copy of data[4], the byte that decides how the packet is parsed.
        /// </summary>
        private byte packetCode=0;                
        private EncryptionType messageEncryption = EncryptionType.None;
        private CompressionType messageCompression = CompressionType.None;
        
        /// <summary>
        /// Equal to the length argument. All end-relative offsets, such as the trailer at length-8,
        /// are measured from it.
        /// </summary>
        private int messageLength=0;
        /// <summary>
        /// Index of the fourth '|' after the scan. It is then advanced by one to point at the first
        /// payload byte.
        /// </summary>
        private int dataStart=0;
        private int delimiterCount = 0;
		
		private uint spareUInt=0;
		private int spareInt=0;
		private MessageType messageType=MessageType.UNKNOWN;
		/// <summary>
		/// Four-digit counter from the header marker. It must equal the four-digit counter at the
		/// start of the trailer.
		/// </summary>
		private uint messageCounter=0;
		private int callbackCounter=0;
		private int callbackOk = 0;
		private string[] uidParts=null;
		private uint fromUid=0;
		private int fromGameUid=0;
		private string fromSessionUid=null;

		private string[] payloadParts=null;
		/// <summary>
		/// True when the payload marker has four ':' parts instead of one.
		/// </summary>
		private bool isHive=false;
		private int payloadLength = 0;
        private int hivePosition = 0;
        private int innerMessageCount = 0;
        private int totalPayloadLength = 0;
							
		private string messageText = null;
        /// <summary>
        /// Result of splitting messageText on '|'. The critical handlers validate fields.Length
        /// themselves before indexing into it.
        /// </summary>
        private string[] fields = null;
        /// <summary>
        /// Last digit of the header marker. Only the value 1 becomes true in
        /// messageBlock.ZU000000268.
        /// </summary>
        private int deliver=0;
		private bool spareFlag1 = false;
		private bool uidsParsed = false;
		private bool spareFlag2 = false;
		/// <summary>
		/// Shared failure flag for the single-pass parse loops. It is cleared before each group of
		/// parses.
		/// </summary>
		private bool parseFailed = false;
		private bool spareFlag3 = false;
        private uint spareValue = 0;

		/// <summary>
		/// The manager and message block must exist before ResetState runs, because later parsing
		/// dereferences both without checks.
		/// </summary>
		public CMessengerMngr(LobbyClient client)
		{
			lobbyClient=client;
			ZU000000135=new MessageMngr(client);
			messageBlock=new MessageState();
			ResetState();
		}

		/// <summary>
		/// Restarts the garbage streak and clears the ZU000000187 to ZU000000193 values. It leaves
		/// garbageCalls untouched, and it allocates a new 8-byte markerBuffer on every call.
		/// </summary>
		internal void ResetState()
		{	
			markerBuffer = new byte[8];
            ZU000000187 = 0;
            ZU000000188 = 0;
            ZU000000189 = false;
            ZU000000190 = 0;
            ZU000000191 = false;                
            ZU000000192 = 0;
            ZU000000193 = 0;       
            lastWasGarbage = false;
            garbageCount = 0;
		}

        /// <summary>
        /// Both references become null here, so any parse or queue-processing call made after
        /// Dispose throws on them.
        /// </summary>
        public void Dispose()
        {
			if(ZU000000135 != null)
			{
				ZU000000135.Dispose();
				ZU000000135 = null;
			}

			if(messageBlock != null)
			{
				messageBlock.ResetState();
				messageBlock = null;
			}
		}
				
					
		/// <summary>
		/// Packet layout as the checks below require: data[4] is the type byte. A data packet has
		/// four '|' delimiters, then the payload, then an 8-byte trailer whose first four bytes are
		/// the digits of the message counter. A critical packet is '|'-separated text whose bytes 4
		/// to 7 repeat exactly 8 bytes before the end.
		/// </summary>
		internal void ProcessReceivedData(byte[] data,int length) 
		{											
			int typeCode;
							
			// The raw packet is echoed as UTF-8 text only when both the ZU000000027 flag and the
			// show-packet setting are on.
			if(lobbyClient.ZU000000030.ZU000000027)
			{
				if(lobbyClient.m_Setting.m_boShowMessagePacket)
				{
					string s = System.Text.Encoding.UTF8.GetString(data, 0, length);
				
					if(lobbyClient.ZU000000030.ZU000000027) 
						lobbyClient.ZU000000030.InsertMessage("NETLIB|S| MESSAGE | Size " + length.ToString() + " DATA = " + s);
				}	
			}
                  
            // Per-packet flags are cleared before validation so that a rejected packet does not
            // inherit values from the previous one.
            isAck=false;
			isCritical = false;        
            messageLength = length;
            messageEncryption = EncryptionType.None;
            messageCompression = CompressionType.None;                  

            // A length below 5 cannot hold data[4]. A length above data.Length would make the
            // later end-relative reads run out of range.
            if (data == null || length < 5 || length > data.Length)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message length ");
                RegisterGarbage(); return;
            }

            // Classification: 200 marks an ack, 67 (with more than 5 bytes) marks a critical
            // packet, 48 and 1 to 59 are data packets, and anything else is garbage.
            packetCode = data[4];                  

            // Acks processing            
            if (packetCode == 200)
            {
                // An ack is only flagged here; it still goes through all of the data-message
                // checks below.
                isAck = true;
            }                                 
            
            // Critical messages processing 				
            else if (packetCode == 67 && length > 5)
			{
				// A bare 67 with length exactly 5 fails this test, then also fails the range 1 to
				// 59, so it lands in the unknown-code branch and counts as garbage.
				isCritical = true;
			}            
			
            else if (packetCode == 48) { }		
			// Encrypted data message processing
			else if (packetCode > 0 && packetCode < 60) 
			{
                // For data bytes 1 to 59 other than 48, the byte encodes both the encryption and
                // the compression type; 48 leaves both at None.
                NetHelper.ParseTypeByte(packetCode, out messageEncryption, out messageCompression);
			}					
			else 
			{
				// This branch catches codes 0, 60 to 199 except 67, and 201 to 255.
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | Unknown packet byte code | " + packetCode.ToString());
				RegisterGarbage();return;
			}	
				
			#region Critical Message Processing
			
			if(isCritical)
			{
				// A valid critical packet needs at least 17 bytes, and bytes 4 to 7 must repeat 8
				// bytes before the end. For example, with length 20, data[4..7] is compared with
				// data[12..15].
				if(messageLength >= 17 && data[4] == data[messageLength - 8] && data[5] == data[messageLength - 7] && data[6] == data[messageLength - 6] && data[7] == data[messageLength - 5])	
				{ 
				}
                else
                {
                    if (lobbyClient.ZU000000030.ZU000000027) lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Mismatch critical message block | ");
                    RegisterGarbage(); return;
                }  
				
				// The whole packet, trailer included, is decoded here, so the last '|' field
				// carries the trailer text. Each handler's expected fields.Length counts that
				// field.
				messageText = System.Text.Encoding.UTF8.GetString(data,0,messageLength);					
				fields=messageText.Split(new char[]{'|'});				

                // Substring(5, 3) below needs at least 8 characters in the first field.
                if (fields[0].Length < 8)
                {
                    if (lobbyClient.ZU000000030.ZU000000027) lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Invalid critical message header | ");
                    RegisterGarbage(); return;
                }
				
                // Snapshot taken before dispatch. If no handler calls RegisterGarbage, the streak
                // ends below, including when a handler returns early because of its gate flag.
                int garbageCallsBefore = garbageCalls;
                criticalCode = fields[0].Substring(5, 3);
				switch(criticalCode)
				{
				// Ping request
				case "PIN":
					ProcessPing();
					break;
				// Pong response
				case "PON":
					ProcessPong();
					break;
				// Connection acceptance
				case "CON":
					ProcessConnect();
					break;
				// Server log-in approval
				case "LOG":
					ProcessLogin();
					break;
				// Disconnection approval
				case "DIS":					                  
					ProcessDisconnect();
					break;
				// Game join response
				case "JOG":
					ProcessJoinGame();	
					break;
				// Game leave response
				case "LFG":					                  
					ProcessLeaveGame();
					break;
				// Create session response
				case "CNS":					
					ProcessCreateSession();
					break;
				// Game session response
				case "SGS":					
					ProcessGameSession();
					break;	
				// Join session response
				case "JOS":					                 
					ProcessJoinSession();					
					break;	
				// Leave session response
				case "LFS":
					ProcessLeaveSession();
					break;
				// Leave data tunnel response 
				case "RTP":
					ProcessLeaveTunnel();
					break;
				 // Obsolete
				case "RLU":
					ProcessRlu();
					break;
				// Keep alive data
				case "KAD":
					ProcessKeepAlive();
					break;
				// Stop acking
				case "OKA":
					ProcessStopAck();
					break;
				// An unrecognised three-letter code is garbage and invokes no handler.
				default:
					if(lobbyClient.ZU000000030.ZU000000027) 
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Unknown critical message type | " + criticalCode);
					RegisterGarbage();
					break;
				}
				// Any handler that ran without calling RegisterGarbage counts as an accepted
				// message and breaks the garbage streak.
				if (garbageCalls == garbageCallsBefore) lastWasGarbage = false;
				return;
			}
			
			#endregion

            #region Data messages			
			
			if(messageCompression != 0)
			{
			}
			
			if(messageEncryption != 0){}			

			// Scans for the fourth '|'. dataStart ends on that index, or stays 0 when fewer than
			// four are present.
			delimiterCount=0;
			dataStart=0;
			for(int i=0;i<messageLength;i++)
			{				
				if(data[i] == '|') delimiterCount++;
								
				if(delimiterCount == 4)
				{					
					dataStart=i;
					break;
				}				
			} 

			// Checks some basic data limits 
			if(delimiterCount < 4) 
			{
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid delimiters count ");
				// Fewer than four delimiters means the header cannot hold the marker, UID and
				// payload fields.
				RegisterGarbage();
			}
            else if (dataStart == 0 || messageLength - dataStart - 1 < 8)
            {
                // At least 8 bytes must follow the fourth '|' so the trailer fits and the payload
                // length, messageLength - dataStart - 8 after the increment, is never negative.
                // For example, length 30 with the delimiter at 21 gives 30-21-1 = 8: it passes
                // with an empty payload.
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message data parameters ");

                RegisterGarbage();
            }
			else 
			{
				// End position shifting to the message data
				dataStart++;
				
				// Only the header is decoded, up to and including the fourth '|'. Splitting it
				// gives five fields, the last one empty, so indexes 1 to 3 always exist.
				messageText = System.Text.Encoding.UTF8.GetString(data,0,dataStart);					
				
				fields = messageText.Split(new char[]{'|'});										
				
				// Parsing message marker
				typeCode = 0;
				parseFailed = false;				
				// A single-pass loop: each break leaves at the first failed parse with parseFailed
				// still set.
				while(true) 
				{															  
					// The marker layout is digit 0 for the type, digits 1 to 4 for the counter,
					// then one digit each for callback counter, callback ok and deliver. For
					// example, "10042101" gives type 1, counter 42, callback 1, ok 0, deliver 1.
					if(fields[1].Length < 8){parseFailed = true; break;}

					typeCode = CommonHelper.StrToInt(fields[1].Substring(0,1),out parseFailed);				
					if(parseFailed){break;}					
					
					messageCounter = CommonHelper.StrToUInt(fields[1].Substring(1,4), out parseFailed);				
					if(parseFailed){break;}
									
					callbackCounter = CommonHelper.StrToInt(fields[1].Substring(5,1),out parseFailed);					
					if(parseFailed){break;}
					
					callbackOk = CommonHelper.StrToInt(fields[1].Substring(6,1),out parseFailed);					
					if(parseFailed){break;}						
					
					deliver = CommonHelper.StrToInt(fields[1].Substring(7,1),out parseFailed);					
					if(parseFailed){break;}

					break;
				}
				
				// Checks basic parser data				
				if(parseFailed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse message marker");
					RegisterGarbage();
				}				
				else if(typeCode > 9)
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message type");
					RegisterGarbage();
				}
				else 
				{
					// Digits 0 to 8 map to a type; anything else keeps UNKNOWN and is rejected as
					// garbage.
					messageType=MessageType.UNKNOWN;
					
					switch(typeCode)
					{
					case 0:
						messageType = MessageType.SYSDATA;
						break;
					case 1:
						messageType = MessageType.OBJDATA;
						break;
					case 2:
						messageType = MessageType.CMETADATA;
						break;
					case 3:
						messageType = MessageType.TEXTDATA;
						break;
					case 4:
						messageType = MessageType.BYTESDATA;
						break;
					case 5:
						messageType=MessageType.BMETADATA;
						break;
					case 6:
						messageType=MessageType.VOICEDATA;
						break;
					case 7:
						messageType=MessageType.LIVEENTITY;
						break;
					case 8:
						messageType=MessageType.CRITICAL;
						break;
					default:
						break;
					}
					
					if(messageType==MessageType.UNKNOWN)
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid message type");
						RegisterGarbage();
					}	
					else 
					{
						// Parses end message ctr
						parseFailed = false;
						// The first four trailer bytes are read as the end counter. Header counter
						// 42 ("0042") needs the trailer to start with "0042".
						string endCounterText=System.Text.Encoding.UTF8.GetString(data,length-8,4);
						
						int endCounter=CommonHelper.StrToInt(endCounterText,out parseFailed);
						if(parseFailed) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse end message ctr ");
							RegisterGarbage();
						}
						// Compares message ctr's
						else if(messageCounter != endCounter) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Message counter mismatch ");
							RegisterGarbage();
						}
						else 	
						{
							// Parsing UID's marker
							
							uidsParsed = true;						
							uidParts = null;

							// The UID field must be exactly three ':'-separated parts: numeric
							// sender UID, numeric game UID, and the session UID kept as text. For
							// example, "1207:3:15" gives 1207, 3 and "15".
							uidParts = fields[2].Split(new char[]{':'});
							
							parseFailed = false;
							
							// Parsing from UID marker
							if(uidParts.Length == 3)
							{
								while(true) 
								{															  
									fromUid = CommonHelper.StrToUInt(uidParts[0], out parseFailed);				
									if(parseFailed){break;}					
									
									fromGameUid = CommonHelper.StrToInt(uidParts[1], out parseFailed);				
									if(parseFailed){break;}
													
									fromSessionUid = uidParts[2];

									break;
								}
							}
							else parseFailed = true;
							
							// Checks basic from UID's marker data limits 
							if(parseFailed) 
							{
								if(lobbyClient.ZU000000030.ZU000000027)
									lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse UID's marker");
								RegisterGarbage();					
							}
							else 
							{
								// Parsing payload marker						
								payloadParts = null;

								// One part is a plain payload length, with position 0 and a count
								// of 1. Four parts are length:position:count:total, for example
								// "120:240:3:360". Any other count is garbage.
								payloadParts = fields[3].Split(new char[]{':'});
								
								parseFailed = false;							
							
								// Payload data
								if(payloadParts.Length == 1)
								{
									isHive = false;
									payloadLength =CommonHelper.StrToInt(payloadParts[0],out parseFailed);	
									hivePosition = 0;
									innerMessageCount = 1;
									// For a single-part payload the total equals the length of
									// this packet's payload.
									totalPayloadLength = payloadLength;																		
								}
								// Hive payload data
								else if(payloadParts.Length == 4)				
								{
									isHive = true;
									while(true) 
									{															  
										payloadLength = CommonHelper.StrToInt(payloadParts[0], out parseFailed);				
										if(parseFailed){break;}					
										
										hivePosition = CommonHelper.StrToInt(payloadParts[1], out parseFailed);				
										if(parseFailed){break;}
										
										innerMessageCount = CommonHelper.StrToInt(payloadParts[2],out parseFailed);				
										if(parseFailed){break;}
										
										totalPayloadLength = CommonHelper.StrToInt(payloadParts[3],out parseFailed);				
										if(parseFailed){break;}
										
										break;
									}
								}
								else 
								{									
									parseFailed=true;
								}
								
								// Checks basic payload data limits 
								if(parseFailed) 
								{
									if(lobbyClient.ZU000000030.ZU000000027)
										lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unable to parse payload marker");
									RegisterGarbage();
								}
								else 
								{
									// The block is reset before filling so that fields this
									// message type does not set keep no values from the previous
									// handover.
									messageBlock.ResetState();
									
									// Stores message type 
									messageBlock.ZU000000262=messageType; 

									// Stores message ctr 
									messageBlock.ZU000000263 = messageCounter;
									
									// Stores message callback ctr 
									messageBlock.ZU000000264 = callbackCounter;

									// Stores hive position 
									messageBlock.DataInt6=hivePosition;
									
									// Stores hold-on byte len 
									messageBlock.ZU000000266=length;
									
									// Stores message callback ok 
									messageBlock.ZU000000267=callbackOk;
									
									// Stores deliver 
									messageBlock.ZU000000268= deliver==1?true:false;
									
									// Stores from UID
									messageBlock.ZU000000269 = fromUid;
									
									// Stores from game UID
									messageBlock.ZU000000270 = fromGameUid;
									
									// Stores from session UID
									messageBlock.ZU000000271 = fromSessionUid;
									
									// Sender UID 0 is named "Server". Any other UID is looked up
									// in the lobby player list, and an unknown one gets the name
									// "Unknown yet".
									if(fromUid == 0) messageBlock.ZU000000272="Server";                                    
                                    else 
									{
										messageBlock.ZU000000269 = fromUid;

										// Gets sender info
										CPlayer sender=null;
										sender = lobbyClient.LobbyMngr.ZU000000055.GetPlayer(fromUid);
										if(sender != null) messageBlock.ZU000000272=sender.playerName;
                                        else messageBlock.ZU000000272 = "Unknown yet"; 
									}	
									
									// Stores data fragmentation type 
									messageBlock.ReadMsgFlag=isHive;

									// Stores hive position 
									messageBlock.ReadMsgOffset= hivePosition;
									
									// Stores payload
									messageBlock.ReadMsgStep=payloadLength;
									
									// Stores inner message count
									messageBlock.DataInt2=innerMessageCount;
									
									// Stores total payload len
									messageBlock.ReadSysDataOffset=totalPayloadLength;

                                    // Text payloads span from dataStart to just before the 8-byte
                                    // trailer. The declared length is compared with the decoded
                                    // string's character count, not its byte count, so a two-byte
                                    // UTF-8 character counts once.
                                    if (messageBlock.ZU000000262 == MessageType.CMETADATA)
                                    {
                                        messageBlock.ZU000000278 = System.Text.Encoding.UTF8.GetString(data, dataStart, messageLength - dataStart - 8);

                                        if (payloadLength != messageBlock.ZU000000278.Length)
                                        {
                                            if (lobbyClient.ZU000000030.ZU000000027)
                                                lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!");
                                            // A length mismatch returns before the handover, so
                                            // the partly filled block is never passed on.
                                            RegisterGarbage(); return;
                                        }
                                    }
                                    else if (messageBlock.ZU000000262 == MessageType.TEXTDATA)
                                    {
                                        messageBlock.ZU000000279 = System.Text.Encoding.UTF8.GetString(data, dataStart, messageLength - dataStart - 8);

                                        if (payloadLength != messageBlock.ZU000000279.Length)
                                        {
                                            if (lobbyClient.ZU000000030.ZU000000027)
                                                lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!");
                                            RegisterGarbage(); return;
                                        }
                                    }
                                    else if ((messageBlock.ZU000000262 == MessageType.BYTESDATA) || (messageBlock.ZU000000262 == MessageType.OBJDATA) || (messageBlock.ZU000000262 == MessageType.BMETADATA) || (messageBlock.ZU000000262 == MessageType.VOICEDATA))
                                    {
                                        // Byte payloads are sized from the same span and checked
                                        // against the declared length before any byte is copied.
                                        // SYSDATA, LIVEENTITY and CRITICAL carry no payload copy.
                                        messageBlock.ZU000000280 = new byte[messageLength - dataStart - 8];

                                        if (payloadLength != messageBlock.ZU000000280.Length)
                                        {
                                            if(lobbyClient.ZU000000030.ZU000000027)
                                                lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid payload length!");
                                            RegisterGarbage(); return;
                                        }

                                        // Scans message body 
                                        for (int i = 0; i < messageBlock.ZU000000280.Length; i++) messageBlock.ZU000000280[i] = data[dataStart + i];
                                    }
                                    							
                                    // The streak is cleared before the handover, so an exception
                                    // thrown inside ProcessMessage still leaves this packet
                                    // counted as accepted.
                                    lastWasGarbage = false;
                                    ZU000000135.ProcessMessage(messageBlock);
                                }
                            }
						}
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Drains the queue reached through lobbyClient.ZU000000064.ZU000000135, not this
		/// instance's own manager field. A null pop stops the whole drain. Messages that are not
		/// BYTESDATA are popped and dropped here.
		/// </summary>
		internal void ProcessQueuedMessages()
		{
			Message message=null;
			while(lobbyClient.ZU000000064.ZU000000135.messageTable.HasDataMessage())
			{
				message = lobbyClient.ZU000000064.ZU000000135.messageTable.PopFirstData();				
				if(message == null)return;					

                if (message.MessageType == MessageType.BYTESDATA)
                {
                    switch (message.Command)
                    {
                        // Ping respond
                        case 0:
                            // Command 0 replies immediately with the fixed PONG packet.
                            lobbyClient.ZU000000062.SendBytes(NetHelper.PONG_PACKET, NetHelper.PONG_PACKET.Length, true);
                            break;
                        // Pong respond
                        case 1:break;
                        // Updates single lobby player data
                        case 15:	
                            // Commands 15, 27 and 70 update a single player in the lobby, game or
                            // session list respectively (kinds 1, 2 and 3).
                            UpdateSinglePlayer(1,message);                            
                            break;
                        // Updates single game player data
                        case 27:
                            UpdateSinglePlayer(2, message);
                            break;
                        // Updates single session player data
                        case 70:
                            UpdateSinglePlayer(3, message);
                            break;
                        // Updates game session info
                        case 31:		
                            // Command 31 replaces or inserts a single game session entry.
                            UpdateGameSession(message);						
                            break;	
                        // Updates lobby player list
                        case 14:
                            // Commands 14, 26, 69 and 86 are full player-list refreshes for the
                            // lobby, game, session and zone lists respectively.
                            UpdatePlayerList(PlayerListType.LobbyPlayerList, message);
                            break;	
                        // Updates game player list
                        case 26:
                            UpdatePlayerList(PlayerListType.GamePlayerList, message);
                            break;
                        // Updates game session list
                        case 30:
                            UpdateSessionList(message);
                            break;
                        // Updates session player list
                        case 69:
                            UpdatePlayerList(PlayerListType.SessionPlayerList, message);
                            break;
                        // Updates zone player list
                        case 86:
                            UpdatePlayerList(PlayerListType.ZonePlayerList, message);
                            break;
                        // Player leaves lobby
                        case 16:
                            PlayerLeftLobby(message);
                            break;
                        // Player leaves game
                        case 28:
                            PlayerLeftGame(message);
                            break;
                        // Player leave session
                        case 64:
                            PlayerLeftSession(message);
                            break;
                        // Closes game session
                        case 87:
                            CloseGameSession(message);
                            break;
                        // Session game close 
                        case 32:
                            SessionClosed(message);
                            break;
                        // Session start
                        case 42:
                            SessionStarted(message);
                            break;
                        // Ignored message types
                        case 17:break;
                        case 29:break;
                        // Commands 66 and 65 both read the session UID at '!' index 2 and differ
                        // only in the system command handed over.
                        case 66:SessionEnded(message, 2, CSysCommand.SESSIONMNGR_SERVER_KICKED_YOU);break;
                        case 65:SessionEnded(message, 2, CSysCommand.SESSIONMNGR_CREATOR_KICKED_YOU);break;
                               
                        default: break;
                    } 
                }								
			}
		}

        #region Private Utility Methods
		
		#region Critical Message Processing
		
		/// <summary>
		/// Expects four fields, with the numeric value in fields[2]. A non-numeric value is
		/// garbage; otherwise the handler answers with the PONG packet.
		/// </summary>
		private void ProcessPing()
		{
            if (fields.Length != 4)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing| PING | GARBAGE | Invalid length to server PING!");
                RegisterGarbage();
            }
            else 
            {
                bool pingFailed = false;
                int pingValue = CommonHelper.StrToInt(fields[2], out pingFailed);
                if (pingFailed)
                {
                    if (lobbyClient.ZU000000030.ZU000000027)
                        lobbyClient.ZU000000030.InsertMessage("W| Internal message processing| PING | GARBAGE | Unable to parse server PING!");
                    RegisterGarbage(); return;
                }

                if (pingValue != 0) { }
                
                lobbyClient.ZU000000062.SendBytes(NetHelper.PONG_PACKET, NetHelper.PONG_PACKET.Length, true);                
            }
		}

		/// <summary>
		/// Expects four fields. A valid pong clears ZU000000282 and stamps ZU000000283 with
		/// Environment.TickCount, the millisecond counter that wraps after about 24.9 days.
		/// </summary>
		private void ProcessPong()		
		{
            if (fields.Length != 4)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing| PONG | GARBAGE | Invalid length to server pong!");
                RegisterGarbage();
            }
            else
            {                               
                lobbyClient.ZU000000034.ZU000000282 = false;
                lobbyClient.ZU000000034.ZU000000283 = System.Environment.TickCount;
            }
		}

		/// <summary>
		/// Expects four fields: a numeric sequencer in fields[1] and the player UID in fields[2].
		/// These are handed over as a SYSDATA block with ZU000000270 = 2 and the tag "CON".
		/// </summary>
		private void ProcessConnect()
		{
            if (ZU000000181) return;

            if (fields.Length != 4)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Invalid length to parse player UID!");
                RegisterGarbage(); return; 
            }

			int sequencer=0;

			// Parsing CON message sequencer
			bool failed =false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);										
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CCON | GARBAGE | unable to parse message sequencer!");
				RegisterGarbage();					
			}
			else 
			{
				// Parsing CON received UID
				uint playerUid = CommonHelper.StrToUInt(fields[2],out failed);				
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CCON | GARBAGE | Unable to parse received player UID!");
					RegisterGarbage();
				}
				else 
				{															
					// Every critical handover sets ZU000000151, the three-letter tag in
					// ZU000000152 and the sequencer in ZU000000153 on a freshly reset block.
					messageBlock.ResetState();																     									
					messageBlock.ZU000000262=MessageType.SYSDATA;
					messageBlock.ZU000000270 = 2;						
					messageBlock.ZU000000284.playerUid = playerUid;					
					messageBlock.ZU000000151=true;
					messageBlock.ZU000000152="CON";
					messageBlock.ZU000000153=sequencer;
					ZU000000135.ProcessMessage(messageBlock);
				}
			}
		}

		/// <summary>
		/// Expects five fields: sequencer, response code, and the user name in fields[3]. Response
		/// 0 returns with no handover and no garbage, so the streak still ends.
		/// </summary>
		private void ProcessLogin() 
		{
            if (ZU000000183) return;

            if (fields.Length != 5)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | LOG | GARBAGE | Invalid length to parse server log-in approval!");
                RegisterGarbage(); return;
            }

			int sequencer=0;						

			// Parses LOG message sequencer 
			bool failed = false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);										
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | LOG | GARBAGE | unable to parse message sequencer!");
					RegisterGarbage();
			}
			else 
			{
				int response=CommonHelper.StrToInt(fields[2],out failed);	
								
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | LOG | Unable to parse server log-in appvocal!");
					RegisterGarbage();
				}
				else 
				{						
                    // Only response 1 stores the user name. Responses 2 to 4 are handed over
                    // without changing it.
                    if (response == 0) return;
                    else if (response == 1) lobbyClient.m_ServerInfo.m_sUserName = fields[3];
																				
					int eventCode=0;
						
					// Response codes 1 to 4 map to events 4 to 7; for example, response 3 gives
					// event 6. A response above 4 is handed over with event 0.
					switch(response)
					{																		
					case 0:break;
					case 1:eventCode=4;break;
					case 2:eventCode=5;break;
					case 3:eventCode=6;break;
					case 4:eventCode=7;break;						
					default: break;
					}		
					
					messageBlock.ResetState();
																     								
					messageBlock.ZU000000262=MessageType.SYSDATA;
					messageBlock.ZU000000270 = eventCode;
					messageBlock.ZU000000269=0;
					messageBlock.ZU000000272="Server";
					messageBlock.ZU000000151=true;
					messageBlock.ZU000000152="LOG";
					messageBlock.ZU000000153=sequencer;
					ZU000000135.ProcessMessage(messageBlock);						
				}
			}
		}

		/// <summary>
		/// Expects exactly three fields, only the sequencer among them is parsed, and the block
		/// carries no event code of its own.
		/// </summary>
		private void ProcessDisconnect()
		{
            if (ZU000000184) return;

            if (fields.Length != 3)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | DIS | GARBAGE | Invalid length to parse server log-in approval!");
                RegisterGarbage(); return;
            }

			int sequencer=0;			

			// Parses DIS message marker
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);										
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | DIS | GARBAGE | unable to parse message sequencer!");
				RegisterGarbage();					
			}
			else
			{														
				messageBlock.ResetState();																     
			
				messageBlock.ZU000000262=MessageType.SYSDATA;
				messageBlock.ZU000000269=0;
				messageBlock.ZU000000272="Server";
				messageBlock.ZU000000151=true;
				messageBlock.ZU000000152="DIS";
				messageBlock.ZU000000153=sequencer;
				ZU000000135.ProcessMessage(messageBlock);
			}
		}

		/// <summary>
		/// Expects five fields: sequencer, response, and ticket number. A response of 1 gives event
		/// 20; any other parsed value gives 21.
		/// </summary>
		private void ProcessJoinGame()
		{
            if (ZU000000065) return;

            if (fields.Length != 5)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | JOG | GARBAGE | Invalid message length!");
                RegisterGarbage(); return;
            }

			int sequencer=0;

			// Parses JOG message sequencer
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | JOG | GARBAGE | Unable to parse message seqeuncer");
				RegisterGarbage();
			}
			else 
			{
				// Parses JOG ok field
				int response=CommonHelper.StrToInt(fields[2],out failed);							
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | JOG | GARBAGE | Unable to parse response!");
					RegisterGarbage();			
				}
				else 
				{
					// Parses JOG game ticket no field
					uint ticketNo=CommonHelper.StrToUInt(fields[3],out failed);												
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | JOG | GARBAGE | Unable to parse game ticket no!");
						RegisterGarbage();						
					}
					else
					{
						int eventCode=0;
						
						if(response == 1) eventCode=20;
						else eventCode=21;
					
						messageBlock.ResetState();													    									
						messageBlock.ZU000000262=MessageType.SYSDATA;
						messageBlock.ZU000000270=eventCode;
						// The ticket number travels as text in ZU000000271, and ZU000000285 is
						// updated only after the handover returns.
						messageBlock.ZU000000271=ticketNo.ToString();
						messageBlock.ZU000000151=true;
						messageBlock.ZU000000152="JOG";
						messageBlock.ZU000000153=sequencer;
						ZU000000135.ProcessMessage(messageBlock);		
						
						ZU000000285 = ticketNo;
					}									
				}
			}
		}

		/// <summary>
		/// Expects four fields. Response 1 gives event 22 and response 2 gives event 23; any other
		/// number is garbage and nothing is handed over.
		/// </summary>
		private void ProcessLeaveGame()
		{
            if (ZU000000074) return;

            if (fields.Length != 4)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFG | Invalid length to parse!");
                RegisterGarbage(); return;
            }

			int sequencer=0;

			// Parses LFG message sequencer
			bool failed = false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFG | Unable to parse sequencer counter");
				RegisterGarbage();	
			}
			else 
			{	
				// Parsing LFG message ok field								
				int response=CommonHelper.StrToInt(fields[2],out failed);												
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFG | Unable to parse response!");
					RegisterGarbage();							
				}
				else 
				{
					int eventCode=0;
					
					if(response == 1) eventCode=22;
					else if(response == 2) eventCode=23;
					else{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFG | Invalid response!");
						RegisterGarbage();
						return;
					}					
					messageBlock.ResetState();					    									
					messageBlock.ZU000000262=MessageType.SYSDATA;
					messageBlock.ZU000000270=eventCode;
					messageBlock.ZU000000151=true;
					messageBlock.ZU000000152="LFG";					
					messageBlock.ZU000000153=sequencer;
					ZU000000135.ProcessMessage(messageBlock);					
				}
			}
		}

		/// <summary>
		/// Expects six fields: sequencer, session UID, ticket number, and response. Response 1
		/// gives event 40; anything else parsed gives 41.
		/// </summary>
		private void ProcessCreateSession()
		{
            if (ZU000000286) return;

            if (fields.Length != 6)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CNS | GARBAGE | Invalid message length!");
                RegisterGarbage(); return;
            }

			int sequencer=0;

			// Parses CNS message sequencer 
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse message sequencer");
				RegisterGarbage();					
			}
			else 
			{	
				// Parses CNS message session uid field
				uint sessionUid=CommonHelper.StrToUInt(fields[2],out failed);												
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse, session UID!");
					RegisterGarbage();					
				}
				else 
				{
					// Parses CNS message session ticket no field
					uint ticketNo=CommonHelper.StrToUInt(fields[3],out failed);												
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse, session ticket no!");
						RegisterGarbage();												
					}
					else 
					{
						// Parses CNS message ok field
						int response=CommonHelper.StrToInt(fields[4],out failed);												
						if(failed) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | CNS | GARBAGE | Unable to parse response!");
							RegisterGarbage();																	
						}
						else 
						{																
							int eventCode=0;
							
							if(response == 1) eventCode=40;
							else eventCode=41;
						
							messageBlock.ResetState();													    									

							messageBlock.ZU000000262=MessageType.SYSDATA;
							messageBlock.ZU000000270=eventCode;
							messageBlock.ZU000000284.sessionUid=sessionUid;
							messageBlock.ZU000000284.ticketNo=ticketNo;							
							messageBlock.ZU000000151=true;
							messageBlock.ZU000000152="CNS";
							messageBlock.ZU000000153=sequencer;
							ZU000000135.ProcessMessage(messageBlock);
							
							// Written after the handover; JOS writes the same field.
							ZU000000289 = ticketNo;
						}														
					}
				}
			}		
		}

		/// <summary>
		/// Same six-field layout as CNS, but the parsed response is passed through unchanged as the
		/// event code.
		/// </summary>
		private void ProcessGameSession()
		{
            if (ZU000000290) return;

            if (fields.Length != 6)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | SGS | GARBAGE | Invalid message length!");
                RegisterGarbage(); return;
            }

			int sequencer=0;

			// Parsing SGS message sequencer
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse message sequencer");
				RegisterGarbage();					
			}
			else 
			{	
				// Parsing SGS message session uid
				uint sessionUid=CommonHelper.StrToUInt(fields[2],out failed);												
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse, session UID!");
					RegisterGarbage();					
				}
				else 
				{
					// Parsing SGS message session ticket no
					uint ticketNo=CommonHelper.StrToUInt(fields[3],out failed);												
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse, session ticket no!");
						RegisterGarbage();												
					}
					else 
					{
						// Parses SGS message ok field
						int response=CommonHelper.StrToInt(fields[4],out failed);												
						if(failed) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | SGS | GARBAGE | Unable to parse response!");
							RegisterGarbage();																	
						}
						else 
						{															       											    									
							messageBlock.ResetState();													    																				
							messageBlock.ZU000000262=MessageType.SYSDATA;
							messageBlock.ZU000000270=response;
							messageBlock.ZU000000284.sessionUid = sessionUid;
							messageBlock.ZU000000284.ticketNo = ticketNo; 							
							messageBlock.ZU000000151=true;
							messageBlock.ZU000000152="SGS";
							messageBlock.ZU000000153=sequencer;
							ZU000000135.ProcessMessage(messageBlock);
						}												
					}								
				}
			}				
		}

		/// <summary>
		/// Expects five fields: sequencer, response, and ticket number. Response 1 gives event 60;
		/// anything else parsed gives 61. The ticket ends up in both ZU000000271 and ZU000000289.
		/// </summary>
		private void ProcessJoinSession()
		{
            if (ZU000000291) return;

            if (fields.Length != 5)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message | JOS | GARBAGE | Invalid message length!");
                RegisterGarbage(); return;
            }

			int sequencer=0;						
			

			// Parses JOS message sequencer
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message | JOS | GARBAGE | Unable to parse message sequncer");
				RegisterGarbage();
			}
			else 
			{
				// Parses message response field
				int response=CommonHelper.StrToInt(fields[2],out failed);												
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message | JOS | GARBAGE | Unable to parse response!");
						RegisterGarbage();
				}
				else 
				{
					// Parses session ticket no field
					uint ticketNo=CommonHelper.StrToUInt(fields[3],out failed);												
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message | JOS | GARBAGE | Unable to parse session ticket no!");
						RegisterGarbage();
					}
					else
					{
						int eventCode=0;
						
						if(response == 1) eventCode=60;
						else eventCode=61;						
					
						messageBlock.ResetState();													     
						
						messageBlock.ZU000000262=MessageType.SYSDATA;
						messageBlock.ZU000000270=eventCode;
						messageBlock.ZU000000271=ticketNo.ToString();
						messageBlock.ZU000000151=true;
						messageBlock.ZU000000152="JOS";
						messageBlock.ZU000000153=sequencer;
						ZU000000135.ProcessMessage(messageBlock);
						
						ZU000000289 = ticketNo;
					}				
				}
			}
		}

		/// <summary>
		/// Expects three fields. Only the sequencer is parsed, and the handover carries the tag
		/// "RTP" with no event code.
		/// </summary>
		private void ProcessLeaveTunnel()
		{			
            if (ZU000000292) return;

            if (fields.Length != 3)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | TRP | Invalid length to parse!");
                RegisterGarbage(); return;
            }

			int sequencer=0;
			
			
			// Parsing TRP message sequencer
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | RTP | Unable to parse sequencer counter");
				RegisterGarbage();	
			}
			else 
			{							   				    			
				messageBlock.ResetState();				    				
				messageBlock.ZU000000262=MessageType.SYSDATA;				
				messageBlock.ZU000000151=true;
				messageBlock.ZU000000152="RTP";					
				messageBlock.ZU000000153=sequencer;
				ZU000000135.ProcessMessage(messageBlock);				
			}		
		}						

		/// <summary>
		/// Expects four fields. Response 1 gives event 62 and response 2 gives event 63; any other
		/// value is garbage and nothing is handed over.
		/// </summary>
		private void ProcessLeaveSession()
		{
            if (ZU000000293) return;

            if (fields.Length != 4)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFS | Invalid length to parse!");
                RegisterGarbage(); return;
            }

			int sequencer=0;

			// Parses LFS message sequencer
			bool failed=false;
			sequencer=CommonHelper.StrToInt(fields[1],out failed);												
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFS | Unable to parse sequencer counter");
				RegisterGarbage();	
			}
			else 
			{	
				// Parsing LFS message ok field
				int response=CommonHelper.StrToInt(fields[2],out failed);												
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFS | Unable to parse response!");
					RegisterGarbage();							
				}
				else 
				{
					int eventCode=0;
					
					if(response == 1) eventCode=62;
					else if(response == 2) eventCode=63;
					else{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | LFS | Invalid response!");
						RegisterGarbage();
						return;
					}					
					messageBlock.ResetState();					    									
					messageBlock.ZU000000262=MessageType.SYSDATA;
					messageBlock.ZU000000270=eventCode;
					messageBlock.ZU000000151=true;
					messageBlock.ZU000000152="LFS";					
					messageBlock.ZU000000153=sequencer;
					ZU000000135.ProcessMessage(messageBlock);					
				}
			}
		}

		/// <summary>
		/// Expects three fields, and fields[1] must be exactly "S" or "C"; any other value counts
		/// as garbage.
		/// </summary>
		private void ProcessKeepAlive()
		{
            if (fields.Length != 3)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | KAD | GARBAGE | Invalid length keep alive data!");
                RegisterGarbage(); return;
            }
			
            if (fields[1] == "S") { }
            else if (fields[1] == "C") { } 
            else 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | KAD | GARBAGE | Invalid optcode found!");
				RegisterGarbage(); return;
			}
		}

		/// <summary>
		/// Expects three fields, and fields[1] must be all digits and at least 8 long. It is cut
		/// into widths 4, 1, 2 and the rest. For example, "00071050123" gives counter 7, type 1,
		/// code 5 and value 123.
		/// </summary>
		private void ProcessStopAck()
		{
            if (fields.Length != 3)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Invalid length to stop acking!");
                RegisterGarbage(); return; 
            }

            if (fields[1].Length < 8 || CommonHelper.StrIsAllNumeric(fields[1]) == false)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Invalid length to stop acking!");
                RegisterGarbage(); return; 
            }

            stopAckCounter = CommonHelper.StrToUInt(fields[1].Substring(0, 4));
            stopAckType = CommonHelper.StrToInt(fields[1].Substring(4, 1));
            stopAckCode = CommonHelper.StrToInt(fields[1].Substring(5, 2));
            stopAckValue = CommonHelper.StrToUInt(fields[1].Substring(7, fields[1].Length - 7));			
		}

		/// <summary>
		/// Expects four fields: sequencer and a scheme of 0 or 1. Parse failures here are only
		/// logged and do not add to the garbage streak. The handover goes through
		/// lobbyClient.MessageMngr rather than ZU000000135.
		/// </summary>
		private void ProcessRlu()
		{	
            if (ZU000000302) return;
			
			if(fields.Length != 4)
			{
                if (lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | RLU | GARBAGE | Internal message lenght!");
				RegisterGarbage(); return;
			}
			
			int sequencer=0;
														
			// Sequencer
			bool failed=false;
            sequencer = CommonHelper.StrToInt(fields[1], out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | RLU | GARBAGE | Unable to parse message sequencer ");
			}
			else
			{
                int scheme = CommonHelper.StrToInt(fields[2], out failed);
                if (failed == true || scheme < 0 || scheme > 1)
                {
                    if (lobbyClient.ZU000000030.ZU000000027)
                        lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | RLU | GARBAGE | Unable to parse scheme!");			
                }	
				else 
				{																						
					messageBlock.ResetState();										
					
					messageBlock.ZU000000262=MessageType.SYSDATA;
					messageBlock.ZU000000270=scheme;
					messageBlock.ZU000000151=true;
					messageBlock.ZU000000152="RLU";
					messageBlock.ZU000000153=sequencer;
					lobbyClient.MessageMngr.ProcessMessage(messageBlock);
				}
			}
		}		
        
        private void ReservedHandler()
        {

        }
        #endregion

        #region Internal Message Processing

        /// <summary>
        /// The payload is nine '!'-separated parts: UID, name, game UID, session UID, zone UID,
        /// creator tag, ready tag, ticket, and ':'-joined meta tags. Any bad part stops the update
        /// before any list changes. The lists receive the player with false as the second argument,
        /// whereas full-list refreshes pass true.
        /// </summary>
        private void UpdateSinglePlayer(int listKind, Message message)
        {
			bool failed = false;
			string listName = null;
			byte[] rawData = (byte[])message.DATA;
			string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);

			// Splitting on '!' requires that no part, including the name, contains '!', or the
			// count check below fails.
			string[] parts = text.Split(new char[]{'!'});
			if(parts.Length != 9)
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | Single-" + listName + " | GARBAGE | Invalid length to parse player update!");
				RegisterGarbage();
				return;
			}

			CPlayer player = new CPlayer();

			// Parses player UID
			player.ZU000000180=CommonHelper.StrToUInt(parts[0],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Single-" + listName + " | Unable to parse player's UID!");
				RegisterGarbage();
				return;
			}

			player.playerName=parts[1];

			// Parses player's game UID
			player.ZU000000067=CommonHelper.StrToUInt(parts[2],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Single-" + listName + "| Unable to parse player's game UID!");
				RegisterGarbage();
				return;
			}

			// Parses player's session UID
			player.ZU000000179=CommonHelper.StrToUInt(parts[3],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Single-" + listName + " | Unable to parse player's session UID!");
				RegisterGarbage();
				return;
			}

			// Parses player's Zone UID
			player.ZU000000303=CommonHelper.StrToUInt(parts[4],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Single-" + listName + " | Unable to parse player's Zone UID!");
				RegisterGarbage();
				return;
			}

			// Parses player's creation tag
			int creationTag=CommonHelper.StrToInt(parts[5],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Unable to parse player's creation tag!");
				RegisterGarbage();
				return;
			}

			// Only the exact value 1 sets the flag; 0, 2 or any other number leaves it false.
			player.isSessionCreator = creationTag==1?true:false;

			// Parses player's readiness tag
			int readinessTag=CommonHelper.StrToInt(parts[6],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Single-" + listName + "Unable to parse player's readiness tag!");
				RegisterGarbage();
				return;
			}

			player.isReadyToPlay = readinessTag==1?true:false;

			// Parses player's ticket no
			uint ticketNo=CommonHelper.StrToUInt(parts[7],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Single-" + listName + "Unable to parse player's ticket no!");
				RegisterGarbage();
				return;
			}

			string[] tags = parts[8].Split(new char[]{':'});

			// A meta field with no ':' produces one element, so an empty field or a single tag
			// both clear the metadata instead of storing it.
			if(tags.Length == 1) player.metaData.CleanUp();
			else player.metaData.metaFields = tags;

			if(listKind == 1)
			{
				lobbyClient.LobbyMngr.ZU000000055.UpdatePlayer(player,false);
			}
			else if(listKind == 2)
			{
				// The ticket number is stored in the slot that matches the list kind: game for
				// kind 2, session for kind 3, zone for kind 4.
				player.PlayerTickets.gameTicketNo = ticketNo;
				lobbyClient.m_GameMngr.ZU000000055.UpdatePlayer(player,false);
			}
			else if(listKind == 3)
			{
				player.PlayerTickets.sessionTicketNo = ticketNo;
				lobbyClient.ZU000000101.ZU000000055.PutPlayer(player,false);
			}
			else if(listKind == 4)
			{
				player.PlayerTickets.zoneTicketNo = ticketNo;
				lobbyClient.ZoneMngr.ZU000000055.PutPlayer(player,false);
			}
		}

        /// <summary>
        /// The payload is nine '!' parts: game UID, session UID, creator UID, name, started flag,
        /// max players, player count, private flag, and remarks. The two flags accept only "1" or
        /// "0", and the entry is stored with false as the second argument.
        /// </summary>
        private void UpdateGameSession(Message message)
        {
			byte[] rawData = (byte[])message.DATA;
			string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);

			string[] parts = text.Split(new char[]{'!'});
			bool failed = false;

			if(parts.Length != 9)
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GSL | GARBAGE | Invalid length to parse game session update!");
				RegisterGarbage();
				return;
			}

			CGameSessionInfo session = new CGameSessionInfo();

			// Parses game UID
			session.ZU000000067 = CommonHelper.StrToUInt(parts[0],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse game UID!");
				RegisterGarbage();
				return;
			}

			// Parses session UID
			session.ZU000000179 = CommonHelper.StrToUInt(parts[1],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse session UID!");
				RegisterGarbage();
				return;
			}

			// Parses session creator UID
			session.ZU000000310 = CommonHelper.StrToUInt(parts[2],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse creator UID!");
				RegisterGarbage();
				return;
			}

			// Parses session name
			session.ZU000000311 = parts[3];

			// Parses session start state
			if (parts[4] == "1") session.ZU000000312 = true;
			else if (parts[4] == "0") session.ZU000000312 = false;
			else
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse is session started!");
				RegisterGarbage();
				return;
			}

			session.maxPlayersCount = CommonHelper.StrToInt(parts[5],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse session max players!");
				RegisterGarbage();
				return;
			}

			session.playersCount = CommonHelper.StrToInt(parts[6],out failed);
			if(failed) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse session players count!");
				RegisterGarbage();
				return;
			}

			if (parts[7] == "1") session.isPrivate = true;
			else if (parts[7] == "0") session.isPrivate = false;
			else
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse is session private!");
				RegisterGarbage();
				return;
			}

			session.remarks = parts[8];

			lobbyClient.m_GameMngr.m_pSessionList.PutSessionInfo(session, false);
		}

		/// <summary>
		/// The player UID comes from message.Tag. A failed TryParse leaves 0, and removal happens
		/// only if a player with the resulting UID is found.
		/// </summary>
		private void PlayerLeftLobby(Message message)
        {
			if(!lobbyClient.LobbyMngr.ZU000000055.ZU000000317)return;

			uint playerUid;
			uint.TryParse(message.Tag, out playerUid);

			CPlayer player = lobbyClient.ZU000000099.ZU000000055.GetPlayer(playerUid);
			if(player == null) return;

			lobbyClient.ZU000000099.ZU000000055.RemovePlayer(playerUid);
		}
		
		/// <summary>
		/// Acts only while the game is joined and its player list auto-updates. It expects three
		/// parts: player UID, game UID and ticket number, and removes only the first player
		/// matching all three.
		/// </summary>
		private void PlayerLeftGame(Message message)
        {
			if(!lobbyClient.GameMngr.IsJoined)return;

			if(!lobbyClient.GameMngr.PlayerList.IsPlayerListAutoUpdate)return;

            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);
            
			string[] parts=text.Split(new char[]{'!'});
			bool failed=false;

			if(parts.Length != 3)
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave game | Invalid length to parse message!");
				RegisterGarbage();				
			}
			else 
			{				
				uint playerUid=CommonHelper.StrToUInt(parts[0],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave game | Unable to parse player's UID!");									
					RegisterGarbage();		
				}
				else 
				{					
					uint gameUid=CommonHelper.StrToUInt(parts[1],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave game | Unable to parse game UID!");

						RegisterGarbage();
					}
					else 
					{					
						uint ticketNo=CommonHelper.StrToUInt(parts[2],out failed);
						if(failed) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave game | Unable to parse ticket UID!");

							RegisterGarbage();
						}
						else 
						{
							// A leave for a game other than the joined one is ignored, not treated
							// as garbage.
							if(lobbyClient.GameMngr.m_nJoinedRoomUID_Ready != gameUid) return;

                            if (lobbyClient.GameMngr.ZU000000055.ZU000000318 == 0) return;

							CPlayer player;
							for(int i=0;i<lobbyClient.GameMngr.ZU000000055.ZU000000318;i++)
							{
                                // An index whose read throws is skipped, so the scan continues
                                // over the remaining slots.
                                try { player = lobbyClient.GameMngr.ZU000000055.ZU000000319[i]; } catch { continue; }                               
                                if (player == null) continue;

                                if ((player.ZU000000180 == playerUid && player.ZU000000067 == gameUid) && (player.PlayerTickets.gameTicketNo == ticketNo))
                                {
                                    // Removes player from list
                                    lobbyClient.GameMngr.ZU000000055.RemovePlayer(i, true);
                                    return;
                                }
							}
						}									
					}														
				}																	
			}
		}
		
		/// <summary>
		/// Acts only while the session is joined and its list auto-updates. The four parts are
		/// player, game and session UIDs plus the session ticket, and all four must match before
		/// the player is removed.
		/// </summary>
		private void PlayerLeftSession(Message message)
        {			
			if(!lobbyClient.ZU000000101.SESSIONJOINED)return;

			if(!lobbyClient.ZU000000101.ZU000000055.ZU000000317)return;

            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);
            
			string[] parts=text.Split(new char[]{'!'});
			bool failed=false;

			if(parts.Length != 4)
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave session | Invalid length to parse message!");
				RegisterGarbage();								
			}
			else 
			{
				uint playerUid=CommonHelper.StrToUInt(parts[0],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave session | Unable to parse player's UID!");
					RegisterGarbage();
				}
				else 
				{					
					uint gameUid=CommonHelper.StrToUInt(parts[1],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave session | Unable to parse game UID!");
						RegisterGarbage();					
					}
					else 
					{						
						uint sessionUid=CommonHelper.StrToUInt(parts[2],out failed);
						if(failed) 
						{
							if(lobbyClient.ZU000000030.ZU000000027)
								lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave session | Unable to parse session UID!");

							RegisterGarbage();
						}
						else 
						{						
							uint ticketNo=CommonHelper.StrToUInt(parts[3],out failed);
							if(failed) 
							{
								if(lobbyClient.ZU000000030.ZU000000027)
									lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | Player leave session | Unable to parse session ticket UID!");

								RegisterGarbage();
							}
							else
							{
								// Both the joined game and the current session must match,
								// otherwise the message is ignored.
								if((lobbyClient.m_GameMngr.m_nJoinedRoomUID_Ready != gameUid) || (lobbyClient.ZU000000101.SESSIONUID != sessionUid)) return;

                                if (lobbyClient.ZU000000101.ZU000000055.ZU000000318 == 0) return;

								CPlayer player;
								for(int i=0;i<lobbyClient.ZU000000101.ZU000000055.ZU000000318;i++)
								{
                                    try { player = lobbyClient.ZU000000101.ZU000000055.ZU000000319[i]; } catch { continue; }							
                                    if (player == null) continue;

                                    if (((player.ZU000000180 == playerUid) && (player.ZU000000067 == gameUid)
                                        && player.ZU000000179 == sessionUid) && (player.PlayerTickets.sessionTicketNo == ticketNo))
									{
										// Removes player from list 
										lobbyClient.ZU000000101.ZU000000055.RemovePlayerAt(i,true);										
										return;
									}
								}
							}				
						}																		
					}																			
				}																					
			}
		}

        /// <summary>
        /// For this command the session UID sits at '!' index 1.
        /// </summary>
        private void CloseGameSession(Message message) 
        {
            SessionEnded(message, 1, CSysCommand.SESSIONMNGR_SERVER_CLOSED_GAME_SESSION);
        }

        // Ends the client's session named in the message's '!' field and tells the program
        private void SessionEnded(Message message, int field, int command)
        {
            // The index check runs before the parse so that a payload with too few parts counts as
            // garbage instead of throwing. For example, field 2 with "5!7" fails because
            // parts.Length is 2.
            byte[] rawData = (byte[])message.DATA;
            string[] parts = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length).Split(new char[]{'!'});
            uint sessionUid;
            if (parts.Length <= field || !uint.TryParse(parts[field], out sessionUid))
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| IA Message | GARBAGE | Session end | Unable to parse session UID!");
                RegisterGarbage(); return;
            }
            // A valid UID for a session this client is not in is ignored without garbage. The
            // session data is reset before the system block goes out.
            if (!lobbyClient.SessionMngr.IsJoined() || lobbyClient.SessionMngr.SESSIONUID != sessionUid) return;

            lobbyClient.SessionMngr.DataReset();
            messageBlock.ResetState();
            messageBlock.ZU000000262 = MessageType.SYSDATA;
            messageBlock.ZU000000270 = command;
            messageBlock.ZU000000269 = 0;
            messageBlock.ZU000000272 = "System";
            messageBlock.ZU000000284.gameUid = lobbyClient.GameMngr.m_nJoinedRoomUID_Ready;
            messageBlock.ZU000000284.sessionUid = sessionUid;
            lobbyClient.MessageMngr.ProcessMessage(messageBlock);
        }
		
		/// <summary>
		/// Acts only while the game is joined with auto-updating session lists. The payload is
		/// "gameUID!sessionUID", and the entry is removed only when the game UID matches the joined
		/// game.
		/// </summary>
		private void SessionClosed(Message message)
        {
            if (!lobbyClient.GameMngr.IsJoined) return;

            if (!lobbyClient.GameMngr.SessionList.IsSessionListAutoUpdate) return;

            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);

			string[] parts=text.Split(new char[]{'!'});
			bool failed=false;
			
            if (parts.Length != 2)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| IA Message | GARBAGE | Session close | Invalid length to parse message!");
                RegisterGarbage();
            }
            else
			{
				uint gameUid=CommonHelper.StrToUInt(parts[0],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| IA Message | GARBAGE | Session close | Unable to parse game UID!");
					RegisterGarbage();
				}
				else 
				{								
					uint sessionUid=CommonHelper.StrToUInt(parts[1],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| IA Message | GARBAGE | Session close | Unable to parse session UID!");

						RegisterGarbage();
					}
					else
					{					
                        if (lobbyClient.GameMngr.m_nJoinedRoomUID_Ready != gameUid)return;
                        
						lobbyClient.GameMngr.SessionList.RemoveSessionInfo(sessionUid);
					}									
				}
			}
		}

		/// <summary>
		/// The whole payload is the session UID. When it matches the joined session, SESSIONSTARTED
		/// is set before event 47 is handed over together with the game and session UIDs.
		/// </summary>
		private void SessionStarted(Message message)
        {			
			if(!lobbyClient.SessionMngr.IsJoined())return;			
           	
            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);

			uint sessionUid;
			if(!uint.TryParse(text, out sessionUid)) 
			{
				if(lobbyClient.ZU000000030.ZU000000027)
					lobbyClient.ZU000000030.InsertMessage("W| IA Message | GARBAGE | Session start | Unable to parse session UID!");
										
				RegisterGarbage();
			}
			else 
			{								
				if(lobbyClient.SessionMngr.SESSIONUID != sessionUid) return;
				lobbyClient.SessionMngr.SESSIONSTARTED = true;

				// Message block handover
				messageBlock.ResetState();					    									
					
				messageBlock.ZU000000262=MessageType.SYSDATA;
				messageBlock.ZU000000270=47;
				messageBlock.ZU000000269=0;
				messageBlock.ZU000000272="System";
				messageBlock.ZU000000284.gameUid= lobbyClient.GameMngr.m_nJoinedRoomUID_Ready;
				messageBlock.ZU000000284.sessionUid= sessionUid;
				
				lobbyClient.MessageMngr.ProcessMessage(messageBlock);				
			}
		}

        /// <summary>
        /// Entries are separated by '|' and each has the nine-part '!' layout. The first bad entry
        /// aborts the rest, leaves earlier entries already applied, and skips the final handover.
        /// </summary>
        private void UpdatePlayerList(PlayerListType listType, Message message)
        {
            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);

			string[] entries=text.Split(new char[]{'|'});
			string[] parts=null;
		   	bool failed = false;
			uint gameUid=0;
			uint sessionUid=0;						
			uint zoneUid=0;
			int creationTag=0;
			int readinessTag=0;			

			// Each list is marked with ZU000000322 before parsing, but only if its ZU000000317
			// flag is set; otherwise the update is dropped with a log entry. Zone lists return
			// here before any parsing.
			switch(listType)
			{			
			case PlayerListType.LobbyPlayerList:
				if(!lobbyClient.ZU000000099.ZU000000055.ZU000000317)
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Unwanted Message | Received lobby player list full update, automatic update already beed disabled");
					return;
				}
				else lobbyClient.ZU000000099.ZU000000055.ZU000000322=true;
				break;			
			case PlayerListType.GamePlayerList:
				if(!lobbyClient.m_GameMngr.ZU000000055.ZU000000317)
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Unwanted Message | Received game player list full update, automatic update already been disabled");
					return;
				}
				else lobbyClient.m_GameMngr.ZU000000055.ZU000000322=true;							
				break;			
			case PlayerListType.SessionPlayerList:
				if(!lobbyClient.ZU000000101.ZU000000055.ZU000000317)
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Unwanted Message | Received session player list full update, automatic update already been disabled");
					return;
				}							
				else lobbyClient.ZU000000101.ZU000000055.ZU000000322=true;		
				break;
			case PlayerListType.ZonePlayerList:								
				return;				
			}			
			
			for(int i=0;i<entries.Length;i++)
			{
				parts=entries[i].Split(new char[]{'!'});		

                if (parts.Length != 9)
                {
                    if (lobbyClient.ZU000000030.ZU000000027)
                        lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | " + listType.ToString() + " | Invalid length to parse player list!");
                    RegisterGarbage(); return;
                }
				
				#region Player Parsing

				CPlayer player = new CPlayer();
				
				// Parses player UID
				player.ZU000000180=CommonHelper.StrToUInt(parts[0],out failed);

				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | " + listType.ToString()+ " | Unable to parse player's UID!");
					RegisterGarbage();
					return;
				}							
				
				player.playerName=parts[1];						
							
				// Parses player's game UID			
				player.ZU000000067=CommonHelper.StrToUInt(parts[2],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | " + listType.ToString()+" | Unable to parse player's game UID!");
					RegisterGarbage();
					return;
				}											
				
				// Parses player's session UID
				player.ZU000000179=CommonHelper.StrToUInt(parts[3],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | " + listType.ToString()+" | Unable to parse player's session UID!");
					RegisterGarbage();
					return;
				}						
				
				// Parses player's Zone UID				
				player.ZU000000303=CommonHelper.StrToUInt(parts[4],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | " + listType.ToString()+" | Unable to parse player's Zone UID!");
					RegisterGarbage();
					return;
				}											
				
				// Parses player's creation tag
				creationTag=CommonHelper.StrToInt(parts[5],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Unable to parse player's creation tag!");
					RegisterGarbage();
					return;
				}
	
				player.isSessionCreator = creationTag==1?true:false;
				
				// Parses player's readiness tag
				readinessTag=CommonHelper.StrToInt(parts[6],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Unable to parse player's readiness tag!");												
					RegisterGarbage();
					return;
				}
				
				player.isReadyToPlay = readinessTag==1?true:false;                                                                                                      
				
				// Parses player's ticket no
				
				uint ticketNo=CommonHelper.StrToUInt(parts[7],out failed);
				if(failed) 
				{
					if(lobbyClient.ZU000000030.ZU000000027)
						lobbyClient.ZU000000030.InsertMessage("W| Internal message processing | GARBAGE | Unable to parse player's ticket no!");												
					RegisterGarbage();
					return;
				}

                string[] tags = parts[8].Split(new char[] { ':' });

                if (tags.Length == 1) player.metaData.CleanUp();
                else player.metaData.metaFields = tags; 								

				// Case: Update for lobby cluster list
				if(listType == PlayerListType.LobbyPlayerList)
				{
					// Synchronizes player info with list					
                    lobbyClient.LobbyMngr.ZU000000055.UpdatePlayer(player,true);
				}
				// Case: Update for game cluster list 
				else if(listType == PlayerListType.GamePlayerList)
				{
					// Keeps the first non-zero game UID seen; for example, entries with game UIDs
					// 0, 5 and 7 report 5.
					if(gameUid == 0) gameUid=player.ZU000000067;
					
					player.PlayerTickets.gameTicketNo = ticketNo;														
					
					// Synchronizes player info with list					
					lobbyClient.m_GameMngr.ZU000000055.UpdatePlayer(player,true);
				}
				// Case: Update for session cluster list 
				else if(listType == PlayerListType.SessionPlayerList)
				{										
					if(gameUid == 0) gameUid = player.ZU000000067;
					
					// Same first-non-zero rule for the session UID, which is reported together
					// with the game UID in the handover.
					if(sessionUid == 0) sessionUid = player.ZU000000179;
															
					player.PlayerTickets.sessionTicketNo=ticketNo;
																				
					// Updates session player list 
                    lobbyClient.SessionMngr.ZU000000055.PutPlayer(player, true);																							
				}
				// Case: Updates Zone cluster list 
				else if(listType == PlayerListType.ZonePlayerList)
				{
					if(gameUid == 0)
						gameUid=player.ZU000000067;
					
					if(sessionUid == 0)
						sessionUid=player.ZU000000179;
															
					if(zoneUid == 0)
						zoneUid=player.ZU000000303;
															
					player.PlayerTickets.zoneTicketNo=ticketNo;
											
					// Updates zone player list 
					lobbyClient.ZoneMngr.ZU000000055.PutPlayer(player,true);
				}

				#endregion
			}								

			// Message block handover
			messageBlock.ResetState();								
									
			// After all entries are applied, one SYSDATA block reports the refresh: event 2 for
			// lobby, 22 for game with its UID, and 42 for session with both UIDs.
			messageBlock.ZU000000262=MessageType.SYSDATA;
			messageBlock.ZU000000269=0;
			messageBlock.ZU000000272="System";
			
			if(listType == PlayerListType.LobbyPlayerList)
			{
				messageBlock.ZU000000270=2;				
			}
			else if(listType == PlayerListType.GamePlayerList)
			{
				messageBlock.ZU000000270=22;

				messageBlock.ZU000000284.gameUid=gameUid;
			}
			else if(listType == PlayerListType.SessionPlayerList)
			{
				messageBlock.ZU000000270=42;

				messageBlock.ZU000000284.gameUid=gameUid;
				messageBlock.ZU000000284.sessionUid=sessionUid;
			}
			else if(listType == PlayerListType.ZonePlayerList)
			{
				messageBlock.ZU000000270=62;

				messageBlock.ZU000000284.gameUid=gameUid;
				messageBlock.ZU000000284.sessionUid=sessionUid;
				messageBlock.ZU000000284.reservedValue=zoneUid;
			}
			
			ZU000000135.ProcessMessage(messageBlock);		
		}

        /// <summary>
        /// A payload of exactly "0" only marks the list as received, with no entries and no
        /// handover. Otherwise, when auto-update is on, every '|' entry must parse with the
        /// nine-part session layout before the list is marked received and event 28 is handed over.
        /// </summary>
        private void UpdateSessionList(Message message)
        {
            byte[] rawData = (byte[])message.DATA;
            string text = System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Length);
         
			string[] entries=text.Split(new char[]{'|'});
			string[] parts=null;	
			
			bool failed = false;
            uint gameUid = 0;
            uint sessionUid = 0;

            if (text == "0")
            {
                lobbyClient.m_GameMngr.m_pSessionList.isSessionListReceived = true;
            }
            else if (!lobbyClient.m_GameMngr.m_pSessionList.IsSessionListAutoUpdate)
            {
                if (lobbyClient.ZU000000030.ZU000000027)
                    lobbyClient.ZU000000030.InsertMessage("W| Dropping Message | Received session list full update, while session list auto update already beed disabled");
            }				
			else 
			{							
				for(int i=0;i<entries.Length;i++)
				{
					parts=entries[i].Split(new char[]{'!'});

                    if (parts.Length != 9)
                    {
                        if (lobbyClient.ZU000000030.ZU000000027)
                            lobbyClient.ZU000000030.InsertMessage("W| Message processing | GSL F | GARBAGE | Invalid length to parse game session update!");

                        RegisterGarbage();
                        return;
                    }

					CGameSessionInfo session=new CGameSessionInfo();
					
					// Parses game UID				
					session.ZU000000067 = CommonHelper.StrToUInt(parts[0],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F | Unable to parse game UID!");
						RegisterGarbage();
						return;
					}					

					// Parses session UID
					session.ZU000000179 = CommonHelper.StrToUInt(parts[1],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F| Unable to parse session UID!");

						RegisterGarbage();
						return;
					}					

					// Parses session creator UID
					session.ZU000000310 = CommonHelper.StrToUInt(parts[2],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F | Unable to parse creator UID!");

						RegisterGarbage();
						return;
					}					

					// Parses session name
					session.ZU000000311=parts[3];

					// Parses session start state					
                    if (parts[4] == "1") session.ZU000000312 = true;
                    else if (parts[4] == "0") session.ZU000000312 = false;
                    else
                    {
                        if (lobbyClient.ZU000000030.ZU000000027)
                            lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F | Unable to parse is session started!");
						RegisterGarbage();
						return;
					}				

					session.maxPlayersCount = CommonHelper.StrToInt(parts[5],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F | Unable to parse session max players!");
						RegisterGarbage();
						return;
					}					

					session.playersCount = CommonHelper.StrToInt(parts[6],out failed);
					if(failed) 
					{
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL | Unable to parse session players count!");
						RegisterGarbage();
						return;
					}					
                    if (parts[7] == "1") session.isPrivate = true; 
                    else if (parts[7] == "0") session.isPrivate = false;
                    else
                    {
						if(lobbyClient.ZU000000030.ZU000000027)
							lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE | GSL F| Unable to parse is session private!");
						RegisterGarbage();
						return;
					}
					
					session.remarks=parts[8];						
										
					// Full-list entries are stored with true as the second argument, unlike the
					// single-session update.
					lobbyClient.m_GameMngr.m_pSessionList.PutSessionInfo(session, true);												
				}

				// Sets finishing pointer: done 			
				lobbyClient.m_GameMngr.m_pSessionList.isSessionListReceived=true;

				messageBlock.ResetState();					    									
					
				messageBlock.ZU000000262=MessageType.SYSDATA;
				messageBlock.ZU000000270=28;
				messageBlock.ZU000000269=0;
				messageBlock.ZU000000272="System";
				messageBlock.ZU000000284.gameUid=gameUid;
				messageBlock.ZU000000284.sessionUid=sessionUid;
					
				ZU000000135.ProcessMessage(messageBlock);					
			}	
		}

        #endregion
        
        #endregion

        /// <summary>
        /// Drains the queued data messages once; same work as m_ThreadMain.
        /// </summary>
        internal void Update() 
        {
			ProcessQueuedMessages();			
		}
    
		/// <summary>
		/// With a limit of 3, the first garbage sets the count to 0 and the fifth consecutive one
		/// reaches 4, which exceeds 3 and triggers the disconnect. The count keeps rising after
		/// that, so every further consecutive garbage message repeats event 84 until one message is
		/// accepted.
		/// </summary>
		private bool RegisterGarbage()
        {            
			if(lastWasGarbage)
			{
				garbageCount=garbageCount+1;
			}
            else
            {
                garbageCount = 0;
            }                 

			lastWasGarbage=true;
			garbageCalls++;
			
			if(garbageCount > lobbyClient.m_Setting.m_nMaxGarbageMessageContinuesFailsCount)
			{										
				// A fresh MessageState is used so that the shared messageBlock, which may be
				// half-filled by the caller, is not overwritten.
				MessageState disconnectBlock=new MessageState();
				disconnectBlock.ZU000000262=MessageType.SYSDATA;
				disconnectBlock.ZU000000270=84;
				disconnectBlock.ZU000000269=0;
				disconnectBlock.ZU000000272="SYSTEM";

                lobbyClient.MessageMngr.ProcessMessage(disconnectBlock);
				
				if(lobbyClient.ZU000000030.ZU000000027) 
					lobbyClient.ZU000000030.InsertMessage("CLIENT | Exceeds maximum garbage fails count | System requested to disconnect from host!");									
				
				// Set after the handover so that the client has the disconnect request even if the
				// event handling ignores it.
				lobbyClient.ZU000000038=true;

				return true;
			}
            else return false;            
		}

		private void Decrypt(ref byte[] data,int dataLength,ref byte[] key,ref byte[] iv,out byte[] output,ref EncryptionType encryption)
		{											
			output=null;

			// RSA
			if(encryption == EncryptionType.RSA)
			{									
			}
			// SHA512
			if(encryption == EncryptionType.SHA512)
			{								
			}
			// ASE
			if(encryption == EncryptionType.ASE)
			{												
			}			
			// Rijndael
			if(encryption == EncryptionType.RIJNDAEL)
			{				
				try
				{
				}
				catch
				{
					output=null;							
				}
			}			
			// TDS
			else if(encryption == EncryptionType.TDSE)
			{				
				try
				{
				}
				catch
				{
					output=null;
				}
			}
		}

		private void Decompress(ref byte[] data,ref int length,out byte[] output,ref CompressionType compression) 
		{						
			output=null;			
		}		
	}
}
