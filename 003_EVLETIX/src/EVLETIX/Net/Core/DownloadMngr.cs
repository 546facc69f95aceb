namespace EVLETIX.Net.Core
{
	/// <summary>
	/// 
	/// <para>Lobby server download manager</para>
	/// 
	/// </summary>

	public sealed class DownloadMngr
	{
		private LobbyServer lobbyServer;

		internal DownloadMngr(LobbyServer server)
		{
			this.lobbyServer = server;
		}

		internal void _Z_CleanUp()
		{
			this.lobbyServer = null;
		}
	}
}
