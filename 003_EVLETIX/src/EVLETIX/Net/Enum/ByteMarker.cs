/*
 * Gives names to single byte values as compile-time constants. Most are the ASCII codes for
 * brackets, letters, pipe and colon, so raw bytes can be compared against them directly without
 * converting to characters.
 */
using System;

namespace EVLETIX.Net.Enum
{
    internal static class ByteMarker
    {
        public const byte NULL_BYTE = 0;
        public const byte OPEN_BRACKET = 91;//91 [
        public const byte CLOSE_BRACKET = 93;//93 ]
        public const byte CHAR_A = 65; //A
        public const byte CHAR_B = 66; //B
        public const byte CHAR_C = 67; //C
        public const byte CHAR_D = 68; //D
        public const byte CHAR_E = 69; //E
        public const byte CHAR_N = 78; //N
        public const byte CHAR_G = 71; //G
        public const byte PIPE = 124; //|
        public const byte COLON = 58; //:
        public const byte CHAR_Z = 90;//Z
        /// <summary>
        /// Unlike the entries above it, these two values are not ASCII character codes named in
        /// their comments, so they are taken only as the numbers written.
        /// </summary>
        public const byte INITIAL_TYPE = 200;//Initial Type
        public const byte PREDEFINED_DATATYPE = 80;//Predefind Datatype
    }
}
