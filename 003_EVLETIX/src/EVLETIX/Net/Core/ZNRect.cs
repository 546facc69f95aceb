namespace EVLETIX.Net.Core
{
	#pragma warning disable CS1591

	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public struct ZNVector2
	{
		public float X;
		public float Y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ZNRect
	{
		public float X;
		public float Y;
		public float Z;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ZNVector3
	{
		public float X;
		public float Y;
		public float Z;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ZNVector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;
	}
}
