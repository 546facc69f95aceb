/*
 * Stores one byte as eight booleans, with index 0 as the most significant bit, and lets each
 * position be addressed by a uint id as well as by index. The byte constructor and SetFromByte
 * fill the flags, SetBitsID relabels a position, SetValue and Is look a position up by id, and
 * ToByte packs the flags back into a byte. Ids start equal to their indices, 0 to 7.
 */
using System;
namespace ZCommon
{
    public class BitsByte
    {
        /// <summary>
        /// Index 0 maps to 0x80 and index 7 to 0x01, which both the byte constructor and ToByte
        /// rely on.
        /// </summary>
        private bool[] _bits;
        /// <summary>
        /// Lookups scan these from index 0 upward and stop at the first match, so if an id is
        /// repeated, only the lower position can be reached.
        /// </summary>
        private uint[] _ids;
        public BitsByte()
        {
            this._bits = new bool[8];
            _ids = new uint[8];
            _ids[0] = 0x00000000;
            _ids[1] = 0x00000001;
            _ids[2] = 0x00000002;
            _ids[3] = 0x00000003;
            _ids[4] = 0x00000004;
            _ids[5] = 0x00000005;
            _ids[6] = 0x00000006;
            _ids[7] = 0x00000007;
        }

        public BitsByte(byte value) : this()
        {
            // Converts the byte to a binary string, parses that as a decimal number and pads it to
            // eight digits, most significant first; for 5, "101" becomes "00000101", setting
            // _bits[5] and _bits[7].
            string ZtempByteStr = Int32.Parse(Convert.ToString(value, 2)).ToString("D8");
            _bits[0] = (ZtempByteStr[0] == '1' ? true : false);
            _bits[1] = (ZtempByteStr[1] == '1' ? true : false);
            _bits[2] = (ZtempByteStr[2] == '1' ? true : false);
            _bits[3] = (ZtempByteStr[3] == '1' ? true : false);
            _bits[4] = (ZtempByteStr[4] == '1' ? true : false);
            _bits[5] = (ZtempByteStr[5] == '1' ? true : false);
            _bits[6] = (ZtempByteStr[6] == '1' ? true : false);
            _bits[7] = (ZtempByteStr[7] == '1' ? true : false);
        }

        /// <summary>
        /// Uses the same conversion as the byte constructor on the existing array and leaves the
        /// ids unchanged.
        /// </summary>
        internal void SetFromByte(byte value)
        {
            string ZtempByteStr = Int32.Parse(Convert.ToString(value, 2)).ToString("D8");
            _bits[0] = (ZtempByteStr[0] == '1' ? true : false);
            _bits[1] = (ZtempByteStr[1] == '1' ? true : false);
            _bits[2] = (ZtempByteStr[2] == '1' ? true : false);
            _bits[3] = (ZtempByteStr[3] == '1' ? true : false);
            _bits[4] = (ZtempByteStr[4] == '1' ? true : false);
            _bits[5] = (ZtempByteStr[5] == '1' ? true : false);
            _bits[6] = (ZtempByteStr[6] == '1' ? true : false);
            _bits[7] = (ZtempByteStr[7] == '1' ? true : false);
        }

        /// <summary>
        /// Set the index value of an id.
        /// </summary>
        /// <param name="id">The id of BitsByte.</param>
        /// <param name="index">[0]~[7] index</param>
        public void SetBitsID(uint id, int index)
        {
            // An index outside 0 to 7 matches no branch and is ignored.
            if(index == 0)
            {
                _ids[0] = id;
            }
            else if(index == 1)
            {
                _ids[1] = id;
            }
            else if (index == 2)
            {
                _ids[2] = id;
            }
            else if (index == 3)
            {
                _ids[3] = id;
            }
            else if (index == 4)
            {
                _ids[4] = id;
            }
            else if (index == 5)
            {
                _ids[5] = id;
            }
            else if (index == 6)
            {
                _ids[6] = id;
            }
            else if (index == 7)
            {
                _ids[7] = id;
            }
        }
        
        public bool[] Bits
        {
            get
            {
                return this._bits;
            }
            // Replaces the whole array; the id lookups still use indices 0 to 7, while ToByte
            // walks the array's full length.
            set
            {
                this._bits = value;
            }
        }

        public void SetValue(uint id, bool value)
        {
            if(_ids[0] == id)
            {
                _bits[0] = value;
            }
            else if (_ids[1] == id)
            {
                _bits[1] = value;
            }
            else if (_ids[2] == id)
            {
                _bits[2] = value;
            }
            else if (_ids[3] == id)
            {
                _bits[3] = value;
            }
            else if (_ids[4] == id)
            {
                _bits[4] = value;
            }
            else if (_ids[5] == id)
            {
                _bits[5] = value;
            }
            else if (_ids[6] == id)
            {
                _bits[6] = value;
            }
            else if (_ids[7] == id)
            {
                _bits[7] = value;
            }
        }

        public bool Is(uint id)
        {
            if (_ids[0] == id)
                return _bits[0];
            else if (_ids[1] == id)
                return _bits[1];
            else if (_ids[2] == id)
                return _bits[2];
            else if (_ids[3] == id)
                return _bits[3];
            else if (_ids[4] == id)
                return _bits[4];
            else if (_ids[5] == id)
                return _bits[5];
            else if (_ids[6] == id)
                return _bits[6];
            else if (_ids[7] == id)
                return _bits[7];
            // Reached only when no slot has the id, so an unknown id reads the same as a cleared
            // bit.
            return false;
        }

        public byte ToByte()
        {
            byte returnvalue = 0x00;
            // Puts index i at bit 7 - i, undoing the byte constructor; flags set at 0 and 7 give
            // 0x81.
            for (int _ZIndex = 0; _ZIndex < this._bits.Length; _ZIndex++)
                if (this._bits[_ZIndex])
                    returnvalue |= (byte)(1 << (7 - _ZIndex));
            return returnvalue;
        }
    }
}
