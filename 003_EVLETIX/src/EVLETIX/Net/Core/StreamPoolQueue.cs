using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    // This doesnt use any of the equipments before     
    // for better lighter performance

    internal class StreamPoolQueue
    {
        private NetLogger logger;
        internal string Puid;

        // Internal buffer
        private byte[] buffer;    // internal buffer
        private int bufferLength = 0;   // valid buffer size
        private byte[] transferBuffer;    // transfer buffer
        private int transferLength;       // transfer byte

        // ReadBytes
        internal byte[] OutputBuffer;  // transfer buffer to user
        private int outputLength;

        private bool foundBegin;     // found start token
        private int beginIndex = 0;
        private bool foundEnd;     // found final token
        private int endIndex = 0;
        internal int BlockCapacity { get { return this.FreeSpace; } }
        internal byte[] messBlock { get { return this.OutputBuffer; } }
        internal void _Z_EnQueue(StreamUnit unit) { this.Append(unit); }
        internal int _Z_ReadMessBlock() { return this.ReadStream(); }
        internal void Push(StreamUnit unit) { this.Append(unit); }
        internal void Dispose() { this.Release(); }

        // Constructor
        internal StreamPoolQueue(int size, NetLogger netLogger)
        {
            this.logger = netLogger;
            this.Puid = "?";

            this.buffer = new byte[size * 8];
            this.transferBuffer = new byte[size * 8];
            this.OutputBuffer = new byte[size * 2];

            this.bufferLength = 0;
        }

        // Reset
        internal void Reset()
        {
            this.bufferLength = 0;
        }

        internal void Release()
        {
            this.logger = null;
            this.buffer = null;
            this.transferBuffer = null;
            this.OutputBuffer = null;
            this.bufferLength = 0;
        }

        internal void Append(StreamUnit unit)
        {
            System.Buffer.BlockCopy(
                unit.Data,                  // src
                0,                          // start from
                this.buffer,                // dest
                this.bufferLength,          // append to
                unit.Length);               // numbers to append

            this.bufferLength += unit.Length;
        }

        // Return :
        // - Positive integer indicate number of bytes available in 
        //   OutputBuffer
        //
        // - Zero indicate no completed stream data is available yet
        //
        // - Negative integer indicate garbage was discarded
        internal int ReadStream()
        {
            if (this.bufferLength == 0)
            {
                return 0;
            }

            this.foundBegin = false;
            this.beginIndex = this.FindBegin(out this.foundBegin);
            this.foundEnd = false;
            this.endIndex = this.FindEnd(out this.foundEnd);

            // Found END without BEG
            // Garbage
            if (this.foundEnd && ! this.foundBegin)
            {
                if (this.logger.ZU000000027)
                {
                    this.logger.InsertMessage(
                        "EVLETIX | E | STREAM POOL GARBAGE | Found END without BEG | PUID = " + 
                        this.Puid);
                }

                if (this.bufferLength - 1 > this.endIndex)
                {
                    this.transferLength = this.bufferLength - this.endIndex - 1;
                    this.endIndex++;

                    for (int i = 0; i < this.transferLength; i++)
                    this.transferBuffer[i] = this.buffer[this.endIndex + i];
                    this.transferBuffer.CopyTo(this.buffer, 0);

                    this.bufferLength = this.transferLength;
                }

                else
                this.bufferLength = 0;

                return -1;
            }

            // Found BEG but not at index 0
            // Garbage
            else if (this.foundBegin && this.beginIndex > 0)
            {
                if (this.logger.ZU000000027)
                {
                    this.logger.InsertMessage(
                        "EVLETIX | E | STREAM POOL GARBAGE | Found BEG not on index 0 | PUID = " + 
                        this.Puid);
                }

                if (this.bufferLength - this.beginIndex > 0)
                {
                    this.transferLength = this.bufferLength - this.beginIndex;

                    for (int i = 0; i < this.transferLength; i++)
                    this.transferBuffer[i] = this.buffer[this.beginIndex + i];
                    this.transferBuffer.CopyTo(this.buffer, 0);

                    this.bufferLength = this.transferLength;
                }
                else this.bufferLength = 0;
                return -1;
            }

            // Found BEG + END = Complete data inspection
            // Legal stream
            if (this.foundBegin && this.foundEnd)
            {
                int nextBegin = this.FindBeginMarker(
                    this.buffer,            // buffer
                    this.beginIndex + 4,    // from index
                    this.endIndex);         // to index

                // Another BEG found after the very 
                // first BEG, which mean this is data corruption
                if (nextBegin > 0)
                {
                    if (this.logger.ZU000000027)
                    {
                        this.logger.InsertMessage(
                            "EVLETIX | E | STREAM POOL GARBAGE | Found double BEG marker | PUID = " + 
                            this.Puid);
                    }

                    this.transferLength = this.bufferLength - nextBegin;

                    for (int i = 0; i < this.transferLength; i++)
                    this.transferBuffer[i] = this.buffer[nextBegin + i];
                    this.transferBuffer.CopyTo(this.buffer, 0);

                    this.bufferLength = this.transferLength;

                    return -1;
                }

                this.outputLength = this.endIndex + 1;

                // Transfer this data to transfer buffer
                System.Buffer.BlockCopy(
                    this.buffer,        // src
                    0,                  // start
                    this.OutputBuffer,  // dst
                    0,                  // start
                    this.outputLength); // number of byte

                // Shift any overflow buffer to index 0 again
                if (this.bufferLength - 1 > this.endIndex)
                {
                    this.transferLength = this.bufferLength - this.endIndex - 1;
                    this.endIndex++;

                    System.Buffer.BlockCopy(
                        this.buffer,            // src
                        this.endIndex,          // start
                        this.transferBuffer,    // dst
                        0,                      // start 
                        this.transferLength);   // nb of byte

                    System.Buffer.BlockCopy(
                        this.transferBuffer,    // src
                        0,                      // start 
                        this.buffer,            // dst 
                        0,                      // start
                        this.transferLength);   // nb of byte

                    this.bufferLength = this.transferLength;
                }
                else
                this.bufferLength = 0;

                return this.outputLength;
            }

            // Can still accept indefinite amount of bytes
            else if (this.bufferLength < this.buffer.Length - 1)
            {
                return 0;   // nothing to return yet
            }

            // Internal buffer is full of garbage
            // Garbage
            else
            {
                if (this.logger.ZU000000027)
                {
                    this.logger.InsertMessage(
                        "EVLETIX | E | STREAM POOL GARBAGE | The whole pool is occupied by garbage stream | PUID = " + 
                        this.Puid);
                }

                this.bufferLength = 0;   // its a complete garbage
                return -1;
            }
        }

        internal int FreeSpace
        {
            get { return this.buffer.Length - this.bufferLength; }
        }

        private int FindBegin(out bool found)
        {
            found = false;
            for (int i = 0; i < this.bufferLength; i++)
            {
                if (! (i + 3 < this.bufferLength))
                return 0;

                if (this.buffer[i] == ByteMarker.OPEN_BRACKET &&
                    this.buffer[i + 1] == ByteMarker.CHAR_B &&
                    this.buffer[i + 2] == ByteMarker.CHAR_E &&
                    this.buffer[i + 3] == ByteMarker.CHAR_G)
                    {
                        found = true;
                        return i;
                    }
            }
            return 0;
        }

        private int FindEnd(out bool found)
        {
            found = false;
			for (int i = 0; i < this.bufferLength; i++)
            {
                if (!(i + 3 < this.bufferLength))
                return 0;

                if (this.buffer[i] == ByteMarker.CHAR_E &&
                    this.buffer[i + 1] == ByteMarker.CHAR_N &&
                    this.buffer[i + 2] == ByteMarker.CHAR_D &&
                    this.buffer[i + 3] == ByteMarker.CLOSE_BRACKET)
                    {
                        found = true;
                        return i+3;
                    }
            }
            return 0;
		}

        internal int FindBeginMarker(byte[] data, int from, int to)
        {
            for (int i = from; i < to; i++)
            {
                if (!(i + 3 < to))
                return - 1;

                if (data[i] == ByteMarker.OPEN_BRACKET &&
                    data[i + 1] == ByteMarker.CHAR_B &&
                    data[i + 2] == ByteMarker.CHAR_E &&
                    data[i + 3] == ByteMarker.CHAR_G)
                    {
                        return i;
                    }
            }
            return -1;
        }

        internal int FindEndMarker(byte[] data, int from, int to)
        {
            for (int i = from; i < to; i++)
            {
                if (!(i + 3 < to))
                return -1;

                if (data[i] == ByteMarker.CHAR_E &&
                    data[i + 1] == ByteMarker.CHAR_N &&
                    data[i + 2] == ByteMarker.CHAR_D &&
                    data[i + 3] == ByteMarker.CLOSE_BRACKET)
                    {
                        return i + 3;
                    }
            }
            return - 1;
        }

        internal bool IsCompleteStream(byte[] data, int length)
        {
			if (length < 4) return false;

            if (data[0] == (byte)'[' &&
                data[1] == (byte)'B' &&
                data[2] == (byte)'E' &&
                data[3] == (byte)'G')
                {
                    if (data[length - 4] == (byte)'E' &&
                        data[length - 3] == (byte)'N' &&
                        data[length - 2] == (byte)'D' &&
                        data[length - 1] == (byte)']')
                        {
                            return true;
                        }
                }

            return false;
        }
    }
}
