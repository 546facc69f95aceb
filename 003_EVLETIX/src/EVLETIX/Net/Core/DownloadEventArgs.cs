namespace EVLETIX.Net.Core
{
	/// <summary>
	/// 
	/// <para>Event data of the DownloadProgressHandler</para>
	/// 
	/// </summary>

	public class DownloadEventArgs : System.EventArgs
	{
	}
}
