namespace EVLETIX.Net.Core
{
	/// <summary>
	/// [CLASS] EVLETIX's SysData(System Data) container. It use for a optional extended client info storage.
	/// </summary>
	public class SysData
	{
		#region [INTERNAL VARIABLES]
		/// <summary>
		/// Internal use only. Player new UID assigned from lobby server.
		/// </summary>
		internal uint playerUid;
		/// <summary>
		/// Internal use only. Get player name. It is empty if user login is an anonymous login.
		/// </summary>
		internal string playerName;
		/// <summary>
		/// Internal use only. Get player password. It is empty if user login is an anonymous login.
		/// </summary>
		internal string playerPass;
		/// <summary>
		/// Internal use only. Client UID.
		/// </summary>
		internal uint gameUid;
		/// <summary>
		/// Internal use only. TicketNo.
		/// </summary>
		internal uint ticketNo;
		/// <summary>
		/// Internal use only.
		/// </summary>
		internal uint sessionUid;
		/// <summary>
		/// Internal use only
		/// </summary>
		internal uint reservedValue;
		internal uint userOne { get { return sessionUid; } set { sessionUid = value; } }
		internal uint userTwo { get { return ticketNo; } set { ticketNo = value; } }
		internal uint UID { get { return playerUid; } set { playerUid = value; } }
		internal string Name { get { return playerName; } set { playerName = value; } }
		internal string RightsHex { get { return playerPass; } set { playerPass = value; } }
		internal long GameTag { get { return ticketNo; } set { ticketNo = (uint)value; } }
		internal uint SessionTag { get { return ticketNo; } set { ticketNo = value; } }
		internal uint mPlayerTicketNo { get { return ticketNo; } set { ticketNo = value; } }
		internal uint mGameUID { get { return gameUid; } set { gameUid = value; } }
		internal uint mTempUID { get { return reservedValue; } set { reservedValue = value; } }

		#endregion [INTERNAL VARIABLES]

		/// <summary>
		/// [REF] AVALIABLE DATAS.
		/// </summary>
		public string[] Datas;

		#region [REF PROPERTIES]
		/// <summary>
		/// [PROPERTY] EVLETIX player uid assigned from EVLETIX.lobby when establish secured connection between client-lobby.
		/// </summary>
		public uint PlayerUID
		{
			get {
				return playerUid;
			}
			internal set { playerUid = value; }
		}
		/// <summary>
		/// [PROPERTY] User login name. It is empty if user login is an anonymous login.
		/// </summary>
		public string PlayerName
		{
			get {
				return playerName;
			}
			internal set { playerName = value; }
		}
		/// <summary>
		/// [PROPERTY] User login passport. It is empty if user login is an enonymous login.
		/// </summary>
		public string PlayerPass
		{
			get {
				return playerPass;
			}
		}
		/// <summary>
		/// [PROPERTY] EVLETIX's socket UID. This property is Lobby client status only.
		/// </summary>
		public uint SessionUID
		{
			get {
				return sessionUid;
			}
			internal set { sessionUid = value; }
		}
		/// <summary>
		/// [PROPERTY] EVLETIX ticket, it is assign from corresponding game uid if login successful. This property is avaliable on Lobby client instance only. A anonymous login is always 0.
		/// </summary>
		public uint TicketNo
		{
			get {
				return ticketNo;
			}
		}
		/// <summary>
		/// [PROPERTY] EVLETIX User Game UID.
		/// </summary>
		public uint GameUID
		{
			get {
				return gameUid;
			}
			internal set { gameUid = value; }
		}

		#endregion [REF PROPERTIES]

		#region [INTERNAL METHODS]

		/// <summary>
		/// [INTERNAL] Reset all stored values.
		/// </summary>
		internal void _Z_NullData ()
		{
			playerUid = 0;
			sessionUid = 0;
			playerName = "";
			playerPass = "";
			gameUid = 0;
			ticketNo = 0;
			sessionUid = 0;
			reservedValue = 0;
			Datas = null;
		}

		#endregion

	}

}
