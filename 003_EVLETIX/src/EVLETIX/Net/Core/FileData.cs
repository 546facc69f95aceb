namespace EVLETIX.Net.Core
{
	/// <summary>
	/// File data container. Reserved for future use.
	/// </summary>
	public class FileData
	{
		/// <summary>
		/// Internal use only. File data in raw byte format.
		/// </summary>
		internal byte[] rawData;

		/// <summary>
		/// Clears the buffer reference; code reading rawData afterwards must expect null.
		/// </summary>
		internal void _Z_NullDAta ()
		{
			rawData = null;
		}
	}
}
