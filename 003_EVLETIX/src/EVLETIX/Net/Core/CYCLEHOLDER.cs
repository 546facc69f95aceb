/*
 * Keeps the last few int values in a fixed-size ring: Insert overwrites the oldest slot once the
 * array is full, and IsExist reports whether a value is among those kept.
 */
namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Spare int[] capacity
    /// <para>(Global hidden)</para>
    /// </summary>
    internal class CycleHolderInt
    {
        internal int[] values;
        internal int[] Values { get { return values; } set { values = value; } }
        private int pointer = 0, capacity;
        public CycleHolderInt(int _capacity) { values = new int[_capacity]; capacity = _capacity; }
        /// <summary>
        /// The pointer wraps before writing, so CurrentPointer can equal Capacity. With capacity 3,
        /// inserting 1, 2, 3, 4 leaves [4,2,3] and pointer 1.
        /// </summary>
        public void Insert(int value) { if (!(pointer < capacity)) pointer = 0; values[pointer] = value; pointer++; }
        public bool IsExist(int value)
        {
            for (int i = 0; i < values.Length; i++)
                if (values[i] == value) return true;
            return false;
        }
        public int Capacity { get { return capacity; } }
        public int CurrentPointer { get { return pointer; } }
    } // end of 'CycleHolderInt' class declaration
} // end of namespace
