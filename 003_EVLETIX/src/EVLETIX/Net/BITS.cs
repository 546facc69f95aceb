using System; 
namespace EVLETIX.Net
{ 
	/// <summary>
	/// EVLETIX Bits methods.
	/// <para>(Global visible)</para>
	/// </summary>
	public struct Bits
	{
		/// <summary>
		/// Index 0 holds the most significant bit and index 7 the least; copies of this struct
		/// share one array.
		/// </summary>
		private bool[] _bitArray;
		public Bits(byte value)
		{
			_bitArray = new bool[8];
			SetByte(value);
		}
		/// <summary>
		/// Sets the 8-Bit array.
		/// </summary>
		/// <param name="byteValue"></param>
		public void SetByte(byte byteValue)
		{
			// A default Bits has a null array, so each member creates it on first use.
			if (_bitArray == null) Initialize();
			// Binary text has no leading zeros, so it is read as a decimal number and padded to
			// eight digits: 5 gives "101", then "00000101".
			string bits = int.Parse(Convert.ToString(byteValue, 2)).ToString("D8");
			_bitArray[0] = (bits[0] == '1' ? true : false);
			_bitArray[1] = (bits[1] == '1' ? true : false);
			_bitArray[2] = (bits[2] == '1' ? true : false);
			_bitArray[3] = (bits[3] == '1' ? true : false);
			_bitArray[4] = (bits[4] == '1' ? true : false);
			_bitArray[5] = (bits[5] == '1' ? true : false);
			_bitArray[6] = (bits[6] == '1' ? true : false);
			_bitArray[7] = (bits[7] == '1' ? true : false);
		}
		internal void LoadByte(byte value)
		{
			if (_bitArray == null) Initialize();
			string bits = int.Parse(Convert.ToString(value, 2)).ToString("D8");
			_bitArray[0] = (bits[0] == '1' ? true : false);
			_bitArray[1] = (bits[1] == '1' ? true : false);
			_bitArray[2] = (bits[2] == '1' ? true : false);
			_bitArray[3] = (bits[3] == '1' ? true : false);
			_bitArray[4] = (bits[4] == '1' ? true : false);
			_bitArray[5] = (bits[5] == '1' ? true : false);
			_bitArray[6] = (bits[6] == '1' ? true : false);
			_bitArray[7] = (bits[7] == '1' ? true : false);
		}
		/// <summary>
		/// Sets a bit state.
		/// </summary>
		/// <param name="index">Bit index. (0-7)</param>
		/// <param name="boolValue">True or False</param>
		public void Set(UInt32 index, bool boolValue)
		{
			// Indexes above 7 are ignored without error.
			if (index > 7) return;
			if (_bitArray == null) Initialize();
			_bitArray[index] = boolValue;
		}
		/// <summary>
		/// Returns a bit state.
		/// </summary>
		/// <param name="index">Bit index (0-7)</param>
		/// <returns></returns>
		public bool Is(UInt32 index)
		{
			if (index > 7) return false;
			else
			{
				if (_bitArray == null) Initialize();
				return _bitArray[index];
			}
		}
		/// <summary>
		/// Gets the result of the 8-bit array.
		/// </summary>
		/// <returns></returns>
		public byte ToByte()
		{
			byte b = 0;
			if (_bitArray == null) Initialize();
			// Index i maps to bit 7 - i, so index 0 alone gives 128.
			for (int i = 0; i < _bitArray.Length; ++i)
				if (_bitArray[i]) b |= (byte)(1 << (7 - i));
			return b;
		}
		private void Initialize() { _bitArray = new bool[8]; _bitArray[0] = false; _bitArray[1] = false; _bitArray[2] = false; _bitArray[3] = false; _bitArray[4] = false; _bitArray[5] = false; _bitArray[6] = false; _bitArray[7] = false; }
	} // end of 'Bits' struct
} // end of namespace
