namespace EVLETIX.Net.Core
{
	/// <summary>
	/// 
	/// <para>Event triggered when downloading files from external sources</para>
	/// 
	/// </summary>

	public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
}
