using System.Runtime.InteropServices;

namespace EVLETIX.Net.Core
{
	///<summary>
	///	CSessionCfg structure represents session creatation configuration.
	/// </summary>
	///<example>
	///	Client must send session configuration packet with this structure to server to create a custom session infomation.
	///	Client must also receive a response from the source as to check either session creation succeed or not.
	/// </example>
	[StructLayout(LayoutKind.Sequential)]
	public struct CSessionCfg
	{
		#region Public Members
			/// <summary>
			/// Identify how many maximum player allow to join the session
			/// </summary>
		public int MaxPlayer;

			///<summary>
			///	Sessino creator remarks!
			/// </summary>
		public string Remarks;

			/// <summary>
			/// Is session secure?
			/// </summary>
		public bool IsPrivate;

			/// <summary>
			/// If IsPrivate = true, send string with length > 1, comma (,) not allowed!
			/// </summary>
		public string PrivatePassword;

			/// <summary>
			/// Tag reserved for developer!
			/// </summary>
		public string Tag;
    #endregion
#region Internal Methods
			/// <summary>
			/// Validates all data and if invalid than replace it with default value.
			/// </summary>
		internal string _Z_Unify(uint gameUID, uint ticketNo) { return ToConfigString(gameUID, ticketNo); }
		internal string ToConfigString(uint senderUID, uint sessionUID)
		{
			if (MaxPlayer < 2) MaxPlayer = 2;
			if (Remarks == null || Remarks == "") Remarks = "0";
			if (PrivatePassword == null || PrivatePassword == "") PrivatePassword = "0";
			if (Tag == null || Tag == "") Tag = "0";

			string p_opt_sessionCfgInfo =			senderUID.ToString()	+ "|" + 
													sessionUID.ToString()	+ "|" + 
													MaxPlayer.ToString()	+ "|" + 
													Remarks.ToString()		+ "|" + 
													(IsPrivate == true ? "1" : "0")	+ "|" + 
													PrivatePassword			+ "|" + 
													Tag;

			return p_opt_sessionCfgInfo;
		}

			#endregion
	}
}
