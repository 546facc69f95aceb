/*
 * Defines the payload holders a caller fills before sending: text, raw bytes, an object, voice
 * data and a structured meta record. Each holder carries the same send settings: sender UID,
 * command, tag, send scheme, encryption, compression and an internal bypass flag. Each constructor
 * calls SetDefault, so a new writer starts with a null payload, zero IDs and the Normal/None enum
 * values. MetaDataWriter also builds its own payload: BeginWriteData starts an empty record, each
 * WriteData appends fields that end in a colon, and EndWriteData closes the record with Z. For
 * example, Begin, WriteData(5), WriteData(true), WriteData("ab") and End give 5:1:ab:Z.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace EVLETIX.Net.Core
{
    public class TextDataWriter
    {
        public string TEXTDATA        = null;

        public Net.Enum.CompressionType CompressionType     = Enum.CompressionType.None;
        public Net.Enum.EncryptionType  EncryptionType      = Enum.EncryptionType.None;
        public Net.Enum.SendScheme      SendScheme          = Enum.SendScheme.Normal;
        internal Boolean                BYPASSREQUEST       = false;
        /// <summary>
        /// Internal alias that reads and writes BYPASSREQUEST.
        /// </summary>
        internal bool ZU000000268 { get { return BYPASSREQUEST; } set { BYPASSREQUEST = value; } }

        public UInt32                   SenderUID           = 0;
        public int                      Command             = 0;
        public string                   Tag                 = null;

        
        public TextDataWriter()
        {
            SetDefault();    
        }

        /// <summary>
        /// Restores every field to its initial value, so one writer can be reused for the next
        /// message.
        /// </summary>
        public void SetDefault()
        {
            TEXTDATA            = null;
            Tag                 = null;

            SenderUID           = 0;
            Command             = 0;

            SendScheme          = Enum.SendScheme.Normal;
            EncryptionType      = Enum.EncryptionType.None;
            CompressionType     = Enum.CompressionType.None;
            
            BYPASSREQUEST       = false;

        }

    }



    public class BytesDataWriter
    {
        public Byte[]               BYTESDATA       = null;
        /// <summary>
        /// IsJson is also backed by BYPASSREQUEST, so IsJson and ZU000000268 always hold the same
        /// value and setting either one changes both.
        /// </summary>
        internal bool               IsJson { get { return BYPASSREQUEST; } set { BYPASSREQUEST = value; } }

        public string               Tag             = null;
        public UInt32				SenderUID		= 0;
        public int                  Command         = 0;

        public Net.Enum.SendScheme      SendScheme      = Enum.SendScheme.Normal;
        public Net.Enum.EncryptionType  EncryptionType   = Enum.EncryptionType.None;
        public Net.Enum.CompressionType CompressionType  = Enum.CompressionType.None;
        internal Boolean                BYPASSREQUEST        = false;
        internal bool ZU000000268 { get { return BYPASSREQUEST; } set { BYPASSREQUEST = value; } }
        
    	
        public BytesDataWriter()
        {
            SetDefault();
	    }

        /// <summary>
        /// Clears payload and settings; because BYPASSREQUEST is cleared, IsJson reads false
        /// afterwards.
        /// </summary>
        public void SetDefault()
        {
            BYTESDATA        = null;
            SenderUID        = 0;
            Command          = 0;
            Tag              = null;

            SendScheme       = Enum.SendScheme.Normal;
            EncryptionType   = Enum.EncryptionType.None;
            CompressionType  = Enum.CompressionType.None;
            BYPASSREQUEST        = false;
        }

    }




    public class ObjectDataWriter
    {
        public object               OBJECT          = null;

        public UInt32                   SenderUID           = 0;
        public int                      Command             = 0;
        public string                   Tag                 = null;

        public Net.Enum.SendScheme      SendScheme          = Enum.SendScheme.Normal;
        public Net.Enum.EncryptionType  EncryptionType      = Enum.EncryptionType.None;
        public Net.Enum.CompressionType CompressionType     = Enum.CompressionType.None;
        internal Boolean                BYPASSREQUEST       = false;
        internal bool ZU000000268 { get { return BYPASSREQUEST; } set { BYPASSREQUEST = value; } }



        public ObjectDataWriter()
        {
            SetDefault();
        }

        public void SetDefault()
        {
            OBJECT           = null;

            SenderUID        = 0;
            Command          = 0;
            Tag              = null;

            SendScheme       = Enum.SendScheme.Normal;
            EncryptionType   = Enum.EncryptionType.None;
            CompressionType  = Enum.CompressionType.None;
            BYPASSREQUEST    = false;

        }

    }
	
	
    public class VoiceDataWriter
    {
        /// <summary>
        /// This class only ever clears VOICEDATA, in StartRecording, Reset and SetDefault; nothing
        /// here writes samples into it.
        /// </summary>
        internal Byte[]               VOICEDATA     = null;
        internal bool                 RECORDING     = false;

        public UInt32                  SenderUID          = 0;
        public int                     Command            = 0;
        public string                  Tag                = null;

        public Net.Enum.SendScheme      SendScheme         = Enum.SendScheme.Normal;
        public Net.Enum.EncryptionType  EncryptionType     = Enum.EncryptionType.None;
        public Net.Enum.CompressionType CompressionType    = Enum.CompressionType.None;
        internal Boolean               BYPASSREQUEST        = false;
        internal bool ZU000000268 { get { return BYPASSREQUEST; } set { BYPASSREQUEST = value; } }

        public VoiceDataWriter()
        {
            SetDefault();

        }

        public void StartRecording()
        {
            // Starting a recording drops any earlier voice data, so a second StartRecording
            // discards what the first one held.
            VOICEDATA       = null;
            RECORDING       = true;
        }



        public void StopRecording()
        {
            // Stopping keeps VOICEDATA, so IsHasVoiceData can still be true afterwards.
            RECORDING       = false;
        }


        public bool IsRecording
        {
            get { return RECORDING; }
        }	

        public bool IsHasVoiceData
        {
            get
            {
                // Both null and a zero-length array count as having no voice data.
                if (VOICEDATA != null && VOICEDATA.Length > 0) return true;
                else return false;
            }
        }

        public void Reset()
        {
            // Unlike StopRecording, this also drops the data.
            StopRecording();
            VOICEDATA       = null;
        }



        /// <summary>
        /// Leaves RECORDING untouched, so calling this during a recording clears the data while
        /// IsRecording still reports true.
        /// </summary>
        public void SetDefault()
        {
            VOICEDATA       = null;	   

            SenderUID       = 0;
            Command         = 0;
            Tag             = null;
            
            SendScheme      = Enum.SendScheme.Normal;
            EncryptionType  = Enum.EncryptionType.None;
            CompressionType = Enum.CompressionType.None;
            BYPASSREQUEST       = false;
        
        }
    }



    public class MetaDataWriter
    {
        public UInt32                  SenderUID          = 0;
        public int                     Command          = 0;
        public string                  Tag              = null;
        
        public Net.Enum.SendScheme      SendScheme       = Enum.SendScheme.Normal;
        public Net.Enum.EncryptionType  EncryptionType   = Enum.EncryptionType.None;
        public Net.Enum.CompressionType CompressionType  = Enum.CompressionType.None;
        
        /// <summary>
        /// m_SText holds the record under construction; this class only clears m_PktBasic and
        /// m_PktExtra.
        /// </summary>
        internal string                m_SText          = null;
        internal string                m_PktBasic       = null;
        internal byte[]                m_PktExtra       = null;

        /// <summary>
        /// Routing filter and its argument; SetDefault resets them to OnLobby and 0.
        /// </summary>
        internal Net.Enum.SendFilter   SendFilter       = Enum.SendFilter.OnLobby;
        internal UInt32                SendFilterData   = 0;
        internal Boolean               BYPASSREQUEST        = false;

        /// <summary>
        /// Neither SetDefault nor LostCnt resets CLIENTUDP.
        /// </summary>
        internal EndPoint              CLIENTUDP        = null;
        internal bool                  INTERNALDATA     = false;
        /// <summary>
        /// Here ZU000000268 maps to INTERNALDATA, not to BYPASSREQUEST as in the other writers.
        /// ZU000000278 and metaString are two names for m_SText, and ZU000000279 and ZU000000280
        /// expose the two packet buffers.
        /// </summary>
        internal bool                  ZU000000268 { get { return INTERNALDATA; } set { INTERNALDATA = value; } }
        internal string                ZU000000278 { get { return m_SText; } set { m_SText = value; } }
        internal string                metaString { get { return m_SText; } set { m_SText = value; } }
        internal string                ZU000000279 { get { return m_PktBasic; } set { m_PktBasic = value; } }
        internal byte[]                ZU000000280 { get { return m_PktExtra; } set { m_PktExtra = value; } }
        /// <summary>
        /// Clears only the three text and packet buffers through LostCnt; every setting keeps its
        /// value.
        /// </summary>
        internal void                  Dispose() { LostCnt(); }



	    public MetaDataWriter()
        {
            SetDefault();
        }

        internal void LostCnt()
        {
            m_SText          = null;
            m_PktBasic       = null;
            m_PktExtra       = null;

        }



        public void SetDefault()
        {
            SenderUID        = 0;
            Command          = 0;
            Tag              = null;
        
            SendScheme       = Enum.SendScheme.Normal;
            EncryptionType   = Enum.EncryptionType.None;
            CompressionType  = Enum.CompressionType.None;

		    SendFilter       = Enum.SendFilter.OnLobby;
            SendFilterData   = 0;
            INTERNALDATA     = false;
            
            m_SText          = null;
            m_PktBasic       = null;
            m_PktExtra       = null;
            BYPASSREQUEST    = false;

        }


        /// <summary>
        /// Starts a fresh record by replacing any earlier text with an empty string and clearing
        /// INTERNALDATA. If no fields follow, EndWriteData treats the record as empty.
        /// </summary>
        public void BeginWriteData()
        {
            int iPos = 4;
            INTERNALDATA = false;

            this.m_SText = "";
        }

        /// <summary>
        /// Cuts a number's text to at most Decimal digits after the point, truncating rather than
        /// rounding. Example: 3.14159 with Decimal 2 gives s1 "3", s2 ".14159" and max 5, so the
        /// result is 3.14. With 2.5 and Decimal 3, Decimal is clamped to 1 and the result stays
        /// 2.5.
        /// </summary>
        private string m_Fix(double Value, int Decimal)
        {
            string tmpS = Value.ToString();
            int pos = tmpS.IndexOf('.');
            // Text without a '.' is returned exactly as ToString gives it, as is text in exponent
            // form such as 1E-05. That covers integers and cultures whose decimal separator is not
            // a dot.
            if (pos > 0 && tmpS.IndexOf('E') < 0)
            {
                string s1 = tmpS.Substring(0, pos);
                // s2 runs from the point to the end of the text; max is its digit count, which
                // caps Decimal.
                string s2 = tmpS.Substring(pos, tmpS.Length - s1.Length);
                int max = s2.Length - 1;
                if (Decimal > max)
                {
                    Decimal = max;
                }
                tmpS = s1 + s2.Substring(0, Decimal + 1);
            }
            else
            {
                tmpS = Value.ToString();
            }
            return tmpS;
        }


        public void WriteData(string sData)
        {
            // A value containing any reserved character (!, :, |, [ or ]) is written as the field
            // 0 instead. This keeps the field count right, but the field cannot be told apart from
            // a real 0. A null string throws NullReferenceException from Contains.
            if (sData.Contains("!"))
            {
                this.m_SText += "0:";
            }
            else if (sData.Contains(":"))
            {
                this.m_SText += "0:";
            }
            else if (sData.Contains("|"))
            {
                this.m_SText += "0:";
            }
            else if (sData.Contains("["))
            {
                this.m_SText += "0:";
            }
            else if (sData.Contains("]"))
            {
                this.m_SText += "0:";
            }
            else this.m_SText = this.m_SText + sData + ":";
        }

        public void WriteData(char cData)
        {
            // Same substitution for a single character, which is tested against :, |, [ and ].
            if (cData == ':')
            {
                this.m_SText += "0:";
            }
            else if (cData == '|')
            {
                this.m_SText += "0:";
            }
            else if (cData == '[')
            {
                this.m_SText += "0:";
            }
            else if (cData == ']')
            {
                this.m_SText += "0:";
            }
            else this.m_SText = this.m_SText + cData.ToString() + ":";
        }


        public void WriteData(int iData)
        {
            this.m_SText = this.m_SText + iData.ToString() + ":";
        }

        /// <summary>
        /// Booleans are written as 1 or 0.
        /// </summary>
        public void WriteData(bool bData)
        {
            if (bData == true) this.m_SText = this.m_SText + "1:";
            else this.m_SText = this.m_SText + "0:";
        }

        public void WriteData(Bits bData)
        {
            // Writes the value that ToByte returns as decimal text.
            this.m_SText = this.m_SText + bData.ToByte().ToString() + ":";
        }

        /// <summary>
        /// For m_Fix, fData is widened to double, whose text can show more digits than the float's
        /// own; m_Fix cuts these off. With iDecimal of 0 or less, the float's own ToString is used.
        /// Example: 1.2345f with iDecimal 2 writes 1.23.
        /// </summary>
        public void WriteData(float fData, int iDecimal)
        {
            string s;
            if (iDecimal > 0)
            {
                s = m_Fix(fData, iDecimal);
            }
            else {
                s = fData.ToString();
            }
            this.m_SText = this.m_SText + s + ":";
        }


        /// <summary>
        /// Writes X and then Y as two fields, each using the float overload's decimal rule. The
        /// Vec3, Vec4 and LineV3 overloads follow the same pattern.
        /// </summary>
        public void WriteData(ZCommon.Vec2 v2Data, int iDecimal)
        {
            string s = "";
            if (iDecimal > 0)
            {
                s = m_Fix(v2Data.X, iDecimal);
            }
            else
            {
                s = v2Data.X.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v2Data.Y, iDecimal);
            }
            else
            {
                s = v2Data.Y.ToString();
            }
            this.m_SText = this.m_SText + s + ":";
        }


        public void WriteData(ZCommon.Vec3 v3Data, int iDecimal)
        {
            string s;
            if (iDecimal > 0)
            {
                s = m_Fix(v3Data.X, iDecimal);
            }
            else
            {
                s = v3Data.X.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v3Data.Y, iDecimal);
            }
            else
            {
                s = v3Data.Y.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v3Data.Z, iDecimal);
            }
            else
            {
                s = v3Data.Z.ToString();
            }
            this.m_SText = this.m_SText + s + ":";
        }
        

        /// <summary>
        /// Four fields, in X, Y, Z, W order.
        /// </summary>
        public void WriteData(ZCommon.Vec4 v4Data, int iDecimal)
        {
            string s;
            if (iDecimal > 0)
            {
                s = m_Fix(v4Data.X, iDecimal);
            }
            else
            {
                s = v4Data.X.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v4Data.Y, iDecimal);
            }
            else
            {
                s = v4Data.Y.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v4Data.Z, iDecimal);
            }
            else
            {
                s = v4Data.Z.ToString();
            }
            this.m_SText = this.m_SText + s + ":";

            if (iDecimal > 0)
            {
                s = m_Fix(v4Data.W, iDecimal);
            }
            else
            {
                s = v4Data.W.ToString();
            }
            this.m_SText = this.m_SText + s + ":";
        }


        /// <summary>
        /// Point, Rect and LineV2 use plain ToString with no decimal limit.
        /// </summary>
        public void WriteData(ZCommon.Point pData)
        {
            this.m_SText = this.m_SText + pData.X.ToString() + ":";
            this.m_SText = this.m_SText + pData.Y.ToString() + ":";
        }


        /// <summary>
        /// Four fields: X, Y, Width, Height.
        /// </summary>
        public void WriteData(ZCommon.Rect rData)
        {
            this.m_SText = this.m_SText + rData.X.ToString() + ":";
            this.m_SText = this.m_SText + rData.Y.ToString() + ":";
            this.m_SText = this.m_SText + rData.Width.ToString() + ":";
            this.m_SText = this.m_SText + rData.Height.ToString() + ":";
        }


        /// <summary>
        /// Four fields: Start X, Start Y, End X, End Y.
        /// </summary>
        public void WriteData(ZCommon.LineV2 l2Data)
        {
            this.m_SText = this.m_SText + l2Data.Start.X.ToString() + ":";
            this.m_SText = this.m_SText + l2Data.Start.Y.ToString() + ":";
            this.m_SText = this.m_SText + l2Data.End.X.ToString() + ":";
            this.m_SText = this.m_SText + l2Data.End.Y.ToString() + ":";
        }


        /// <summary>
        /// Six fields: Start X, Y and Z, then End X, Y and Z.
        /// </summary>
        public void WriteData(ZCommon.LineV3 l3Data, int iDecimal)
        {
            if(iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.Start.X, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.Start.X.ToString() + ":";

            if (iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.Start.Y, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.Start.Y.ToString() + ":";

            if (iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.Start.Z, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.Start.Z.ToString() + ":";

            if (iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.End.X, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.End.X.ToString() + ":";

            if (iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.End.Y, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.End.Y.ToString() + ":";

            if (iDecimal > 0) this.m_SText = this.m_SText + m_Fix(l3Data.End.Z, iDecimal) + ":"; else this.m_SText = this.m_SText + l3Data.End.Z.ToString() + ":";
        }




        /// <summary>
        /// Closes the record. For example, 5:1: becomes 5:1:Z and the method returns true.
        /// </summary>
        public bool EndWriteData()
        {
            // Null or empty text, or BYPASSREQUEST set, replaces the whole record with 0:Z and
            // returns false; a bypass request therefore discards fields already written.
            if (this.m_SText == null || this.m_SText == "" || BYPASSREQUEST == true)
            {
                this.m_SText = "0:Z";
                return false;
            }
            this.m_SText += "Z";
            return true;
        }
    }
}
