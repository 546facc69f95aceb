namespace EVLETIX.Net.Core
{
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public struct PingPong
	{
		public int SendPingMs;

		public int MaxPongTimeoutMs;

		public object PiggyBackData;

		public int PiggyBackType;
	}
}
