using System;
using System.Collections.Generic;
using System.Linq;

namespace ZCommon
{
    public static class CommonHelper
    {
        #region Static Or Const Members

        //======== Constants
        //The following const fixes the conversion between radians and decimal degrees.
        public const double cPI = 3.141590118408203; //Defined by nature...dude
        public const double cPI2 = 6.283180236816406; //Defined by nature...dude
        public const double cRADDEGREE = 57.2957763671875; //Defined by nature...dude
        public const double cDEGREERAD = 0.01745329238474369; //Defined by nature...dude
        public const double cNEGINFINITE = -999999999999999.0;
        public const double cPASINFINITE = 999999999999999.0;
        //The constant below fixes converting color value from 0~255 to 0.0~1.0
        public const double cZNACOLORDIV = 0.003921568859368563; // 1/255

        //Constant for upcase, lowcase, numeric chars.
        public const string cUpCaseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public const string cLowerCaseChars = "abcdefghijklmnopqrstuvwxyz";
        public const string cNumericChars = "1234567890";

        //Constants for original converting formulas
        public const double cGRAD_PI = 180.0 / Math.PI;
        public const double cGRAD_PI2 = Math.PI / 180.0;


        //Create a random object and initial seed on first time used.
        static Random _random = new Random();
        static int _seed = System.Environment.TickCount;

        public static float RANDOM_F(float min, float max, int addToSeed)
        {
            _seed = _seed + System.Environment.TickCount + addToSeed;
            _random = null;
            _random = new Random(_seed);
            return (float)_random.NextDouble() * (max - min) + min;
        }
        
        public static void RANDOM_F(ref float min, ref float max, int addToSeed, out float outRand)
        {
            _seed = _seed + System.Environment.TickCount + addToSeed;
            _random = null;
            _random = new Random(_seed);
            outRand = (float)_random.NextDouble() * (max - min) + min;            
        }

        public static int RANDOM_I(int min, int max, int addToSeed)
        {
            _seed = _seed + System.Environment.TickCount + addToSeed;
            _random = null;
            _random = new Random(_seed);
            return _random.Next(min, max); 
        }

        public static void RANDOM_I(ref int min, ref int max, int addToSeed, out int outRand)
        {
            _seed = _seed + System.Environment.TickCount + addToSeed;
            _random = null;
            _random = new Random(_seed);
            outRand = _random.Next(min, max); 
        }

        ////If we want to copy multiple bytes by without using a "for" loop, we just call this function.
        public static void xxxxxCopyBytesTo(byte[] sourceBytes, int sourceStart, int sourceLength, byte[] targetBytes, int targetStart)
        {

            try
            {
                for (int ZIndex = sourceStart; ZIndex < sourceLength; ZIndex++)
                {
                    targetBytes[targetStart] = sourceBytes[ZIndex];
                    targetStart++;
                }
            }
            catch
            { }
        }

        ////Call this function if you want suspend but dont want use "Sleep" or "Threading"
        public static void DoBlockingDelay(int DelayMS)
        {
            int ZStop_at_tick = System.Environment.TickCount + DelayMS;
            while (true)
            {
                if (Environment.TickCount > ZStop_at_tick)
                    return;
            }
        }

        //Call this function if you want to reverse the order of the chars in a string.
        public static string StrReverse(string str)
        {
            String ZTemp = "";
            for (int ZIndex = str.Length - 1; ZIndex >= 0; ZIndex--)
                ZTemp += str[ZIndex].ToString();
            return ZTemp;
        }

        ////Do same thing with similar function above, but with a little performance
        public static string StrReverseRef(ref string str)
        {
            String ZTempstr = "";
            for (int ZIndex = str.Length - 1; ZIndex >= 0; ZIndex--)
                ZTempstr += str[ZIndex].ToString();
            return ZTempstr;
        }

        ////Check if the whole string is all decimal char.
        public static bool StrIsAllNumeric(ref string str)
        {
            if (str == null || str == "")
                return false;
            for (int ZIndex = 0; ZIndex < str.Length; ZIndex++)
            {
                if (!Char.IsDigit(str[ZIndex]))
                    return false;
            }
            return true;
        }

        ////Check if the whole string is all decimal char.
        public static bool StrIsAllNumeric(string str)
        {
            if (str == null || str == "")
                return false;
            for (int ZIndex = 0; ZIndex < str.Length; ZIndex++)
            {
                if (!Char.IsDigit(str[ZIndex]))
                    return false;
            }
            return true;
        }

        //Count how mant chars appear in this string.
        public static int StrCountChar(string str, Char chr)
        {
            int ZRecord = 0;
            for (int ZIndex = 0; ZIndex < str.Length; ZIndex++)
            {
                if (str[ZIndex] == chr)
                    ZRecord++;
            }
            return ZRecord;
        }

        ////Transfer string to float by simply calling "Convert.ToSingle" function
        public static float StrToFloat(string str)
        {
            try
            {
                return Convert.ToSingle(str);
            }
            catch
            {
                return 0.0f;
            }
        }

        ////Transfer string to float by simply calling "Convert.ToSingle" function
        public static float StrToFloat(string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToSingle(str);
            }
            catch
            {
                isError = true;
                return 0.0f;
            }
        }

        ////Same as above, but with a deli-character specified
        public static float StrToFloat(string str, Char deli)
        {
            int ZIndex = str.IndexOf(deli);
            string ZfloatStr;
            if (ZIndex > 0)
            {
                ZfloatStr = str.Substring(0, ZIndex);
                str = str.Remove(0, ZIndex + 1);
            }
            else
                ZfloatStr = str;
            try
            {
                return Convert.ToSingle(ZfloatStr);
            }
            catch
            {
                return 0.0f;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static float StrToFloatRef(ref string str)
        {
            try
            {
                return Convert.ToSingle(str);
            }
            catch
            {
                return -1.0f;
            }
        }
        public static float StrToFloatRef(ref string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToSingle(str);
            }
            catch
            {
                isError = true;
                return -1.0f;
            }
        }
        public static float StrToFloatRef(ref string str, Char deli)
        {
            int ZIndex = str.IndexOf(deli);
            string ZfloatStr;
            if (ZIndex >= 0)
            {
                ZfloatStr = str.Substring(0, ZIndex);
                str = str.Remove(0, ZIndex + 1);
            }
            else
                ZfloatStr = str;
            try
            {
                return Convert.ToSingle(ZfloatStr);
            }
            catch
            {
                return 0.0f;
            }
        }

        ////Get a file's name string from a string by a given "file path string" 
        public static string GetFileNameFromFilePath(string filepath,bool includeExtName)
        {
            if (filepath == null || filepath == "")
                return "";
            filepath = filepath.Trim();
            int ZIndex = -1;
            if (filepath.Contains("\\"))
            {
                while(true)
                {
                    ZIndex = filepath.IndexOf("\\");
                    filepath = filepath.Substring(ZIndex + 1, filepath.Length - (ZIndex + 1));
                    ZIndex = filepath.IndexOf("\\");
                    if (ZIndex == -1)
                        break;
                }
            }
            if (filepath.Contains("/"))
            {
                while (true)
                {
                    ZIndex = filepath.IndexOf("/");
                    filepath = filepath.Substring(ZIndex + 1, filepath.Length - (ZIndex + 1));
                    ZIndex = filepath.IndexOf("/");
                    if (ZIndex == -1)
                        break;
                }
            }
            if (!includeExtName)
            {
                if (filepath.Contains("."))
                {
                    ZIndex = filepath.IndexOf(".");
                    filepath = filepath.Substring(0, ZIndex);
                }
            }
            return filepath;
        }



        ////Transfer string to int by simply calling "Convert.ToInt32" function
        public static int StrToInt(string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                return 0;
            }
        }

        ////Same with above, but with a error flag pass out.
        public static int StrToInt(string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                isError = true;
                return 0;
            }
        }

        ////Same as above, but with a deli-character specified
        public static int StrToInt(string str, Char startIn)
        {
            int ZIndex = str.IndexOf(startIn);
            string ZintStr;
            if (ZIndex > 0)
            {
                ZintStr = str.Substring(0, ZIndex);
                str = str.Remove(0, ZIndex + 1);
            }
            else
                ZintStr = str;
            try
            {
                return Convert.ToInt32(ZintStr);
            }
            catch
            {
                return 0;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static int StrToIntRef(ref string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                return 0;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static int StrToIntRef(ref string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                isError = true;
                return 0;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static int StrToIntRef(ref string str, Char deli)
        {
            int ZIndex = str.IndexOf(deli);
            string ZintStr;
            if (ZIndex >= 0)
            {
                ZintStr = str.Substring(0, ZIndex);
                str = str.Remove(0, ZIndex + 1);
            }
            else
                ZintStr = str;
            try
            {
                return Convert.ToInt32(ZintStr);
            }
            catch
            {
                return 0;
            }
        }


        ////Transfer string to unsigned integer by simply calling "Convert.ToUInt32" function
        public static UInt32 StrToUInt(string str)
        {
            try
            {
                return Convert.ToUInt32(str);
            }
            catch
            {
                return 0;
            }
        }

        ////Same with above, but with a error flag pass out.
        public static UInt32 StrToUInt(string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToUInt32(str);
            }
            catch
            {
                isError = true;
                return 0;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static UInt32 StrToUIntRef(ref string str)
        {
            try
            {
                return Convert.ToUInt32(str);
            }
            catch
            {
                return 0;
            }
        }

        ////Same as above, but we use reference and directed memory access.
        public static UInt32 StrToUIntRef(ref string str, out bool isError)
        {
            isError = false;
            try
            {
                return Convert.ToUInt32(str);
            }
            catch
            {
                isError = true;
                return 0;
            }
        }
        #endregion
    }
}
