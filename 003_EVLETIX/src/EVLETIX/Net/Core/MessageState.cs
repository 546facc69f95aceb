using System;

using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    internal class MessageState
    {
		internal uint ZU000000263 { get { return DataUid2; } set { DataUid2 = value; } }
		internal string ZU000000271 { get { return DataText2; } set { DataText2 = value; } }
		internal bool ZU000000268 { get { return DataFlag; } set { DataFlag = value; } }
		internal MessageType ZU000000262 { get { return MsgType; } set { MsgType = value; } }
		internal uint ZU000000269 { get { return MsgCode; } set { MsgCode = value; } }
		internal int ZU000000264 { get { return DataInt1; } set { DataInt1 = value; } }
		internal int ZU000000266 { get { return DataInt3; } set { DataInt3 = value; } }
		internal int ZU000000267 { get { return DataInt4; } set { DataInt4 = value; } }
		internal string ZU000000272 { get { return DataText3; } set { DataText3 = value; } }
		internal int ZU000000270 { get { return DataInt5; } set { DataInt5 = value; } }
		internal SysData ZU000000284 { get { return SystemData; } set { SystemData = value; } }
		internal string ZU000000278 { get { return WriteText; } set { WriteText = value; } }
		internal string ZU000000279 { get { return WriteText2; } set { WriteText2 = value; } }
		internal byte[] ZU000000280 { get { return WriteBuffer; } set { WriteBuffer = value; } }
		internal bool ZU000000151 { get { return ReadFlag; } set { ReadFlag = value; } }
		internal string ZU000000152 { get { return ReadText; } set { ReadText = value; } }
		internal int ZU000000153 { get { return ReadValue; } set { ReadValue = value; } }
		internal void ResetState() { ResetSendMsg(); }
		// The same block under the server files' names (SMessage, SMessageData, _Z_Message)
		internal void CleanUp() { ResetSendMsg(); }
		internal void ResetData() { ResetSendMsg(); }
		internal MessageType MessageType { get { return MsgType; } set { MsgType = value; } }
		internal MessageType Type { get { return MsgType; } set { MsgType = value; } }
		internal MessageType mMessageType { get { return MsgType; } set { MsgType = value; } }
		internal int Code { get { return DataInt5; } set { DataInt5 = value; } }
		internal int MessageSubTypeCMD { get { return DataInt5; } set { DataInt5 = value; } }
		internal int mMessageCode { get { return DataInt5; } set { DataInt5 = value; } }
		internal SysData Data { get { return SystemData; } set { SystemData = value; } }
		internal SysData SubTypeCMD3 { get { return SystemData; } set { SystemData = value; } }
		internal SysData mAdditionalMessageInfo { get { return SystemData; } set { SystemData = value; } }
		internal uint MessageCounter { get { return DataUid2; } set { DataUid2 = value; } }
		internal int MessageSecurity { get { return DataInt1; } set { DataInt1 = value; } }
		internal int MessageSubType { get { return DataInt4; } set { DataInt4 = value; } }
		internal bool IsMultiple { get { return DataFlag; } set { DataFlag = value; } }
		internal uint OriginUID { get { return MsgCode; } set { MsgCode = value; } }
		internal uint mSenderUID { get { return MsgCode; } set { MsgCode = value; } }
		internal int OriginPort { get { return DataInt3; } set { DataInt3 = value; } }
		internal string Originator { get { return DataText3; } set { DataText3 = value; } }
		internal string mSenderUName { get { return DataText3; } set { DataText3 = value; } }
		internal string OriginatorTag { get { return DataText2; } set { DataText2 = value; } }
		internal string MetaDataString { get { return WriteText; } set { WriteText = value; } }
		internal string TextDataString { get { return WriteText2; } set { WriteText2 = value; } }
		internal byte[] RawByteDataBuffer { get { return WriteBuffer; } set { WriteBuffer = value; } }
		internal bool RawDataPayloadOnlyUpgraded { get { return ReadMsgFlag; } set { ReadMsgFlag = value; } }
		internal int WholeDataPart { get { return DataInt6; } set { DataInt6 = value; } }
		internal int RawDataSize { get { return ReadMsgOffset; } set { ReadMsgOffset = value; } }
		internal int RawDataSizeDelivered { get { return ReadMsgStep; } set { ReadMsgStep = value; } }
		internal int TextDataSize { get { return DataInt2; } set { DataInt2 = value; } }
		internal int TextDataSizeDelivered { get { return ReadSysDataOffset; } set { ReadSysDataOffset = value; } }
		internal void Dispose() { NullObject(); }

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
