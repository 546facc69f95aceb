using System;
using System.Net.Sockets;

using EVLETIX.Net;
using EVLETIX.Net.Enum;
using ZCommon;

namespace EVLETIX.Net.Core
{
	///<summary>
	///This manager handling data packet sending activity.
	///</summary>
	public sealed class CSenderMngr
	{
		#region Class Member Declarations

			#region Private Members

			private LobbyClient _client;			//Client instance

				///<summary>
				///	LobbyClient outgoing message formatter
				/// </summary>
			internal PacketFormatter _formatter;

				///<summary>
				///	Outgoing message queue
				/// </summary>
			internal NetworkResourceSupplier _messageQueue;
			
				///<summary>
				///	Send arg for connection send operations. (.NET) (ASYNC)
				/// </summary>
			internal SocketAsyncEventArgs _sendArgs;
				///<summary>
				///	Send buffer for connection _sendArgs. 
				/// </summary>
			internal byte[] _sendBuffer;

				///<summary>
				///	Sending active?
				/// </summary>
			internal bool _isSending;

				///<summary>
				///	Bytes count written to send buffer.
				/// </summary>
			internal int _sendBufferLength;

				///<summary>
				///	Not empty send buffer?
				/// </summary>
			internal bool _hasPendingData;

				///<summary>
				///	Message packet data for CMETADATA packet.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MessageState _packetData;
			
				///<summary>
				///	Tempory TEXTDATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _textDataWriter;

				///<summary>
				///	Tempory CMETADATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _metaDataWriter;

				///<summary>
				///	Tempory BYTESDATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _bytesDataWriter;

				///<summary>
				///	Tempory OBJDATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _objectDataWriter;

				///<summary>
				///	Tempory FILEDATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _fileDataWriter;

				///<summary>
				///	Tempory EXTDATA packet with reusable memory space.
				///	To avoid extra memory usage on every send operation. 
				/// </summary>
			private MetaDataWriter _extDataWriter;

				/// <summary>
				/// Bytes count transfered on connecion _sendArgs
				/// </summary>
			internal int _connectionBytesSent;

				/// <summary>
				/// Bytes count transfered on this session.
				/// </summary>
			internal int _sessionBytesSent;

				///<summary>
				///	Tick count for last send message time processed.
				/// </summary>
			internal int _lastSendTick;

				///<summary>
				///	Flag, to identify of send bytes succeed ( .NET - ASYNC).
				/// </summary>
			internal bool _lastSendFailed;

				///<summary>
				///	Maximum fail send count before terminating network session entirely.
				/// </summary>
			internal int _sendFailLimit;

				///<summary>
				///	Send failed count bytes count
				/// </summary>
			internal int _sendFailCount;

				///<summary>
				///	Maximum consecutive send fails before requesting to abort the network session.
				/// </summary>
			internal int _maxSendFails;

			internal PacketFormatter m_Transmitter { get { return _formatter; } }
			internal PacketFormatter ZU000000063 { get { return _formatter; } }
			internal byte[] m_pOverHeadedMessageBuffer { get { return _sendBuffer; } set { _sendBuffer = value; } }
			internal bool _pushData_(byte[] data, int length, bool sendNow) { return SendBytes(data, length, sendNow); }
			internal void ResetState() { SetDefault(); }
			internal void m_ThreadMain() { ProcessSending(); }
			internal void m_Dispose() { CleanUp(); }

			#endregion

		#endregion

		#region Public Member

			/// <summary>
			///	Instantiate managed flood protector (sending buffered messages)
			/// </summary>
		internal bool _useFloodProtector = false;			

		#endregion

		#region Class Constructor
		internal CSenderMngr(LobbyClient client)
		{
			_client = client;

			_formatter		= new PacketFormatter(client);
			_messageQueue		= new NetworkResourceSupplier(_client.m_Setting.ZU000000079);
			_sendBuffer		= null;
			_sendArgs		= new SocketAsyncEventArgs();

			_packetData		= new MessageState();
			_textDataWriter		= new MetaDataWriter();
			_metaDataWriter		= new MetaDataWriter();
			_bytesDataWriter		= new MetaDataWriter();
			_objectDataWriter		= new MetaDataWriter();
			_fileDataWriter		= new MetaDataWriter();
			_extDataWriter		= new MetaDataWriter();

			SetDefault();
		}
		#endregion

		#region Class Core Methods

			#region Public Methods

			///<summary>
			///	Sends a data packet containing one string that has its compression and anti-cheat settings modified according to the specifications provided by the user.
			///</summary>
			public bool SendMetaData(MetaDataWriter metaData)
			{
				if (metaData.ZU000000278 == null || metaData.ZU000000278 == "")
				{
					return false;
				}

				//Construct data packet
				return ConstructAndSendPacket(MessageType.CMETADATA, metaData);
			}

			///<summary>
			///	Sends a data packet containing one string that has its compression and anti-cheat settings modified according to the specifications provided by the user.
			///</summary>
			public bool SendTextData(TextDataWriter textData)
			{
				if (textData.TEXTDATA == null || textData.TEXTDATA == "")
				{
					if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("W| SenderMngr.SendTextData() | Cannot send empty text data!");
					return false;
				}

				//Construct data packet in message
				_textDataWriter.ZU000000279		= textData.TEXTDATA;
				_textDataWriter.SenderUID		= textData.SenderUID;
				_textDataWriter.Command			= textData.Command;
				_textDataWriter.Tag				= textData.Tag;
				_textDataWriter.SendScheme		= textData.SendScheme;
				_textDataWriter.CompressionType	= textData.CompressionType;
				_textDataWriter.EncryptionType	= textData.EncryptionType;
				_textDataWriter.ZU000000268		= textData.ZU000000268;

				return ConstructAndSendPacket(MessageType.TEXTDATA, _textDataWriter);
			}

			///<summary>
			///	Send a data packet containing bytes that has its compression and anti-cheat settings modified according to the specifications provided by the user.
			///</summary>
			public bool SendBytesData(BytesDataWriter bytesData)
			{
				if (bytesData.BYTESDATA == null || bytesData.BYTESDATA.Length == 0)
				{
					return false;
				}

				//Construct data packet in message
				_bytesDataWriter.ZU000000280	= bytesData.BYTESDATA;
				_bytesDataWriter.SenderUID		= bytesData.SenderUID;
				_bytesDataWriter.Command			= bytesData.Command;
				_bytesDataWriter.Tag				= bytesData.Tag;
				_bytesDataWriter.SendScheme		= bytesData.SendScheme;
				_bytesDataWriter.CompressionType	= bytesData.CompressionType;
				_bytesDataWriter.EncryptionType	= bytesData.EncryptionType;
				_bytesDataWriter.ZU000000268		= bytesData.ZU000000268;

				return ConstructAndSendPacket(MessageType.BYTESDATA, _bytesDataWriter);
			}

			///<summary>
			///	Send a data packet containing serializable structure or calss that has its compression and anti-cheat settings modified according to the specifications provided by the user.
			///</summary>
			public bool SendObjectData(ObjectDataWriter objectData)
			{
				if (objectData.OBJECT == null)
				{
					return false;
				}

				_formatter.ZU000000369.Flush();
				_formatter.ZU000000369.SetLength(0);
				_formatter.ZU000000369.Position = 0;
				_formatter.ZU000000367.Serialize(_formatter.ZU000000369, objectData.OBJECT);

				//Construct data packet in message
				_objectDataWriter.ZU000000280		= _formatter.ZU000000369.ToArray();
				_objectDataWriter.SenderUID		= objectData.SenderUID;
				_objectDataWriter.Command			= objectData.Command;
				_objectDataWriter.Tag				= objectData.Tag;
				_objectDataWriter.SendScheme		= objectData.SendScheme;
				_objectDataWriter.CompressionType	= objectData.CompressionType;
				_objectDataWriter.EncryptionType	= objectData.EncryptionType;
				_objectDataWriter.ZU000000268		= objectData.ZU000000268;
				
				return ConstructAndSendPacket(MessageType.OBJDATA, _objectDataWriter);
			}

			#endregion

			#region Internal Methods

			/// <summary>
			/// Reinitiazlize all private members to default state.
			/// </summary>
			internal void SetDefault()
			{
				_packetData.ResetState		();	
				_textDataWriter.SetDefault		();	
				_metaDataWriter.SetDefault		();	
				_bytesDataWriter.SetDefault		();	
				_objectDataWriter.SetDefault		();	
				_fileDataWriter.SetDefault		();	
				_extDataWriter.SetDefault		();	

				_connectionBytesSent = 0;	
				_sessionBytesSent = 0;	

				_lastSendTick = 0;
				_sendBufferLength = 0;
				_hasPendingData = false;
				_isSending = false;	
				if (_maxSendFails < 1) _maxSendFails = 5;
				_lastSendFailed = false;	
				_sendFailCount = 0;
			}

			/// <summary>
			///	Clean up for client.
			/// </summary>
			internal void CleanUp()
			{
				if (_formatter != null)
				{
					_formatter.Dispose();	
					_formatter = null;

					_sendArgs.Dispose			();	
					_sendArgs = null;	

						_messageQueue.Dispose		();	
						_messageQueue = null;	

						_packetData.Dispose	();	
						_packetData = null;	
						_textDataWriter.Dispose	();	
						_textDataWriter = null;	
						_metaDataWriter.Dispose	();	
						_metaDataWriter = null;	
						_bytesDataWriter.Dispose	();	
						_bytesDataWriter = null;	
						_objectDataWriter.Dispose	();	
						_objectDataWriter = null;	
						_fileDataWriter.Dispose	();	
						_fileDataWriter = null;	
						_extDataWriter.Dispose	();	
						_extDataWriter = null;	

					_sendBuffer = null;

					if (_client.ZU000000030.ZU000000027)
					{
						_client.ZU000000030.InsertMessage("M| Sender Manager | Successfully cleaned up and terminate services.");
					}

					_client = null;
				}
			}

			///<summary>
			///	Perform packet sending. Triggered by client's clock tread.
			///</summary>
			internal void ProcessSending()
			{
				if (! (_client.m_boClientServiceStarted && !_client.ZU000000038 && _client.m_boConnected) || _isSending) return;
				int p_ldt_nextSendTime = _lastSendTick + _client.m_Setting.ZU000000082;

				int p_tickCt = Environment.TickCount;

				BufferQueuedMessages();	// Buffer messages
				ProcessPingPong();	// Then check ping pong 

				if (p_tickCt < p_ldt_nextSendTime) return;

				if (_hasPendingData)
				{
					SendBytes(_sendBuffer, _sendBufferLength, false);	//Perform asynchronous sending

					_sendBufferLength = 0;
					_hasPendingData = false;
					_lastSendTick	= p_tickCt;	
				}
				else
				{
					_messageQueue.ActiveCount = 0;	
					_messageQueue.Sequence			= 0;	
				}
			}

			///<summary>
			///	Copy packets from buffer message queue (_queuedMessages) into 
			///	sending buffer(_sendBuffer) if enough space is avaible.
			///</summary>
			internal void BufferQueuedMessages()
			{
				if (_messageQueue.ActiveCount < 1) return;

				if (_messageQueue.ActiveCount > 0)
				{
					_messageQueue.Reorder();

					BroadcastSlot p_ldt_buffer = null;
					int p_ldt_tickCt = Environment.TickCount;

						int p_ldt_buffer_resize = _sendBuffer.Length;

					int p_ldt_queuedMsg = _messageQueue.Slots.Count;
					int p_ldt_segmentLength = 0;
					int p_ldt_copyMsgIndex = 0;
					int p_ldt_availableCopyLength = 0;
					int p_ldt_nextAvailablePacketCopyMsgIndex = 0;

					int i = 0;
					for (; i < p_ldt_queuedMsg; ++i)
					{
						if (_messageQueue.Slots[i].IsAvailable)
						{
							break;
						}


						p_ldt_buffer = _messageQueue.Slots[i];	
						p_ldt_segmentLength = p_ldt_buffer.Packets.Length;	

						p_ldt_copyMsgIndex = -1;
						for (int k = 0; k < p_ldt_segmentLength; ++k)	
						{
							if (! p_ldt_buffer.Packets[k].Flagged)
							{
								p_ldt_copyMsgIndex = k;
								break;
							}
						}
						
						if (p_ldt_copyMsgIndex < 0)		//All parts send
						{
							_messageQueue.Recycle(p_ldt_buffer);	
							continue;
						}
	
						p_ldt_availableCopyLength = p_ldt_buffer_resize - _sendBufferLength;	
						if (p_ldt_availableCopyLength < 64)
						{
							break;
						}
						if (p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Data.Length >= p_ldt_availableCopyLength)
						{
							break;
						}
						else	//Space available to store more send queues
						{
							p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Flagged = true;						

							if (p_ldt_buffer.Packets.Length > 1)
							{
								if (_client.ZU000000030.ZU000000027)
								{
									_client.ZU000000030.InsertMessage(" SENDING PART No. = " + p_ldt_copyMsgIndex + " Bytes Length = " + p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Data.Length);
								}
							}

							//Copy
							for (int j = 0; j < p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Data.Length; ++j)	
							{
								_sendBuffer[_sendBufferLength + j] = p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Data[j];	
							}
							//Set last index of sendBuffer ccontent
							_sendBufferLength += p_ldt_buffer.Packets[p_ldt_copyMsgIndex].Data.Length;	

							//Find if the same queued message has its next part need to be send
							p_ldt_nextAvailablePacketCopyMsgIndex = -1;
							for (int k = 0; k < p_ldt_segmentLength; ++k)	
							{
								if (! p_ldt_buffer.Packets[k].Flagged)
								{
									p_ldt_nextAvailablePacketCopyMsgIndex = k;
									break;
								}
							}

							//Remove if all copied
							if (p_ldt_nextAvailablePacketCopyMsgIndex < 0)	
							{
								_messageQueue.Recycle(p_ldt_buffer);	
							}
							else
							{
								if (p_ldt_copyMsgIndex != (p_ldt_buffer.Packets.Length-1))
								{
									--i;	
								}
							}
						}
					}
				}

				if (_sendBufferLength == 0) return;
				_hasPendingData = true;
			}

			///<summary>
			/// Socket sending operation.
			/// </summary>
			internal bool SendBytes(byte[] data, int length, bool sendNow)
			{
				if (_client == null || _client.m_boAborting == true)
				{
					return false;
				}

				if (_client.ZU000000038)
				{
					return false;
				}

				bool p_ldt_hasError = false;
				if (sendNow)	// Send now
				{
					int p_ldt_sended = 0;
					try
					{
						p_ldt_sended = _client.m_Setting.ZU000000129.Send(data);
					}
					catch
					{
						p_ldt_hasError = true;	// Handled automatically
					}

					if (!p_ldt_hasError && p_ldt_sended < data.Length)
					{
						if (_client.ZU000000030.ZU000000027)
						{
							_client.ZU000000030.InsertMessage("W|CLIENT| SENDED BYTES NOT COMPLETED | Bytes length = " + data.Length.ToString() + " | Sended = " + p_ldt_sended.ToString());
							_client.ZU000000030.InsertMessage("M|CLIENT| Saving remaining bytes for resending");
						}

						//Resend remaining bytes
						byte[] p_ldt_remainingSend = new byte[data.Length - p_ldt_sended];
						for (int p_opt_z = 0; p_opt_z < p_ldt_remainingSend.Length; ++p_opt_z) p_ldt_remainingSend[p_opt_z] = data[p_ldt_sended + p_opt_z];

						int p_opt_seq = 1;
						while(true)
						{
							try
							{
								p_ldt_sended = 0;
								p_ldt_sended = _client.m_Setting.ZU000000129.Send(p_ldt_remainingSend);
							}
							catch
							{
								if (_client.ZU000000030.ZU000000027)
								{
									_client.ZU000000030.InsertMessage("E|CLIENT| SYNCHRNOUS | Failed to start sending messages | Fails Count = " + _sendFailCount);
								}

								if (IncreaseSendFailCount())
								{
									return false;									
								}
							}

							if (p_ldt_sended == p_ldt_remainingSend.Length)
							{
								break;
							}
							else
							{
								if (_client.ZU000000030.ZU000000027) 
								{
									_client.ZU000000030.InsertMessage("E|CLIENT| SYNCHRONOUS | Sending remaining bytes | Ctr : " + p_opt_seq);								
								}

								byte[] p_ldt_remainingSend2 = new byte[p_ldt_remainingSend.Length - p_ldt_sended];
								for (int p_opt_z = 0; p_opt_z < p_ldt_remainingSend2.Length; ++p_opt_z) p_ldt_remainingSend2[p_opt_z] = p_ldt_remainingSend[p_ldt_sended + p_opt_z];

								p_ldt_remainingSend = p_ldt_remainingSend2;							
								++p_opt_seq;
							}
						}
					}
				}
				else
				{
					_isSending = true;
					_sendArgs.SetBuffer(data, 0, length);
					_sendArgs.Completed += SendCompleted;
					try
					{
						if (!_client.m_Setting.ZU000000129.SendAsync(_sendArgs))
						{
							SendCompleted(_client.m_Setting.ZU000000129, _sendArgs);	// completed at once: handle it now
						}
					}
					catch
					{
						p_ldt_hasError = true;
					}
				}
				
				if (p_ldt_hasError)
				{
					if (_client.ZU000000030.ZU000000027) 
					{
						_client.ZU000000030.InsertMessage("NETLIB|E| Failed to start sending messages | Fails Count = " + _sendFailCount);
					}

					IncreaseSendFailCount();

					//Remove method
					_sendArgs.Completed -= SendCompleted;
					_isSending = false;
					return false;
				}

				return true;
			}

			private void SendCompleted(object sender, SocketAsyncEventArgs e)
			{
				if (e.SocketError != SocketError.Success)		//Send failed
				{
					if (_client.ZU000000030.ZU000000027)
					{
						_client.ZU000000030.InsertMessage("NETLIB|E| Failed on send completed | " + e.SocketError.ToString() + " | Fails Count = " + _sendFailCount);
					}

					IncreaseSendFailCount();

					//Remove method
					e.Completed -= SendCompleted;
					_isSending = false;


				}
				else
				{
					if (_client.ZU000000030.ZU000000027 && _client.m_Setting.ZU000000091)
					{
						string p_ldt_data = "X";
						_client.ZU000000030.InsertMessage("NETLIB|S| SENDED | Size " + e.BytesTransferred + " | DATA = " + p_ldt_data);
					}

					//Remove method
					e.Completed -= SendCompleted;

					_lastSendFailed = false;
					_isSending = false;
				}
			}

			/// <summary>
			/// Increase timeout ctr when send failed.
			/// </summary>
			/// <returns>True if timeout ctr reached to limit.</returns>
			internal bool IncreaseSendFailCount()
			{
				if (_lastSendFailed)
				{
					++_sendFailCount;
				}
				else
				{
					_sendFailCount = 0;	//Set to 0
				}
				_lastSendFailed = true;	

				if (_sendFailCount > _maxSendFails)
				{
					//Raise system message
					MessageState p_ldt_sysMsg = new MessageState();
					p_ldt_sysMsg.ZU000000262 = MessageType.SYSDATA;
					p_ldt_sysMsg.ZU000000270 = CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_MAXSENDFAIL;

					p_ldt_sysMsg.ZU000000269 = 0;	
					p_ldt_sysMsg.ZU000000272 = "SYSTEM";

					_client.MessageMngr.ProcessMessage(p_ldt_sysMsg);

					if (_client.ZU000000030.ZU000000027)
					{
						_client.ZU000000030.InsertMessage("NETLIB|M| Reaches maximum send fails count.");
						_client.ZU000000030.InsertMessage("NETLIB|M| SYSTEM REQUESTED TO ABORT NETWORK OPERATION.");
						_client.ZU000000030.InsertMessage("NETLIB|M| Expect system message : CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_MAXSENDFAIL");
					}
					_client.ZU000000038 = true;	
					
					return true;
				}

				return false;
			}




			internal void ProcessPingPong()
			{
				int p_ldt_pingInterval = _client.ZU000000034.PingPongTimeOut.SendPingMs;
				int p_ldt_tickCt = Environment.TickCount;

				if (p_ldt_pingInterval > 0 && _client.m_boConnected)
				{
					if (_client.ZU000000034.ZU000000282)	
					{
						int p_opt_nextTimeout = _client.ZU000000034.ZU000000283 + _client.ZU000000034.PingPongTimeOut.MaxPongTimeoutMs;
						if (p_ldt_tickCt > p_opt_nextTimeout)
						{
							//Raise timeout new message
							MessageState p_ldt_sysMsg = new MessageState();
							p_ldt_sysMsg.ZU000000262 = MessageType.SYSDATA;
							p_ldt_sysMsg.ZU000000270 = CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_PINGPONG_TIMEOUT;

							_client.MessageMngr.ProcessMessage(p_ldt_sysMsg);
							if (_client.ZU000000030.ZU000000027)
							{
								_client.ZU000000030.InsertMessage("NETLIB|M| Reaches maximum timeout to received PONG response from servert.");
								_client.ZU000000030.InsertMessage("NETLIB|M| SYSTEM REQUESTED TO ABORT NETWORK OPERATION.");
								_client.ZU000000030.InsertMessage("NETLIB|M| Expect system message : CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_PINGPONG_TIMEOUT");
							}
						}
					}
					else	//Send new ping request
					{
						if (p_ldt_tickCt > _client.ZU000000034.ZU000000283 + p_ldt_pingInterval)	
						{
							_client.ZU000000034.ZU000000283 = p_ldt_tickCt;

						if (_client.ZU000000034.PingPongTimeOut.PiggyBackData != null && _client.ZU000000034.PingPongTimeOut.PiggyBackType > 0)
						{
							//Serialize object
							byte[] p_ldt_pingPacketHead = System.Text.UTF8Encoding.UTF8.GetBytes("[BEGCPIN|".ToCharArray());

							byte[] p_ldt_obj = null;
							using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
							{
								_client.ZU000000062._formatter.ZU000000367.Serialize(ms, _client.ZU000000034.PingPongTimeOut.PiggyBackData);
								p_ldt_obj = ms.ToArray();
							}

							string p_ldt_type = _client.ZU000000034.PingPongTimeOut.PiggyBackType.ToString();
							byte[] p_ldt_pingPacketFoot = System.Text.UTF8Encoding.UTF8.GetBytes(("|" + p_ldt_type + "|CPINEND]").ToCharArray());

							byte[] p_ldt_packet = new byte[p_ldt_pingPacketHead.Length + p_ldt_obj.Length + p_ldt_pingPacketFoot.Length];
							System.Buffer.BlockCopy(p_ldt_pingPacketHead, 0, p_ldt_packet, 0, p_ldt_pingPacketHead.Length);
							System.Buffer.BlockCopy(p_ldt_obj, 0, p_ldt_packet, p_ldt_pingPacketHead.Length, p_ldt_obj.Length);
							System.Buffer.BlockCopy(p_ldt_pingPacketFoot, 0, p_ldt_packet, p_ldt_pingPacketHead.Length + p_ldt_obj.Length, p_ldt_pingPacketFoot.Length);

							_client.ZU000000062.SendBytes(p_ldt_packet, p_ldt_packet.Length, true);
						}
						else
						{
							_client.ZU000000062.SendBytes(NetHelper.PING_PACKET, NetHelper.PING_PACKET.Length, true);
						}

							_client.ZU000000034.ZU000000282 = true;	// Set as sended and waiting response
						}
					}
				}
			}

			#endregion

			#region Private Methods

			/// <summary>
			///	Create packet from settings set by UDPDataWriter and also appllies preferred security settings.
			/// </summary>
			internal bool ConstructAndSendPacket(MessageType messageType, MetaDataWriter metaData)
			{
				if (!_client.m_boClientServiceStarted || _client.ZU000000038) return false;

				uint p_ldt_refStamp = 0;
				int p_ldt_refStampSaltId = 0;
				if (messageType != MessageType.TEXTDATA && messageType != MessageType.CRITICAL)		
				{
					p_ldt_refStamp	= _formatter.NextReferenceStamp();	//Construct reference stamp
					p_ldt_refStampSaltId = _formatter.ZU000000370;	//record the latest stamp salt id.
				}

				//Auto assign compression & encryption option
				if (metaData.CompressionType == CompressionType.Any)
				{
					int p_opt_rnd = ZCommon.CommonHelper.RANDOM_I(1, 50, 2);
					if (p_opt_rnd > 25)
						metaData.CompressionType = CompressionType.GZIP;
					else
						metaData.CompressionType	= CompressionType.LZIP;
				}

				if (metaData.EncryptionType == EncryptionType.Any)
				{
					int p_opt_rnd = ZCommon.CommonHelper.RANDOM_I(1, 100, 2);
					if (p_opt_rnd < 20)
						metaData.EncryptionType = EncryptionType.ASE;
					else if (p_opt_rnd < 40)
						metaData.EncryptionType = EncryptionType.RIJNDAEL;
					else if (p_opt_rnd < 60)
						metaData.EncryptionType = EncryptionType.RSA;
					else if (p_opt_rnd < 80)
						metaData.EncryptionType = EncryptionType.SHA512;
					else if (p_opt_rnd < 100)
						metaData.EncryptionType = EncryptionType.TDSE;
				}

				//Construct packet from meta data
				_packetData.ResetState();	
				_packetData.ZU000000269		= metaData.SenderUID;

				if (_packetData.ZU000000269 == 0)
				{
					_packetData.ZU000000269		= _client.ZU000000098.ZU000000180;
					_packetData.ZU000000272		= _client.ZU000000098.playerName;
				}
				else
				{
					CPlayer p_ldt_player = null;
					if (p_ldt_player == null && _client.SessionMngr.SESSIONJOINED)
					{
						p_ldt_player = _client.SessionMngr.ZU000000055.GetPlayer(metaData.SenderUID);
						if (p_ldt_player != null) _packetData.ZU000000272 = p_ldt_player.playerName;
					}
					else if (p_ldt_player == null && _client.GameMngr.m_boRoomJoined)
					{
						p_ldt_player = _client.GameMngr.ZU000000055.GetPlayer(metaData.SenderUID);
						if (p_ldt_player != null) _packetData.ZU000000272 = p_ldt_player.playerName;
					}
					else if (p_ldt_player == null)
					{
						p_ldt_player = _client.ZU000000099.ZU000000055.GetPlayer(metaData.SenderUID);
						if (p_ldt_player != null) _packetData.ZU000000272 = p_ldt_player.playerName;
					}
				}

				_packetData.ZU000000262	= messageType;
				_packetData.ZU000000263		= p_ldt_refStamp;	//For text, & critial warning no need to calculate reference stamp - not ensured by system
				_packetData.ZU000000264		= p_ldt_refStampSaltId;
				_packetData.ZU000000270			= metaData.Command;	
				_packetData.ZU000000271				= metaData.Tag;		

				if (metaData.Tag != null && metaData.Tag != "")
				{
					bool p_ldt_usedRs = false;
					if (_packetData.ZU000000271.Contains("["))
					{
						_packetData.ZU000000271 = _packetData.ZU000000271.Replace("[", ",");
						p_ldt_usedRs = true;
					}	
					if (_packetData.ZU000000271.Contains("]"))
					{
						_packetData.ZU000000271 = _packetData.ZU000000271.Replace("]", ",");
						p_ldt_usedRs = true;
					}	
					if (_packetData.ZU000000271.Contains("|"))
					{
						_packetData.ZU000000271 = _packetData.ZU000000271.Replace("|", ",");
						p_ldt_usedRs = true;
					}	
					if (_packetData.ZU000000271.Contains(":"))
					{
						_packetData.ZU000000271 = _packetData.ZU000000271.Replace(":", ",");
						p_ldt_usedRs = true;
					}	

					if (p_ldt_usedRs)
					{
						if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("W| ConstructPacketFromData | System replaces reserved character from Tag with (,)");
					}
				}

				_packetData.ZU000000267			= (int)metaData.SendScheme;

				if (metaData.CompressionType == CompressionType.None)	
				{
					_packetData.SysFlag			= false;	
					_packetData.SysValue	= 0;
				}
				else
				{
					_packetData.SysFlag			= true;	
					_packetData.SysValue	= (int)metaData.CompressionType;	
				}

				if (metaData.EncryptionType == EncryptionType.None)	
				{
					_packetData.SysFlag2				= false;	
					_packetData.ReadSysDataStep	= 0;
				}
				else
				{
					_packetData.SysFlag2				= true;	
					_packetData.ReadSysDataStep	= (int)metaData.EncryptionType;	
				}

				_packetData.ZU000000268		= metaData.ZU000000268;	

				if (messageType == MessageType.CMETADATA)
				{
					_packetData.ZU000000278		= metaData.ZU000000278;		
				}
				else if (messageType == MessageType.BYTESDATA)
				{
					_packetData.ZU000000280	= metaData.ZU000000280;		
				}
				else if (messageType == MessageType.OBJDATA)
				{
					_packetData.ZU000000280	= metaData.ZU000000280;		
				}
				else if (messageType == MessageType.TEXTDATA)
				{
					_packetData.ZU000000279		= metaData.ZU000000279.Trim();
					bool p_ldt_usedR = false;
					if (_packetData.ZU000000279.Contains("["))
					{
						_packetData.ZU000000279 = _packetData.ZU000000279.Replace("[", "?");
						p_ldt_usedR = true;
					}	
					if (_packetData.ZU000000279.Contains("]"))
					{
						_packetData.ZU000000279 = _packetData.ZU000000279.Replace("]", "?");
						p_ldt_usedR = true;
					}

					if (p_ldt_usedR)
					{
						if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("W| ConstructPacketFromData | System replaces reserved character [,] from TEXTDATA with ?");
					}
				}

				BroadcastPacket[] p_ldt_segments = _formatter.CreateSegments(_packetData);	//Generate copies from the actual packet.
						
				if (p_ldt_segments == null)
				{
					return false;
				}

				//Send to server
				if (metaData.SendScheme == SendScheme.Announce)
				{
					_packetData.DataUid	= 0;	
					_packetData.DataText	= "Broadcast";
					if (_client.ZU000000103.IsAnnouncerServiceStarted && _client.ZU000000103.ZU000000006)
					{
						for (int i = 0; i < p_ldt_segments.Length; ++i)
						{
							_client.ZU000000103.SendBytesToAnnouncer(p_ldt_segments[i].Data);
						}
						p_ldt_segments = null; 
					}
					else
					{
						if (_client.ZU000000030.ZU000000027) _client.ZU000000030.InsertMessage("W|CLIENT| Failed sending announce message while announcer is not yet started servicing or announcing!");
					}
					return true;
				}
				//Call server
				if (_packetData.ZU000000267 == 2)	//No reliability
				{
					for (int i = 0; i < p_ldt_segments.Length; ++i)
					{
						_client.ZU000000062.SendBytes(p_ldt_segments[i].Data, p_ldt_segments[i].Data.Length, true);
						p_ldt_segments[i].Flagged = true;
					}
				}
				else	//Queue for buffered sending
				{			
					_messageQueue.Push((_packetData.ZU000000267 == 1) ? true : false, p_ldt_segments); 
				}

				return true;
			}

			#endregion



		#endregion
	}
}
