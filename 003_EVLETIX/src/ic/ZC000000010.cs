using System;

using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    internal class MessageState
    {

		#region Object
		
		#region Data
		internal uint DataUid;

		internal string DataText;

		internal uint DataUid2;

		internal string DataText2;

		internal bool DataFlag;

		internal MessageType MsgType;

		internal uint MsgCode;

		internal int DataInt1;

		internal int DataInt2;

		internal int DataInt3;

		internal int DataInt4;

		internal string DataText3;
		
		internal int DataInt5;

		internal int DataInt6;
		#endregion


		#region System Data
		
		internal bool SysFlag;

		internal int SysValue;

		internal bool SysFlag2;

		internal SysData SystemData;
		#endregion

		#region Write
		
		internal string WriteText;

		internal string WriteText2;

		internal byte[] WriteBuffer;
		#endregion

		#region ReadMsg
		
		internal bool ReadMsgFlag;

		internal int ReadMsgOffset;

		internal int ReadMsgStep;
		#endregion

		#region ReadSysData
        
		internal int ReadSysDataOffset;

		internal int ReadSysDataStep;


		internal bool ReadFlag;

		internal string ReadText;

		internal int ReadValue;
		
		#endregion


		#region ctor
		internal MessageState()
		{
			SystemData = new SysData();
		}
		#endregion

		#region NullObject:SendMsg
		
		internal void ResetSendMsg()
		{
			#region nul obj
			if(SystemData!=null)	SystemData ._Z_NullData ();
			if(WriteText!=null)	WriteText = null;			
			if(WriteText2!=null)	WriteText2 = null;						
			if(WriteBuffer!=null)	WriteBuffer = null;			
			#endregion
			#region Data
			DataFlag=false;
			MsgType=MessageType.SYSDATA;
			MsgCode=0;
			DataInt1=0;
			DataInt2=1;
			DataInt3=0;
			DataInt4=0;
			DataText3=null;
			DataText=null;
			DataText2=null;
			DataUid2=0;
			DataText2=null;
			DataInt5=0;
			DataInt6=0;
			SysFlag=false;
			SysValue=0;
			SysFlag2=false;
			ReadMsgFlag=false;
			ReadMsgOffset=0;
			ReadMsgStep=1;
			ReadSysDataOffset=1;
			ReadSysDataStep=1;
			ReadFlag=false;
			ReadText=null;
			ReadValue=0;
			#endregion
		}
		#endregion

		#region NullObject
		
		internal void NullObject()
		{
			ResetSendMsg();
			SystemData = null;			
		}
		#endregion


		#endregion
    }
}
