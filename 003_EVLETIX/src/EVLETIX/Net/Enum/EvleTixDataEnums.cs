namespace EVLETIX.Net.Enum
{
	using System;

	/// <summary>
	/// 
	/// <para>This is the server action on connection acceptance</para>
	/// 
	/// </summary>

	public enum AcceptOption : int
	{
		/// <summary>
		/// 
		/// <para>Accept the connection</para>
		/// 
		/// </summary>

		Accept = 0,

		/// <summary>
		/// 
		/// <para>Deny the connecion</para>
		/// 
		/// </summary>

		Denied = 1,
	}

	/// <summary>
	/// 
	/// <para>This is the client connection result notification</para>
	/// 
	/// </summary>

	public enum CConnectResult : int
	{
		/// <summary>
		/// 
		/// <para>Connection is established</para>
		/// 
		/// </summary>

		ESTABLISHING_CONNECTION = 0, 

		/// <summary>
		/// 
		/// <para>The server does not have capability to accepting the connection</para>
		/// 
		/// </summary>

		FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION = 1,

		/// <summary>
		/// 
		/// <para>The server did not returning the connection ID on valid time</para>
		/// 
		/// </summary>

		FAILED_UNABLE_TO_ACQUIRE_PLAYER_UID = 2,

		/// <summary>
		/// 
		/// <para>The server did not register the connection to the lobby server for some reason on valid time</para>
		/// 
		/// </summary>

		FAILED_UNABLE_TO_LOGON_TO_LOBBY_SERVER = 3,

		/// <summary>
		/// 
		/// <para>The server denied the connection</para>
		/// 
		/// </summary>

		FAILED_ACCESS_DENIED = 4,

		/// <summary>
		/// 
		/// <para>The banned account flag was triggered on an OnAccept event</para>
		/// 
		/// </summary>

		FAILED_BANNED_ACCOUNT = 5,

		/// <summary>
		/// 
		/// <para>The banned IP flag was triggered on an OnAccept event</para>
		/// 
		/// </summary>

		FAILED_BANNED_IP = 6,

		/// <summary>
		/// 
		/// <para>The connection is succesfully established</para>
		/// 
		/// </summary>

		SUCCESS_CONNECTED_AND_ACCEPTED_FOR_LOBBYING = 7
	}

	/// <summary>
	/// 
	/// <para>This is the game session creation result</para>
	/// 
	/// </summary>

	public enum CCreateSessionResult : int
	{
		/// <summary>
		/// 
		/// <para>Failed by timed-out process</para>
		/// 
		/// </summary>

		FAILED_OPERATION_CLIENT_PROBLEM = 0,

		/// <summary>
		/// 
		/// <para>Session ID could not be acquired for some reason</para>
		/// 
		/// </summary>

		FAILED_OPERATION_PRECONDITION_NOT_FOUND = 1,

		/// <summary>
		/// 
		/// <para>Session data could not be added to list for some reason</para>
		/// 
		/// </summary>

		FAILEDZU000000164 = 2,

		/// <summary>
		/// 
		/// <para>Connection got lost and the session request could not be proccessed</para>
		/// 
		/// </summary>

		CONNECTION_PROBLEM_WHILE_CREATING_SESSION = 3,

		/// <summary>
		/// 
		/// <para>The session is created</para>
		/// 
		/// </summary>

		CCNSQ_RECEIVED = 4,

		/// <summary>
		/// 
		/// <para>The client have already created a session</para>
		/// 
		/// </summary>

		CCNSD_RECEIVED = 5
	}

	/// <summary>
	/// 
	/// <para>This is the game joining result</para>
	/// 
	/// </summary>

	public enum CJoinGameResult : int
	{
		/// <summary>
		/// 
		/// <para>Failed by timed-out process</para>
		/// 
		/// </summary>

		FAILED_RESPONSE_FALIED = 0,

		/// <summary>
		/// 
		/// <para>The group could not be found</para>
		/// 
		/// </summary>

		RESPONSE_SERVER_DENIED_JOIN = 1,

		/// <summary>
		/// 
		/// <para>Connection got lost and the join request could not be proccessed</para>
		/// 
		/// </summary>

		FAILED_SERVICE_NOT_STARTED = 2,

		/// <summary>
		/// 
		/// <para>The client was succesfully added to the group</para>
		/// 
		/// </summary>

		RESPONSE_JOIN_SUCCESS = 3,

		/// <summary>
		/// 
		/// <para>The client have already joined the group</para>
		/// 
		/// </summary>

		FAILED_GAME_ALREADY_JOINED = 4
	}
	
	/// <summary>
	/// 
	/// <para>This is the game session joining result</para>
	/// 
	/// </summary>

	public enum CJoinSessionResult : int
	{
		/// <summary>
		/// 
		/// <para>Failed by timed-out process</para>
		/// 
		/// </summary>

		FAILED_OPERATION_CLIENT_PROBLEM = 0,

		/// <summary>
		/// 
		/// <para>The session could not be found</para>
		/// 
		/// </summary>

		FAILED_OPERATION_PRECONDITION_NOT_FOUND = 1,

		/// <summary>
		/// 
		/// <para>Connection got lost and the session request could not be proccessed</para>
		/// 
		/// </summary>

		CONNECTION_PROBLEM_WHILE_JOINED_SESSION = 2,

		/// <summary>
		/// 
		/// <para>The client was succesfully added to the session list</para>
		/// 
		/// </summary>

		CJOSQ_RECEIVED = 3,

		/// <summary>
		/// 
		/// <para>The client have already joined the session</para>
		/// 
		/// </summary>

		CJOSD_RECEIVED = 4
	}
	
	/// <summary>
	/// 
	/// <para>This is the group leaving result</para>
	/// 
	/// </summary>

	public enum CLeaveGameResult : int
	{
		/// <summary>
		/// 
		/// <para>Failed by timed-out process</para>
		/// 
		/// </summary>

		FAILED_RESPONSE_FALIED = 0,

		/// <summary>
		/// 
		/// <para>Group/session still in joined process</para>
		/// 
		/// </summary>

		FAILED_DO_SESSION_END_FIRST = 1,

		/// <summary>
		/// 
		/// <para>The client is not in the group list at all</para>
		/// 
		/// </summary>

		FAILED_GAME_NOT_JOINED_YET = 2,

		/// <summary>
		/// 
		/// <para>Connection got lost and the leave group request could not be proccessed</para>
		/// 
		/// </summary>

		FAILED_SERVICE_NOT_STARTED = 3,

		/// <summary>
		/// 
		/// <para>The client was removed from the group</para>
		/// 
		/// </summary>

		RESPONSE_LEAVE_SUCCESS = 4,

		/// <summary>
		/// 
		/// <para>The client was not in the group</para>
		/// 
		/// </summary>

		RESPONSE_SERVER_DENIED_LEAVE = 5
	}
	
	/// <summary>
	/// 
	/// <para>This is the session leaving result</para>
	/// 
	/// </summary>

	public enum CLeaveSessionResult : int
	{
		/// <summary>
		/// 
		/// <para>Failed by timed-out process</para>
		/// 
		/// </summary>

		FAILED_OPERATION_CLIENT_PROBLEM = 0,

		/// <summary>
		/// 
		/// <para>Session is still in joined process</para>
		/// 
		/// </summary>

		FAILED_OPERATION_PRECONDITION_NOT_FOUND = 1,

		/// <summary>
		/// 
		/// <para>Connection got lost and the leave session request could not be proccessed</para>
		/// 
		/// </summary>

		CONNECTION_PROBLEM_WHILE_LEAVED_SESSION = 2,

		/// <summary>
		/// 
		/// <para>The client was removed from the session</para>
		/// 
		/// </summary>

		CLFSQ_RECEIVED = 3,

		/// <summary>
		/// 
		/// <para>The client was not in the session</para>
		/// 
		/// </summary>

		CLFSD_RECEIVED = 4
	}
	
	/// <summary>
	/// 
	/// <para>To determine what mode to use in receiving of data</para>
	/// 
	/// </summary>

	public enum CReceiverMode : int
	{
		/// <summary>
		/// 
		/// <para>Use thread when receiving data</para>
		/// 
		/// <para>WARNING: Beware of synchronization lag on main threads, because thread function is waiting with a loop, and it can not be eliminated. This is a dedicated thread design. Set the threshold in ZNTcpClient.Setup() or ZNUdpClient.Setup() function if you find network synchronization issues (please consider using ZNUdpClient)</para>
		/// 
		/// </summary>

		Thread = 0,

		/// <summary>
		/// 
		/// <para>Let the framework manage the thread</para>
		/// 
		/// </summary>

		Asynchronous = 1
	}
}
