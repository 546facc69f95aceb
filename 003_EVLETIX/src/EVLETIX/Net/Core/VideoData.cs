namespace EVLETIX.Net.Core
{
	/// <summary>
	/// [CLASS] Video Data container.
	/// </summary>
	public class VideoData
	{
		/// <summary>
		/// Internal use only. Video data in raw byte format.
		/// </summary>
		internal byte[] rawData;

		/// <summary>
		/// Clears the video buffer reference; later readers of rawData must expect null.
		/// </summary>
		internal void _Z_NullDAta ()
		{
			rawData = null;
		}
	}
}
