/*
 * Reassembles incoming message blocks into RawMessage entries held in a MessageQueue, then hands
 * finished messages to readers through ReadMessage. ProcessMessage and its aliases send each block
 * down one of two paths. A block with ReadMsgFlag set and a nonzero ReadMsgOffset goes to
 * ProcessPartialMessage. Any other block goes to ProcessCompleteMessage, which reserves a new
 * table slot. A split message's later parts are located by Find, checked against the counts stored
 * from its first part, and slotted in order. The last part triggers joining, a length check,
 * conversion by message type, and Commit. A single instance serves either a server or a client,
 * chosen by the constructor; isServer then picks whose logger and settings are used.
 */
namespace EVLETIX.Net.Core
{
	using System;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;

	using EVLETIX.Net.Enum;

	/// <summary>
	/// [CLASS] Internal EVLETIX message handler.
	/// </summary>
	public sealed class MessageMngr
	{
		/// <summary>
		/// Internal use only. Lobby Server instance reference.
		/// </summary>
		private LobbyServer lobbyServer;
		/// <summary>
		/// Internal use only. Lobby Client instance reference.
		/// </summary>
		private LobbyClient lobbyClient;
		/// <summary>
		/// Internal use only.
		/// </summary>
		private bool isServer;
		/// <summary>
		/// Internal use only.
		/// </summary>
		internal MessageQueue messageTable;
		/// <summary>
		/// Internal use only. Incomplete message factory.
		/// </summary>
		internal MessageQueue partialMessageTable;
		/// <summary>
		/// Internal use only.
		/// </summary>
		internal bool reservedFlag;
		/// <summary>
		/// Internal use only.
		/// </summary>
		internal uint tableCapacity;
		/// <summary>
		/// Internal use only.
		/// </summary>
		internal uint partialTableCapacity;
		/// <summary>
		/// [REF] Avaliable message table status.
		/// </summary>
		internal MessengerStatus tableStatus;
		/// <summary>
		/// Internal use only.
		/// </summary>
		private BinaryFormatter binaryFormatter;
		/// <summary>
		/// Internal use only.
		/// </summary>
		private MemoryStream memoryStream;
		/// <summary>
		/// Internal use only. The message table under the names its callers use; the critical replies (pending list) wait in it too.
		/// </summary>
		internal MessageQueue m_pendingList { get { return this.messageTable; } }
		/// <summary>
		/// Both properties hand out the same queue as messageTable, so after CleanUp they return
		/// null.
		/// </summary>
		internal MessageQueue MessageTable { get { return this.messageTable; } }
		/// <summary>
		/// Internal use only. Entry points of a received or system message block.
		/// </summary>
		internal bool _Z_ProcessMessage ( MessageState incoming ) { return this.ProcessMessage(incoming); }
		/// <summary>
		/// AddMessage, SetMessageData and _Z_ProcessMessage all forward unchanged, so any routing
		/// change in ProcessMessage affects every caller.
		/// </summary>
		internal bool AddMessage ( MessageState incoming ) { return this.ProcessMessage(incoming); }
		internal bool SetMessageData ( MessageState incoming ) { return this.ProcessMessage(incoming); }
		/// <summary>
		/// After either call messageTable is null, so ProcessMessage, ReadMessage and
		/// MessageIsAvailable must not be called on this instance again.
		/// </summary>
		internal void Dispose () { this.CleanUp(); }
		internal void _Z_CleanUp () { this.CleanUp(); }

		/// <summary>
		/// [Constructor] Lobby Server specialized constructor.
		/// </summary>
		internal MessageMngr (LobbyServer server)
		{
			this.lobbyServer = server;
			this.isServer = true;
			// Both queues are built from the same server setting ZU000000081; the capacity fields
			// below are set separately and are not passed to either queue.
			this.messageTable = new MessageQueue(this.lobbyServer.serverSettings.ZU000000081);
			this.partialMessageTable = new MessageQueue(this.lobbyServer.serverSettings.ZU000000081);
			this.tableCapacity = 1000;
			this.partialTableCapacity = 1000;
			// The status object receives the server and a null client; ReadMessage adds to its
			// readCount and readBytes.
			this.tableStatus = new MessengerStatus(server,null);
			this.binaryFormatter = new BinaryFormatter();
			// One stream and one formatter per manager, reused by every object deserialization;
			// each use rewinds to position 0 before writing.
			this.memoryStream = new MemoryStream();
		}

		/// <summary>
		/// [Constructor] Lobby Client specialized constructor.
		/// </summary>
		/// <param name="client"></param>
		internal MessageMngr ( LobbyClient client )
		{
			this.lobbyClient = client;
			this.isServer = false;
			// The client variant builds only messageTable, from the client setting
			// m_Setting.ZU000000081; partialMessageTable and both capacity fields keep their
			// default values.
			this.messageTable = new MessageQueue(this.lobbyClient.m_Setting.ZU000000081);
			this.tableStatus = new MessengerStatus(null,client);
			this.binaryFormatter = new BinaryFormatter();
			this.memoryStream = new MemoryStream();
		}

		/// <summary>
		/// [INTERNAL METHOD] Clean up networking state.
		/// </summary>
		internal void CleanUp ()
		{
			// Each resource is guarded by a null check and nulled after release, so a second
			// CleanUp does nothing.
			if ( this.messageTable != null ) {
				this.messageTable.Dispose();
				this.messageTable = null;
			}
			if ( this.memoryStream != null ) {
				// The stream is flushed and closed before it is disposed and dropped; the
				// formatter needs no disposal and is simply released.
				this.memoryStream.Flush();
				this.memoryStream.Close();
				this.memoryStream.Dispose();
				this.memoryStream = null;
			}
			if ( this.binaryFormatter != null ) {
				this.binaryFormatter = null;
			}
			if ( this.tableStatus != null ) {
				this.tableStatus._Z_CleanUp();
				this.tableStatus = null;
			}
		}

		/// <summary>
		/// [INTERNAL METHOD] Process new message. It get a message manager's new message instance from current message then assign required fields. Returning true if process successed.
		/// </summary>
		/// <param name="incoming">
		/// Incoming Message to be process.
		/// </param>
		internal bool ProcessMessage ( MessageState incoming )
		{
			// Diagnostic only: logs part ReadMsgOffset of DataInt2, and only when the owner's
			// ZU000000030.ZU000000027 flag and setting ZU000000092 are both true.
			if( this.isServer ) {
				if( this.lobbyServer.ZU000000030.ZU000000027 && lobbyServer.serverSettings.ZU000000092 ) {
					this.lobbyServer.ZU000000030.InsertMessage("SAVE TO MESSAGE PART NO. = " + incoming.ReadMsgOffset.ToString() + " of " + incoming.DataInt2.ToString());
				}
			}
			else {
				if( this.lobbyClient.ZU000000030.ZU000000027 && lobbyClient.m_Setting.ZU000000092 ) {
					this.lobbyClient.ZU000000030.InsertMessage("SAVE TO MESSAGE PART NO. = " + incoming.ReadMsgOffset.ToString() + " of " + incoming.DataInt2.ToString());
				}
			}
			// Example: ReadMsgFlag true with offset 0 is a first part and reserves a new slot;
			// offset 2 is a later part. A block with ReadMsgFlag false always takes the complete
			// path.
			if ( incoming.ReadMsgFlag && incoming.ReadMsgOffset > 0 ) {
				return this.ProcessPartialMessage(incoming);
			}
			else {
				return this.ProcessCompleteMessage(incoming);
			}
		}
		
		/// <summary>
		/// Internal use only. Process partial message.
		/// </summary>
		private bool ProcessPartialMessage ( MessageState incoming )
		{
			// The first part must have been stored with the same type, ZU000000263, ZU000000264
			// and ZU000000269, or this part is dropped.
			RawMessage temp = this.messageTable.Find(incoming.ZU000000262,incoming.ZU000000263,incoming.ZU000000264,incoming.ZU000000269);
			if ( temp == null ) 
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("E| Dropping Message parts | 1st part of original message not found!");
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("E| Dropping Message parts | 1st part of original message not found!");
				}
				return false;
			}

			// All four checks run so each failure gets logged; flag keeps the last failing check,
			// and any nonzero value drops the part. Example: a first part with ItemsCount 3 and
			// Offset 0 requires the next part to carry ReadMsgOffset 1, DataInt2 3, and a
			// ReadSysDataOffset equal to the stored Length.
			int flag = 0;
			if ( incoming.ReadMsgOffset >= temp.ItemsCount ) 
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("E| Dropping message | Parts No. should not be greater than or equal to the original message parts count.");
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("E| Dropping message | Parts No. should not be greater than or equal to the original message parts count.");
				}
				flag = 1;
			}
			if ( incoming.DataInt2 != temp.ItemsCount ) 
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("E| Dropping message | Parts Of. should be equal to the original message parts count.");
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("E| Dropping message | Parts Of. should be equal to the original message parts count.");
				}
				flag = 2;
			}
			if ( incoming.ReadSysDataOffset != temp.Length ) 
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("E| Dropping message | Parts tag complete length should be equal to message complete length");
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("E| Dropping message | Parts tag complete length should be equal to message complete length");
				}
				flag = 3;
			}
			// temp.Offset is set to DataInt6 at the end of each accepted part, so the expected
			// part number moves forward by one each time.
			if ( incoming.ReadMsgOffset != ( ( temp.Offset ) + 1 ) )
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("E| Dropping message | Parts No. should be equal to the next expected parts.");
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("E| Dropping message | Parts No. should be equal to the next expected parts.");
				}
				flag = 4;
			}

			if ( flag > 0 ) 
			{
				return false;
			}

			// Text kinds place their string into Params at slot DataInt6.
			if ( incoming.ZU000000262 == MessageType.CMETADATA || incoming.ZU000000262 == MessageType.TEXTDATA ) 
			{
				if ( incoming.ZU000000262 == MessageType.CMETADATA ) temp.Params[incoming.DataInt6] = incoming.ZU000000278;
				else temp.Params[incoming.DataInt6] = incoming.ZU000000279;

				// Reaching slot ItemsCount - 1 triggers the join. Example: Params {"1:2", ":3"}
				// joins to "1:2:3"; Length must be 5. CMETADATA then splits this on ':' into
				// {"1","2","3"}.
				if(incoming.DataInt6 == (temp.ItemsCount - 1))
				{
					string ts = "";
					for (int ti = 0; ti < temp.Params.Length; ti++)
					{
						ts += (temp.Params[ti]);
					}
					if(ts.Length != temp.Length)
					{	
						if( this.isServer ) {
							if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("W| Dropping Message | Completed partial messages mismatch expected length!");
						}
						else {
							if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("W| Dropping Message | Completed partial messages mismatch expected length!");
						}
						return false;
					}
					if(incoming.ZU000000262 == MessageType.CMETADATA)
					{
						CMetaData cm		= new CMetaData();
						cm.metaFields		= ts.Split(Convert.ToChar(":"));
						temp.Data	= cm;
					}
					else
					{
						temp.Data	= ts;
					}
					temp.Ready		= true;
					ts = null;
				}
			}
			else if ( incoming.ZU000000262 == MessageType.BYTESDATA || incoming.ZU000000262 == MessageType.BMETADATA || incoming.ZU000000262 == MessageType.OBJDATA || incoming.ZU000000262 == MessageType.VOICEDATA ) 
			{
				// Binary kinds wrap each part's bytes in a new BroadcastPacket at slot DataInt6.
				temp.Items[incoming.DataInt6]			= new BroadcastPacket();
				temp.Items[incoming.DataInt6].Data	= incoming.ZU000000280;

				if(incoming.DataInt6 == (temp.ItemsCount - 1))
				{
					temp.Items[incoming.DataInt6].Data = incoming.ZU000000280;

					// The summing relies on every earlier slot already being filled, which the
					// in-order part check above enforces.
					int len = 0;
					for (int i = 0; i < temp.Items.Length; i++)
					{
						len+=temp.Items[i].Data.Length;
					}
					if(len != temp.Length)
					{
						if( this.isServer ) {
							if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("W| Dropping Message | Completed partial messages mismatch expected length!");
						}
						else {
							if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("W| Dropping Message | Completed partial messages mismatch expected length!");
						}
						return false;
					}
					// Parts are copied in slot order. Example: parts of 4, 4 and 2 bytes give len
					// 10, filling bytes 0–3, 4–7 and 8–9.
					byte[] tb = new byte[len];
					int p = 0;
					for (int i = 0; i < temp.Items.Length; i++)
					{
						len = temp.Items[i].Data.Length;
						for (int j = 0; j < len; j++)
						{
							tb[p] = temp.Items[i].Data[j];
							p++;
						}
					}

					if(incoming.ZU000000262 == MessageType.OBJDATA)
					{
						// The stream is rewound after writing so the formatter reads the
						// just-assembled bytes from the start.
						memoryStream.Flush();
						memoryStream.Position = 0;
						memoryStream.Write(tb,0,tb.Length);
						memoryStream.Position = 0;
						try
						{
							temp.Data = binaryFormatter.Deserialize(this.memoryStream);
						}
						catch
						{
							if( this.isServer ) {
								// The failure log names the sender by ZU000000269 and DataText.
								if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("W| Message processing| GARBAGE DATA | failed on deserialize object message type | Player = " + incoming.ZU000000269 + ":" + incoming.DataText );
							}
							else {
								if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("W| Message processing| GARBAGE DATA | failed on deserialize object message type | Player = " + incoming.ZU000000269 + ":" + incoming.DataText );
							}
							return false;
						}
					}
					else if(incoming.ZU000000262 == MessageType.BYTESDATA)
					{
						temp.Data = tb;
					}
					else if(incoming.ZU000000262 == MessageType.BMETADATA)
					{
						temp.Data = tb;
					}
					else if(incoming.ZU000000262 == MessageType.VOICEDATA)
					{
						// Joined VOICEDATA bytes are delivered wrapped in a VideoData object's
						// rawData field.
						VideoData videoData		= new VideoData();
						videoData.rawData		= tb;
						temp.Data		= videoData;
					}
					temp.Ready = true;
					tb = null;
				}

			}
			else 
			{
				// Types other than the text and binary kinds are rejected on this path without
				// logging.
				return false;
			}

			// ParamsCount takes the current TickCount as the time of the last accepted part.
			temp.Offset = incoming.DataInt6;
			temp.ParamsCount = System.Environment.TickCount;
			if(temp.Ready)
			{
				// The entry is committed only once its final part has completed it.
				this.messageTable.Commit();
			}
			return true;
		}
		
		/// <summary>
		/// Internal use only. Process complete new message.
		/// </summary>
		private bool ProcessCompleteMessage ( MessageState incoming )
		{
			// The timestamp is taken before Reserve and becomes the entry's ParamsCount.
			int currentMInstant = System.Environment.TickCount;
			RawMessage temp = this.messageTable.Reserve();
			// When Reserve yields no slot, the message is dropped and false is returned.
			if ( temp == null ) return false;

			temp.Locked	= incoming.ZU000000268;
			temp.ZU000000263	= incoming.ZU000000263;
			temp.ZU000000264	= incoming.ZU000000264;
			temp.ZU000000266	= incoming.ZU000000266;
			temp.ZU000000270	= incoming.ZU000000270;
			temp.ZU000000271	= incoming.ZU000000271;
			temp.ZU000000269	= incoming.ZU000000269;
			temp.ZU000000272	= incoming.ZU000000272;
			temp.ZU000000151	= incoming.ZU000000151;
			temp.ZU000000152	= incoming.ZU000000152;
			temp.ZU000000153	= incoming.ZU000000153;

			// Only unsplit messages are ready right away; a split message's first part waits for
			// its last part on the partial path.
			temp.Ready	= ( incoming.ReadMsgFlag == false ) ? true : false;
			// Offset, total part count and total length are stored here and later validate every
			// following part.
			temp.Offset	= incoming.ReadMsgOffset;
			temp.ItemsCount    = incoming.DataInt2;
			temp.Length    = incoming.ReadSysDataOffset;
			temp.ParamsCount	= currentMInstant;

			if ( incoming.ZU000000262 == MessageType.CMETADATA ) 
			{
				temp.ZU000000262 = MessageType.CMETADATA;
				if(!incoming.ReadMsgFlag)
				{
					CMetaData cm        = new CMetaData();
					cm.metaFields		= incoming.ZU000000278.Split(Convert.ToChar(":"));
					temp.Data    = cm; 
				}
				else
				{
					// The Params array has one slot per part; slot 0 holds the first part.
					temp.Params    = new string[incoming.DataInt2];
					temp.Params[0] = incoming.ZU000000278;
				}
			}
			else if ( incoming.ZU000000262 == MessageType.TEXTDATA ) 
			{
				temp.ZU000000262 = incoming.ZU000000262;
				if(!incoming.ReadMsgFlag)
				{
					temp.Data = incoming.ZU000000279;
				}
				else
				{
					// For TEXTDATA the slot array is sized by ReadMsgStep, and the partial path
					// later fills its slots by DataInt6.
					temp.Params    = new string[incoming.ReadMsgStep];
					temp.Params[0] = incoming.ZU000000279;
				}
			
			}
			else if ( incoming.ZU000000262 == MessageType.OBJDATA ) 
			{
				temp.ZU000000262          = MessageType.OBJDATA;
				// errDes defers the slot release until after the branch so there is a single
				// release point.
				bool errDes               = false;
				if(!incoming.ReadMsgFlag)
				{
					memoryStream.Flush();
					memoryStream.Position = 0;
					memoryStream.Write(incoming.ZU000000280,0,incoming.ZU000000280.Length);
					memoryStream.Position = 0;
					try
					{
						temp.Data = binaryFormatter.Deserialize(this.memoryStream);
					}
					catch
					{
						if( this.isServer ) {
							if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid BinaryFormatter Stream, make sure the serialized object came from a same source." );
						}
						else {
							if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Invalid BinaryFormatter Stream, make sure the serialized object came from a same source." );
						}
						errDes = true;
					}
				}
				else
				{
					temp.Items			= new BroadcastPacket[incoming.DataInt2];
					temp.Items[0]			= new BroadcastPacket();
					temp.Items[0].Data		= incoming.ZU000000280;
				}
				if(errDes)
				{
					// The reserved slot is given back to the table before reporting failure.
					this.messageTable.Release(temp);
					return false;
				}
			}
			else if ( incoming.ZU000000262 == MessageType.BYTESDATA || incoming.ZU000000262 == MessageType.VOICEDATA) 
			{
				temp.ZU000000262 = incoming.ZU000000262;
				if(!incoming.ReadMsgFlag)
				{
					temp.Data = incoming.ZU000000280; 
				}
				else
				{
					temp.Items			= new BroadcastPacket[incoming.DataInt2];
					temp.Items[0]			= new BroadcastPacket();
					temp.Items[0].Data		= incoming.ZU000000280;
				}
			}
			else if ( incoming.ZU000000262 == MessageType.SYSDATA ) 
			{
				temp.ZU000000262 = MessageType.SYSDATA;
				// SYSDATA takes ZU000000284 unchanged and has no split branch here.
				temp.Data = incoming.ZU000000284;
			}
			else 
			{
				if( this.isServer ) {
					if( this.lobbyServer.ZU000000030.ZU000000027 ) this.lobbyServer.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unknown message type " );
				}
				else {
					if( this.lobbyClient.ZU000000030.ZU000000027 ) this.lobbyClient.ZU000000030.InsertMessage("W| Message processing | GARBAGE DATA | Unknown message type " );
				}
				// Unknown types give their reserved slot back before returning false.
				this.messageTable.Release(temp);
				return false;
			}

			// Example mapping: 0 becomes Normal, 1 becomes Priority, and any other value, such as
			// 5, becomes Announce.
			if ( incoming.ZU000000267 == 0 ) 
			{
				temp.ZU000000267 = SendScheme.Normal;
			}
			else if ( incoming.ZU000000267 == 1 ) 
			{
				temp.ZU000000267 = SendScheme.Priority;
			}
			else 
			{
				temp.ZU000000267 = SendScheme.Announce;
			}

			if ( temp.Ready ) 
			{
				// A split message's first part stays uncommitted here; ProcessPartialMessage
				// commits it once complete.
				this.messageTable.Commit();
			}
			return true;
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Use to check whether message is available. This function reflect to state message, it wont invoke any non-blocking routine.
		/// </summary>
		/// <returns>
		/// bool
		/// </returns>
		public bool MessageIsAvailable()
		{
			// Reads only the queue's state, with no logger or statistics side effects.
			if ( messageTable.HasMessage() ) return true;
			return false;
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read first incoming message from internal message table's top queue.
		/// </summary>
		/// <returns>
		/// Message : must check whether EVLETIX.Net.Core.Message != null.
		/// </returns>
		public Message ReadMessage()
		{
			// Read statistics grow only when the owner's logger flag and tableStatus.ZU000000027
			// are both true and a message was returned; readBytes adds the message's Flag.
			if( this.isServer ) {
				if( this.lobbyServer.ZU000000030.ZU000000027 ) {
					Message rmsg	= this.messageTable.PopFirst();
					if( rmsg != null && this.tableStatus.ZU000000027 ) {
						this.tableStatus.readCount++;
						this.tableStatus.readBytes += rmsg.Flag;
					}
					return rmsg;
				}
			}
			else {
				if( this.lobbyClient.ZU000000030.ZU000000027 ) {
					Message rmsg	= this.messageTable.PopFirst();
					if( rmsg != null && this.tableStatus.ZU000000027 ) {
						this.tableStatus.readCount++;
						this.tableStatus.readBytes += rmsg.Flag;
					}
					return rmsg;
				}
			}
			// Otherwise the message is popped without being counted.
			return this.messageTable.PopFirst();
		}
		
		/// <summary>
		/// [PROPERTY] [READONLY] Get message status.
		/// </summary>
		/// <returns>
		/// MessengerStatus : Status of messenger.
		/// </returns>
		public MessengerStatus TableStatus
		{
			// Returns the same status instance that ReadMessage updates; it is null after CleanUp.
			get {
				return tableStatus;
			}
		}
	}
}
