namespace EVLETIX.Net.Core
{
	/// <summary>
	/// [CLASS] Voice data container. Currently reserved for future use.
	/// </summary>
	public class VoiceData
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VoiceData()
		{}
	}
}
