namespace EVLETIX.Net.Core
{
	/// <summary>
	/// Web data container. Reserved for future use.
	/// </summary>
	public class WebData
	{
		/// <summary>
		/// Avaliable web response data buffer.
		/// </summary>
		public string[] WebResponse;
		/// <summary>
		/// Web url.
		/// </summary>
		public string Url;
	}
}
