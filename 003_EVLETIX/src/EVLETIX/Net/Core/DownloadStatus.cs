namespace EVLETIX.Net.Core
{
	/// <summary>
	/// 
	/// <para>This is the download status</para>
	/// 
	/// <para>You should keep tracking this status</para>
	/// 
	/// </summary>

	public enum DownloadStatus : int
	{
		/// <summary>
		/// Current object is on download que
		/// </summary>
		ONQUE = 0,

		/// <summary>
		/// Current object is being downloaded
		/// </summary>
		DOWNLOADING = 1,

		/// <summary>
		/// Download of current object was cancelled
		/// </summary>
		CANCELLED = 2,

		/// <summary>
		/// Error occured while downloading object from external data
		/// </summary>
		ERRORDOWNLOADING = 3
	}
}
