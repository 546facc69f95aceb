using System;
using System.Runtime.Serialization;

namespace EVLETIX.Net.Core
{
	/// <summary>
	/// An object class that has implemented the ISerializable interface.
	/// </summary>
	[Serializable]
	public class NetSampleObjClass : ISerializable
	{
		#region Constructors

		/// <summary>
		/// public ctor
		/// </summary>
		public NetSampleObjClass()
		{ 
			_OUID		= 0;
			_Status		= 0;
			_Pos		= "0,0,0";
			_Rot		= "0,0,0";
		}

		/// <summary>
		/// ctor for Serialization
		/// </summary>
		public NetSampleObjClass(SerializationInfo sInfo, StreamingContext sCont)
		{
			_OUID		= (int)(sInfo.GetValue("ObjUID", typeof(int)));
			_Status		= (int)(sInfo.GetValue("Status", typeof(int)));
			_Pos		= (string)(sInfo.GetValue("Pos", typeof(string)));
			_Rot		= (string)(sInfo.GetValue("Rot", typeof(string)));
		}
		
	
		#endregion

		#region Properties
		
		private int _OUID;
		/// <summary>
		/// Object UID
		/// </summary>
		public int ObjUID
		{ 
			get { return _OUID; }
			set { _OUID = value; }
		}

		private int	_Status;
		public int	Status
		{ 
			get { return _Status; }
			set { _Status = value; }
		}
		
		private string _Pos;
		/// <summary>
		/// Object position.
		/// </summary>
		public string Pos
		{ 
			get { return _Pos; }
			set { _Pos = value; }
		}

		private string _Rot;
		/// <summary>
		/// Object rotation
		/// </summary>
		public string Rot
		{ 
			get { return _Rot; }
			set { _Rot = value; }
		}
	

		#endregion

		#region Interface implementations
		public void GetObjectData(SerializationInfo sInfo, StreamingContext sCont)
		{
			sInfo.AddValue("ObjUID",	_OUID);
			sInfo.AddValue("Status",	_Status);
			sInfo.AddValue("Pos",		_Pos);
			sInfo.AddValue("Rot",		_Rot);
		}
		#endregion

	}
}
