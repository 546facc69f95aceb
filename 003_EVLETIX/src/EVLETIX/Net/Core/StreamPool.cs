namespace EVLETIX.Net.Core
{
    using System.Collections.Generic;
    using System.Net.Sockets;

    // Temporary object
    internal class StreamUnit
    {
        internal bool IsAvailable;
        internal byte[] Data;
        internal int Length;
        internal Socket TargetSocket;
        internal bool Flagged;
        internal int ZU000000046 { get { return this.Length; } set { this.Length = value; } }
        internal void Dispose() { this.Release(); }
        internal void ResetState() { this.Reset(); }
        internal byte[] Buffer { get { return this.Data; } set { this.Data = value; } }
        internal byte[] buffer { get { return this.Data; } set { this.Data = value; } }
        internal int Size { get { return this.Length; } set { this.Length = value; } }
        internal int length { get { return this.Length; } set { this.Length = value; } }
        internal int BytesReceived { get { return this.Length; } set { this.Length = value; } }
        internal bool IsAnnouncer { get { return this.Flagged; } set { this.Flagged = value; } }
        internal bool isAnnounced { get { return this.Flagged; } set { this.Flagged = value; } }
        internal Socket ownerSocket { get { return this.TargetSocket; } set { this.TargetSocket = value; } }
        internal bool IsFree { get { return this.IsAvailable; } }
        internal void _Z_DestroyPacket() { this.Recycle(); }
        internal void _Z_SPushToPool() { this.Recycle(); }
    
        public StreamUnit()
        {
            Reset();
        }

        public void Reset()
        {
            this.IsAvailable = true;
            this.Data = null;
            this.Length = 0;
            this.TargetSocket = null;
            this.Flagged = false;
        }

        public void Release()
        {
            this.Reset();
        }

        public void Recycle()
        {
            if (this.TargetSocket != null)
            this.TargetSocket = null;

            this.Length = 0;
            this.IsAvailable = true;
            this.Flagged = false;
        }
    }

    // This is the stream queue pool, for holding received 
    // stream from client packet
    internal class ReceivedStreamQueue
    {
        //* Members

        private Queue<StreamUnit> queue;
        private object syncRoot = new object();
        private int count = 0;
        internal void Dispose() { this.Release(); }
        internal void Push(byte[] data, int length, bool flagged) { this.Enqueue(data, length, flagged); }
        internal void _Z_CleanUp() { this.Release(); }
        internal void _Z_Clear() { this.Clear(); }
        internal int _Z_Count() { return this.GetCount(); }
        internal StreamUnit _Z_DeQueue() { return this.Dequeue(); }
        internal void _Z_EnQueue(StreamUnit unit) { this.Enqueue(unit); }
        internal void _Z_GarbageTest(StreamUnit unit) { this.Enqueue(unit); }

        //* Constructor
		//
		// Take one parameter, which is number of initial 
		// stream capacity, if number of stream unit exceeded,
		// storage will grow automatically (but at performance 
		// cost)

        internal ReceivedStreamQueue(int capacity)
        {
            this.queue = new Queue<StreamUnit>(capacity);
            this.count = 0;
        }

        internal void Release()
        {
            this.Clear();

            this.queue = null;
            this.syncRoot = null;
        }

        internal int GetCount()
        {
            return this.count;
        }

        internal void Enqueue(byte[] data, int length, bool flagged)
        {
            lock (this.syncRoot)
            {
                StreamUnit unit = new StreamUnit();
                unit.Data = data;
                unit.Length = length;
                unit.Flagged = flagged;

                this.queue.Enqueue(unit);

                this.count = this.queue.Count;
            }
        }

        internal void Enqueue(StreamUnit unit)
        {
            lock (this.syncRoot)
            {
                this.queue.Enqueue(unit);

                this.count = this.queue.Count;
            }
        }

        internal StreamUnit Dequeue()
        {
            StreamUnit unit = null;

            lock (this.syncRoot)
            {
                if (this.queue.Count > 0)
                {
                    try
                    {
                        unit = this.queue.Dequeue();
                    }
                    catch
                    {
                        unit = null;
                    }

                    this.count = this.queue.Count;
                    return unit;
                }
            }

            return null;
        }

        internal void Clear()
        {
            lock (this.syncRoot)
            {
                while (this.queue.Count > 0)
                {
                    StreamUnit unit;

                    try
                    {
                        // Dequeue to be removed now
                        unit = this.queue.Dequeue();
                    }
                    catch
                    {
                        // In case the current Dequeue
                        // failed to executed
                        continue;
                    }

                    unit.Release();
                    unit = null;
                }

                this.count = 0;
            }
        }
    }

    // This is the stream queue pool, for holding stream to be 
    // send to client
    internal sealed class SendStreamPool
    {
        internal List<StreamUnit> Units = null;
        internal object SyncRoot = new object();

        private int streamSize;
        internal List<StreamUnit> Items { get { return this.Units; } }
        internal int PktBufferSize { get { return this.streamSize; } }
        internal void _Z_CleanUp() { this.Release(); }
        internal StreamUnit _Z_SPopPoolObject() { return this.Acquire(); }
        internal StreamUnit GetPacket() { return this.Acquire(); }
        private int count = 0;


        //* Constructor
		//
		// Take two parameters, which are number of initial 
		// stream capacity and size of each stream, if number 
		// of stream unit exceeded, storage will grow 
		// automatically (but at performance cost)

        internal SendStreamPool(int capacity, int size)
        {
            this.streamSize = size;
            this.Units = new List<StreamUnit>(capacity);

            for (int i = 0; i < capacity; i++)
            {
                this.Units.Add(new StreamUnit());
                this.Units[i].Data = new byte[size];
            }

            this.Units.TrimExcess();
            this.count = this.Units.Count;
        }

        internal void Release()
        {
            lock (this.SyncRoot)
            {
                int index = this.Units.Count - 1;
                while (index > -1)
                {
                    try
                    {
                        this.Units[index].Release();
                        this.Units[index] = null;
                        this.Units.RemoveAt(index);
                    }
                    catch
                    {
                    }

                    index--;
                }

                this.Units = null;
                this.count = 0;
            }

            this.SyncRoot = null;
        }

        internal int GetCount()
        {
            return this.count;
        }

		internal StreamUnit Acquire()
		{
            lock (this.SyncRoot)
            {
                for (int i = 0; i < this.Units.Count; i++)
                {
                    if (this.Units[i].IsAvailable &&
                        this.Units[i].Length == 0)
                        {
                            // Mark as unavailable
                            this.Units[i].IsAvailable = false;

                            // Return for use
                            return this.Units[i];
                        }
                }

                // If reached this point, that mean no stream 
                // left to be use, so just create new one
                StreamUnit unit = new StreamUnit();
                unit.Data = new byte[this.streamSize];
                unit.IsAvailable = false;
                this.Units.Add(unit);

                // Remember this count
                this.count = this.Units.Count;

                return unit;
            }
		}

        internal void RecycleAll()
        {
            lock (this.SyncRoot)
            {
                foreach (StreamUnit unit in this.Units)
                {
                    unit.Recycle();
                }
            }
        }
    }
}
