using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
	///<summary>
	///	Outgoing message formatter (the transmitter): cuts one message block into MTU-safe segments
	///	in the wire layout that the parsers read (client CMessengerMngr.ProcessReceivedData, server _Z_SMessenger._Z_ProcessMessBlockToMessData):
	///	[BEG{type byte}|{type}{counter:4}{salt}{scheme}{deliver}|{sender UID}:{command}:{tag}|{length}[:{part}:{parts}:{total}]|{payload}{counter:4}END]
	/// </summary>
	internal sealed class PacketFormatter
	{
		#region Class Member Declarations

		private LobbyClient _client;
		private LobbyServer _server;

			///<summary>
			///	Object data serializer and its stream.
			/// </summary>
		internal BinaryFormatter ZU000000367;
		internal MemoryStream ZU000000369;

			///<summary>
			///	Salt id of the latest reference stamp.
			/// </summary>
		internal int ZU000000370;

			///<summary>
			///	Socket buffer size, safe MTU (largest segment), MTU MSS deficit, sender fixed delay, MTU overhead size.
			/// </summary>
		internal int ZU000000035;
		internal int ZU000000120;
		internal int ZU000000121;
		internal int ZU000000122;
		internal int ZU000000125;

			///<summary>
			///	Busy senders count (server) and sender statistics.
			/// </summary>
		internal int ZU000000452;
		internal SenderStatus ZU000000500;

		private uint _stamp;
		private int _uniqueId;

		internal int m_nSocketBufferSize { get { return ZU000000035; } set { ZU000000035 = value; } }
		internal int m_nSenderSafeMTU { get { return ZU000000120; } set { ZU000000120 = value; } }
		internal int m_nMTU_MSS_DEFICIT { get { return ZU000000121; } set { ZU000000121 = value; } }
		internal int m_nSenderFixedDelay { get { return ZU000000122; } set { ZU000000122 = value; } }
		internal int m_nMTU_OverHeadSize { get { return ZU000000125; } set { ZU000000125 = value; } }
		internal int PendingCount { get { return ZU000000452; } }
		internal int EngineParam { get { return ZU000000122; } }
		internal int PktBufferSize { get { return ZU000000035; } }
		internal SenderStatus SendStats { get { return ZU000000500; } }

		#endregion

		#region Class Constructor
		internal PacketFormatter(LobbyClient client)
		{
			_client = client;
			ZU000000500 = new SenderStatus(null, client);
			Initialize();
		}

		internal PacketFormatter(LobbyServer server)
		{
			_server = server;
			ZU000000500 = new SenderStatus(server, null);
			Initialize();
		}

		private void Initialize()
		{
			ZU000000367 = new BinaryFormatter();
			ZU000000369 = new MemoryStream();
			ZU000000370 = 0;
			_stamp = 0;
			_uniqueId = 1000;
		}
		#endregion

		#region Methods

			///<summary>
			///	Clean up.
			/// </summary>
		internal void Dispose()
		{
			if (ZU000000369 != null)
			{
				ZU000000369.Dispose();
				ZU000000369 = null;
			}
			ZU000000367 = null;
			if (ZU000000500 != null)
			{
				ZU000000500._Z_CleanUp();
				ZU000000500 = null;
			}
			_client = null;
			_server = null;
		}

			///<summary>
			///	Unique id (1001-9999) for a critical request, echoed back by the server.
			/// </summary>
		internal int GenerateMessageUniqueID()
		{
			_uniqueId++;
			if (_uniqueId > 9999) _uniqueId = 1001;
			return _uniqueId;
		}

			///<summary>
			///	Next reference stamp (1-9999, the 4 digit message counter); the salt id moves on each wrap.
			/// </summary>
		internal uint NextReferenceStamp()
		{
			_stamp++;
			if (_stamp > 9999)
			{
				_stamp = 1;
				ZU000000370 = (ZU000000370 + 1) % 10;
			}
			return _stamp;
		}

			///<summary>
			///	Cuts a message into segments of at most ZU000000120 bytes. Null when nothing fits.
			/// </summary>
		internal BroadcastPacket[] CreateSegments(MessageState message)
		{
			byte[] payload = null;
			string text = null;
			if (message.ZU000000262 == MessageType.CMETADATA) text = message.ZU000000278;
			else if (message.ZU000000262 == MessageType.TEXTDATA) text = message.ZU000000279;
			else payload = message.ZU000000280;

			if (text != null) payload = Encoding.UTF8.GetBytes(text);
			if (payload == null) payload = new byte[0];

			int total = (text != null) ? text.Length : payload.Length;
			int room = ZU000000120 - (Header(message, total, total, total, total, true).Length + 8);
			if (room < 4) return null;

			if (payload.Length <= room)
			{
				return new BroadcastPacket[] { Segment(message, payload, 0, payload.Length, total, 0, 1, false) };
			}

			// Cut, for strings at character boundaries (the parsers count characters)
			System.Collections.Generic.List<int[]> cuts = new System.Collections.Generic.List<int[]>();
			if (text != null)
			{
				int c = 0;
				while (c < text.Length)
				{
					int n = Math.Min(room, text.Length - c);
					if (n < text.Length - c && char.IsHighSurrogate(text[c + n - 1])) n--;
					while (Encoding.UTF8.GetByteCount(text.ToCharArray(), c, n) > room) n--;
					if (n < text.Length - c && char.IsHighSurrogate(text[c + n - 1])) n--;
					cuts.Add(new int[] { c, n });
					c += n;
				}
			}
			else
			{
				for (int b = 0; b < payload.Length; b += room)
				{
					cuts.Add(new int[] { b, Math.Min(room, payload.Length - b) });
				}
			}

			BroadcastPacket[] segments = new BroadcastPacket[cuts.Count];
			for (int i = 0; i < cuts.Count; i++)
			{
				if (text != null)
				{
					byte[] part = Encoding.UTF8.GetBytes(text.Substring(cuts[i][0], cuts[i][1]));
					segments[i] = Segment(message, part, 0, part.Length, cuts[i][1], i, cuts.Count, true, total);
				}
				else
				{
					segments[i] = Segment(message, payload, cuts[i][0], cuts[i][1], cuts[i][1], i, cuts.Count, true, total);
				}
			}
			return segments;
		}

		private BroadcastPacket Segment(MessageState message, byte[] data, int offset, int count, int length, int part, int parts, bool multiple, int total = 0)
		{
			byte[] head = Header(message, length, part, parts, total, multiple);
			byte[] tail = Encoding.UTF8.GetBytes(Counter(message) + "END]");

			BroadcastPacket segment = new BroadcastPacket();
			segment.Data = new byte[head.Length + count + tail.Length];
			Buffer.BlockCopy(head, 0, segment.Data, 0, head.Length);
			Buffer.BlockCopy(data, offset, segment.Data, head.Length, count);
			Buffer.BlockCopy(tail, 0, segment.Data, head.Length + count, tail.Length);
			segment.Flagged = false;
			return segment;
		}

		private byte[] Header(MessageState message, int length, int part, int parts, int total, bool multiple)
		{
			EncryptionType et = message.SysFlag2 ? (EncryptionType)message.ReadSysDataStep : EncryptionType.None;
			CompressionType ct = message.SysFlag ? (CompressionType)message.SysValue : CompressionType.None;

			string marker = ((int)message.ZU000000262).ToString()
				+ Counter(message)
				+ (Math.Abs(message.ZU000000264) % 10).ToString()
				+ (Math.Abs(message.ZU000000267) % 10).ToString()
				+ (message.ZU000000268 ? "1" : "0");
			string sender = message.ZU000000269.ToString() + ":" + message.ZU000000270.ToString() + ":" + (message.ZU000000271 ?? "");
			string size = multiple
				? length.ToString() + ":" + part.ToString() + ":" + parts.ToString() + ":" + total.ToString()
				: length.ToString();

			byte[] rest = Encoding.UTF8.GetBytes("|" + marker + "|" + sender + "|" + size + "|");
			byte[] head = new byte[5 + rest.Length];
			head[0] = ByteMarker.OPEN_BRACKET; head[1] = ByteMarker.CHAR_B; head[2] = ByteMarker.CHAR_E; head[3] = ByteMarker.CHAR_G;	// [BEG
			head[4] = NetHelper.GetTypeByte(et, ct);
			Buffer.BlockCopy(rest, 0, head, 5, rest.Length);
			return head;
		}

		private static string Counter(MessageState message)
		{
			return (message.ZU000000263 % 10000).ToString("D4");
		}

		#endregion
	}
}
