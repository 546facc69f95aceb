using System;

namespace EVLETIX.Net.Core
{
	/// <summary>
	/// [CLASS] Characters metadata abstraction layer. It provides a simple text data reader.
	/// </summary>
	public class CMetaData
	{
		/// <summary>
		/// Internal use only. Character array metadata buffer.
		/// </summary>
		internal string[] metaFields;
		internal string[] items { get { return metaFields; } set { metaFields = value; } }
		internal void _Z_CleanUp () { CleanUp(); }
		/// <summary>
		/// Internal use only. Avaliable metadata length.
		/// </summary>
		private int fieldCount;
		/// <summary>
		/// Internal use only. Read current index.
		/// </summary>
		private int readIndex;
		/// <summary>
		/// Internal use only. Read status error flag.
		/// </summary>
		private bool readError;
		/// <summary>
		/// [REF] Network logger output, if it is null, it will auto disable the logger.
		/// </summary>
		private NetLogger netLogger;

		/// <summary>
		/// [Constructor] Default metadata abstraction layer constructor.
		/// </summary>
		public CMetaData () {}

		/// <summary>
		/// [Constructor] CMeta logger constructor.
		/// </summary>
		public CMetaData ( NetLogger logger ) {
			netLogger = logger;
		}

		#region [PUBLIC METHODS]

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Check whether meta data is empty.
		/// </summary>
		/// <returns>
		/// bool = true/flase.
		/// </returns>
		public bool IsEmpty ()
		{
			if ( metaFields == null || metaFields.Length == 0 ) return true;
			return false;
		}

		#endregion

		#region [INTERNAL METHODS]

		/// <summary>
		/// [INTERNAL METHOD] Clean up metadata.
		/// </summary>
		internal void CleanUp ()
		{
			if ( metaFields == null ) return;
			for ( int i = 0; i < metaFields.Length; i++ ) metaFields[i] = null;
			metaFields = null;
		}

		#endregion

		#region [READ DATA METHODS]

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Start to read metadata sequence.
		/// </summary>
		public void BeginReadData ()
		{
			if ( metaFields == null || metaFields.Length == 0 ) {
				readError = true;
				readIndex = -1;
				fieldCount = 0;
			}
			else {
				readError = false;
				readIndex = -1;
				fieldCount = metaFields.Length;
			}
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="outData">
		/// Data.
		/// </param>
		public void ReadData ( out Bits outData )
		{
			outData = new Bits(0);
			readIndex++;
			if ( readError || readIndex >= fieldCount ) {
				if ( netLogger != null ) netLogger.InsertMessage("NETLIB|W| Failed on ReadData( out bool pOutData ) | Invalid data length or error detected on previous ReadData().");
				readError = true;
			}
			else {
				byte value;
				if ( byte.TryParse(this.metaFields[readIndex],out value) ) {
					outData.LoadByte(value);
				}
				else {
					if ( netLogger != null ) netLogger.InsertMessage("NETLIB|W| Failed on ReadData( out bool pOutData ) | Reading invalid data fields sequence!");
					readError = true;
				}
			}
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out bool pOutData )
		{
			this.readIndex++;
			pOutData = false;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out bool pOutData ) | Invalid data length or error detected on previous ReadData().");
				}
				readError = true;
			}
			else {
				if ( metaFields[readIndex] == "1" ) pOutData = true;
				else if ( metaFields[readIndex] == "0" ) pOutData = false;
				else readError = true;
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out bool pOutData ) | Reading invalid data fields sequence!");
					}
					readError = true;
					pOutData = false;
				}
			}
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out int pOutData )
		{
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out int pOutData ) | Invalid data length or last error detected on ReadData()!");
				}
				readError = true;
				pOutData    = 0;
			}
			else {
				pOutData = ZCommon.CommonHelper.StrToInt(metaFields[readIndex], out readError);
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out int pOutData ) | Reading invalid data fields sequence!");
					}
					readError = true;
					pOutData = 0;
				}
			}
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out uint pOutData )
		{
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out int pOutData ) | Invalid data length or last error detected on ReadData()!");
				}
				readError = true;
				pOutData    = 0;
			}
			else {
				pOutData = ZCommon.CommonHelper.StrToUInt(metaFields[readIndex], out readError);
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out uint pOutData ) | Reading invalid data fields sequence!");
					}
					readError = true;
					pOutData    = 0;
				}
			}
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out float pOutData )
		{
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out float pOutData ) | Invalid length or last get data failed!");
				}
				readError = true;
				pOutData    = 0;
			}
			else {
				pOutData = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out float pOutData ) | Unable to get float!");
					}
					readError = true;
					pOutData = 0;
				}
			}
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out char pOutData )
		{
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out char pOutData ) | Invalid length or last get data failed!");
				}
				readError = true;
				pOutData    = ' ';
			}
			else pOutData = Convert.ToChar(metaFields[readIndex]);
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="pOutData">
		/// Data.
		/// </param>
		public void ReadData ( out string pOutData )
		{
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if ( readError == true || this.readIndex >= this.fieldCount ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out string pOutData ) | Invalid length or last get data failed!");
					}
					readError = true;
					pOutData    = "";
					return;
				}
			}
			pOutData = metaFields[readIndex];
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="V2x">
		/// Data.
		/// </param>
		/// <param name="V2y">
		/// Data.
		/// </param>
		public void ReadData ( out float V2x, out float V2y )
		{
			V2x = 0.0f;
			V2y = 0.0f;
			readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out XF.Vector2 pOutData ) | Invalid length or last get data failed!");
				}
				readError = true;
			}
			else {
				V2x = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out XF.Vector2 pOutData ) | Unable to get Vector2.X Data!");
					}
					readError = true;
				}
				else {
					readIndex++;
					if ( readError || this.readIndex >= this.fieldCount ) {
						if( netLogger != null && netLogger.ZU000000027 )
						{
							netLogger.InsertMessage("Failed on ReadData( out XF.Vector2 pOutData ) | Invalid length or last get data failed!");
						}
						readError = true;
					}
					else {
						V2y = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
						if ( readError == true ) {
							if( netLogger != null && netLogger.ZU000000027 )
							{
								netLogger.InsertMessage("Failed on ReadData( out XF.Vector2 pOutData ) | Unable to get Vector2.Y Data!");
							}
							readError = true;
						}
					}
				}
			}
		}
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="V3x">
		/// Data.
		/// </param>
		/// <param name="V3y">
		/// Data.
		/// </param>
		/// <param name="V3z">
		/// Data.
		/// </param>
		public void ReadData ( out float V3x, out float V3y, out float V3z )
		{
			V3x = 0.0f;
			V3y = 0.0f;
			V3z = 0.0f;
			this.readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				if( netLogger != null && netLogger.ZU000000027 )
				{
					netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Invalid length or last get data failed!");
				}
				readError = true;
			}
			else {
				V3x = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
				if ( readError == true ) {
					if( netLogger != null && netLogger.ZU000000027 )
					{
						netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Unable to get Vector3.X Data!");
					}
					readError = true;
				}
				else {
					readIndex++;
					if ( readError || this.readIndex >= this.fieldCount ) {
						if( netLogger != null && netLogger.ZU000000027 )
						{
							netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Invalid length or last get data failed!");
						}
						readError = true;
					}
					else {
						V3y = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
						if ( readError == true ) {
							if ( this.netLogger != null && this.netLogger.ZU000000027 ) this.netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Unable to get Vector3.Y Data!");
							readError = true;
						}
						else {
							readIndex++;
							if ( readError || this.readIndex >= this.fieldCount ) {
								if( netLogger != null && netLogger.ZU000000027 )
								{
									netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Invalid length or last get data failed!");
								}
								readError = true;
							}
							else {
								V3z = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
								if ( readError == true ) {
									if( netLogger != null && netLogger.ZU000000027 )
									{
										netLogger.InsertMessage("Failed on ReadData( out XF.Vector3 pOutData ) | Unable to get Vector3.Z Data!");
									}
									readError = true;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Read metadata, must be call between BeginReadData() and EndReadData().
		/// </summary>
		/// <param name="Pa">
		/// Data.
		/// </param>
		/// <param name="Pb">
		/// Data.
		/// </param>
		/// <param name="Pc">
		/// Data.
		/// </param>
		/// <param name="Pd">
		/// Data.
		/// </param>
		public void ReadData ( out float Pa, out float Pb, out float Pc, out float Pd ) 
		{
			Pa = 0.0f;
			Pb = 0.0f;
			Pc = 0.0f;
			Pd = 0.0f;
			readIndex++;
			if ( readError || this.readIndex >= this.fieldCount ) {
				readError = true;
			}
			else {
				Pa = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
				if ( readError == true ) {
					readError = true;
				}
				else {
					readIndex++;
					if ( readError || this.readIndex >= this.fieldCount ) {
						readError = true;
					}
					else {
						Pb = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
						if ( readError == true ) {
							readError = true;
						}
						else {
							readIndex++;
							if ( readError || this.readIndex >= this.fieldCount ) {
								readError = true;
							}
							else {
								Pc = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
								if ( readError == true ) {
									readError = true;
								}
								else {
									readIndex++;
									if ( readError || this.readIndex >= this.fieldCount ) {
										readError = true;
									}
									else {
										Pd = ZCommon.CommonHelper.StrToFloat(metaFields[readIndex],out readError);
										if ( readError == true ) {
											readError = true;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// [METHOD] [SYNCHRONOUS] Closing read sequence for validation.
		/// </summary>
		/// <returns>
		/// bool  : If true, in order to read valid data.
		/// </returns>
		public bool EndReadData ()
		{
			if ( readError ) return false;
			return true;
		}

		#endregion

		#region [REF PROPERTIES]

		/// <summary>
		/// [PROPERTY] Whether the read sequence finished without errors.
		/// </summary>
		public bool IsEndReadDataSuccess
		{
			get {
				return !readError;
			}
		}

		#endregion
	}
}
