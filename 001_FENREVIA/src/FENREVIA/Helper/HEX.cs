using System;
using System.Linq;

namespace FENREVIA.Helper
{
    /// <summary>
    /// defines methods for handling hexadecimal numbers, the HEX-Value of a Color and interpolation between colors
    /// </summary>
    public static class HEX
    {
        #region convert hex and to color
        /// <summary>
        /// converts a hex string to int
        /// </summary>
        /// <param name="hexstr">hex string</param>
        /// <returns>decimal conversion of hexstr</returns>
        public static int HexUtHexToInt(string hexstr)
        {
            hexstr = hexstr.ToUpper();
            int n = 0;
            char[] ch = hexstr.ToCharArray();
            for (int i = ch.Length - 1; i >= 0; i--)
            {
                if ((ch[i] >= '0') && (ch[i] <= '9'))
                {
                    n += (ch[i] - 48) * (int)Math.Pow(16, ch.Length - 1 - i);
                }
                else if ((ch[i] >= 'A') && (ch[i] <= 'F'))
                {
                    n += (ch[i] - 55) * (int)Math.Pow(16, ch.Length - 1 - i);
                }
                else
                {
                    n = 0;
                    break;
                }
            }
            return n;
        }

        /// <summary>
        /// converts an int to an hex string
        /// </summary>
        /// <param name="hexint">int value</param>
        /// <returns>hexint converted to hex string</returns>
        public static string HexUtIntToHexStr(int hexint)
        {
            int i = 1;
            int tmp;
            string result = "";
            while ((hexint + 15) > Math.Pow(16, i - 1))
            {
                tmp = (int)(hexint % Math.Pow(16, i));
                tmp = (int)(tmp / Math.Pow(16, i - 1));
                if (tmp <= 9)
                {
                    result += (char)(tmp + 48);
                }
                else
                {
                    result += (char)(tmp + 55);
                }
                hexint -= tmp;
                i++;
            }
            return new string(result.Reverse().ToArray());
        }


        /// <summary>
        /// converts an int into an hex string with given length
        /// </summary>
        /// <param name="hexint">int value</param>
        /// <param name="length">length of resulting hex string</param>
        public static string HexUtIntToHexStr(int hexint, int length)
        {
            string result = HexUtIntToHexStr(hexint);
            string null0 = "";
            if (result.Length < length)
            {
                for (int i = 0; i < length - result.Length; i++)
                {
                    null0 += "0";
                }
            }
            return null0 + result;
        }

        /// <summary>
        /// takes a hex value (as string) and converts it to the RBG-Value of a Microsoft.Xna.Framework.Color
        /// </summary>
        /// <param name="pHexString">the hex value</param>
        /// <returns>the RBG-Value of a Microsoft.Xna.Framework.Color</returns>
        public static Microsoft.Xna.Framework.Color HexUtHexStrToColor(string pHexString)
        {
            Microsoft.Xna.Framework.Color result;
            int r = 0;
            int g = 0;
            int b = 0;
            if (pHexString.Length == 6) //only RGB values, no alpha channel
            {
                r = HexUtHexToInt(pHexString.Substring(0, 2));
                g = HexUtHexToInt(pHexString.Substring(2, 2));
                b = HexUtHexToInt(pHexString.Substring(4, 2));
                result = new Microsoft.Xna.Framework.Color((byte)r, (byte)g, (byte)b);
                return result;
            }
            
            return Microsoft.Xna.Framework.Color.White;
        }


        /// <summary>
        /// takes a color value and converts it into an hex string
        /// </summary>
        /// <param name="pColor">color to convert</param>
        /// <returns>hex string value od a color</returns>
        public static string HexUtColorToHexStr(Microsoft.Xna.Framework.Color pColor)
        {
            return (HexUtIntToHexStr(pColor.R, 2) + HexUtIntToHexStr(pColor.G, 2) + HexUtIntToHexStr(pColor.B, 2));
        }


        /// <summary>
        /// interpolates between two colors
        /// </summary>
        /// <param name="startColor">start color</param>
        /// <param name="endColor">end color</param>
        /// <param name="deltaTime">current time</param>
        /// <param name="oColor">resulting color of interpolating from startColor to endColor</param>
        public static void InterpolateColor(ref Microsoft.Xna.Framework.Color startColor, ref Microsoft.Xna.Framework.Color endColor, float deltaTime, ref Microsoft.Xna.Framework.Color oColor)
        {
            float deltaTime1 = 1 - deltaTime;
            oColor.R = (byte)((startColor.R * deltaTime1) + (endColor.R * deltaTime));
            oColor.G = (byte)((startColor.G * deltaTime1) + (endColor.G * deltaTime));
            oColor.B = (byte)((startColor.B * deltaTime1) + (endColor.B * deltaTime));
            oColor.A = (byte)((startColor.A * deltaTime1) + (endColor.A * deltaTime));
        }

        #endregion
    }
}
