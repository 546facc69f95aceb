using System;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    internal sealed class SocketQueue
    {
        /// List a socket queue from one source.
        internal System.Collections.Generic.Queue<System.Net.Sockets.Socket> fQueue;

        /// Held current object as thread going to lock this object
        internal object fLock;

        /// Cached count of sockets in the queue
        internal int fCount;
        internal void Dispose() { this.CleanUp(); }
        internal void Push(System.Net.Sockets.Socket socket) { this.Enqueue(socket); }

        internal SocketQueue(int capacity)
        {
            /// Specify object default capacity
            this.fQueue = new System.Collections.Generic.Queue<System.Net.Sockets.Socket>(capacity);

            this.fLock = new object();

            /// Sets intended default starting count value.
            this.fCount = 0;
        }

        internal void CleanUp()
        {
            /// Perform cleaning first.
            this.Clear();

            /// Free it
            this.fQueue = null;
            this.fLock = null;
        }

        /// Return how many socket already in the queue.
        internal int GetCount()
        {
            return this.fCount;
        }

        internal void Enqueue(System.Net.Sockets.Socket socket)
        {
            lock (fLock)
            {
                if (!this.fQueue.Contains(socket))
                {
                    this.fQueue.Enqueue(socket);
                } /// Avoid duplication

                this.fCount = this.fQueue.Count;
            }
        }

        internal System.Net.Sockets.Socket Dequeue()
        {
            System.Net.Sockets.Socket socket = null;

            lock (this.fLock)
            {
                if (this.fQueue.Count > 0)
                {
                    try
                    {
                        socket = this.fQueue.Dequeue();
                    }
                    catch
                    {
                        socket = null;
                    }

                    this.fCount = this.fQueue.Count;

                    return socket;
                }
            }

            return null;
        }

        internal void Clear()
        {
            lock (fLock)
            {
                while (this.fQueue.Count > 0)
                {
                    System.Net.Sockets.Socket socket;

                    try
                    {
                        socket = this.fQueue.Dequeue();
                    }
                    catch
                    {
                        continue;
                    }

                    socket.Close();
                    socket.Dispose();

                    socket = null;
                }

                this.fCount = 0;
            }
        }
    }

    /// Message class.
    /// <remarks>Message object use for various purpose informing.</remarks>
    /// <remarks>Methods: {Public}.</remarks>
    public class Message
    {
        /// <summary>Message type enumeration constant.</summary>
        public MessageType MessageType;

        /// <summary>The command.</summary>
        public int Command;

        /// <summary>Tag information usually string syntax for passing.</summary>
        public string Tag;

        /// <summary>UID of the sender.</summary>
        public uint SenderUID;

        /// <summary>Name of the sender.</summary>
        public string SenderName;

        /// <summary>Data passing through, for casting purpose.</summary>
        public object DATA;

        //... non-public attribute
        internal bool Locked;
        internal string LockTag;
        internal int LockCode;
        internal int Flag;
        internal bool HasData { get { return this.DATA != null; } }
        internal string RecvINF_MainCommand { get { return this.LockTag; } }
        internal int RecvINF_SenderUniqueId { get { return this.LockCode; } }
    }

    /// <summary>Message class.</summary>
    /// <remarks>Struct: Internal use.</remarks>
    /// <remarks>Methods: Public, Internal.</remarks>
    public class RawMessage
    {
        internal object Data;
        ///// <summary>Message type enumeration constant.</summary>
        internal MessageType MessageType;

        ///// <summary>The command.</summary>
        internal int Command;

        /// <summary>
        ///     Tag information usually string syntaxed for passing.
        /// </summary>
        internal string Tag;

        internal uint SenderUID;
        internal string SenderName;
        internal uint TargetUID;
        internal int TargetCode;
        internal int Flag;
        internal SendScheme SendScheme;
        internal string[] Params;
        internal BroadcastPacket[] Items;
        internal int ParamsCount;
        internal int Offset;
        internal int Length;
        internal int ItemsCount;
        internal bool Ready;
        internal int Order;
        internal bool IsFree;
        /// non-public attributes.
        internal bool Locked;
        internal string LockTag;
        internal int LockCode;
        internal bool IsCommand;
        internal bool ZU000000151 { get { return this.IsCommand; } set { this.IsCommand = value; } }
        internal string ZU000000152 { get { return this.LockTag; } set { this.LockTag = value; } }
        internal int ZU000000153 { get { return this.LockCode; } set { this.LockCode = value; } }
        internal MessageType ZU000000262 { get { return this.MessageType; } set { this.MessageType = value; } }
        internal uint ZU000000263 { get { return this.TargetUID; } set { this.TargetUID = value; } }
        internal int ZU000000264 { get { return this.TargetCode; } set { this.TargetCode = value; } }
        internal int ZU000000266 { get { return this.Flag; } set { this.Flag = value; } }
        internal SendScheme ZU000000267 { get { return this.SendScheme; } set { this.SendScheme = value; } }
        internal uint ZU000000269 { get { return this.SenderUID; } set { this.SenderUID = value; } }
        internal int ZU000000270 { get { return this.Command; } set { this.Command = value; } }
        internal string ZU000000271 { get { return this.Tag; } set { this.Tag = value; } }
        internal string ZU000000272 { get { return this.SenderName; } set { this.SenderName = value; } }

        internal RawMessage()
        {
            this.Reset();
        }

        internal void Reset()
        {
            this.Data = null;
            this.Items = null;

            this.Params = null;

            this.SenderName = null;

            this.Ready = false;

            this.Order = 0;

            this.IsFree = true;

            this.Locked = false;
            this.LockTag = null;
            this.LockCode = 0;
        }
    }

    internal sealed class MessageQueue
    {
        /// <summary>List of message in the sequence.</summary>
        internal System.Collections.Generic.List<RawMessage> fQueue;
        /// <summary>Count of slots in use.</summary>
        internal int fUsedCount;
        /// <summary>Count of message contain in list.</summary>
        internal int fMessageCount;
        internal int fSize;
        /// <summary>Provide with default capacity.</summary>
        internal int fDefaultCapacity;
        internal int fOrder;
        internal int fReach;
        internal int fFreeHint;
        internal int fFirstHint;
        internal System.Collections.Generic.List<RawMessage> Items { get { return this.fQueue; } }
        internal int UsedRows { get { return this.fUsedCount; } }
        internal void Dispose() { this.CleanUp(); }
        internal bool CopyOut() { return this.HasCommandMessage(); }
        internal Message PopHead() { return this.PopFirstCommand(); }
        internal void ReserveFreeEntry() { this.Release(this.Reserve()); }

        internal MessageQueue(int capacity)
        {
            this.fDefaultCapacity = capacity;
            this.fQueue = new System.Collections.Generic.List<RawMessage>(capacity);

            for (int i = 0; i < capacity; i++)
                this.fQueue.Add(new RawMessage());
            this.fQueue.TrimExcess();
            this.fSize = this.fQueue.Count;

            Reset();
        }

        internal void Reset()
        {
            GetQueueCount();

            this.fUsedCount = 0;
            this.fMessageCount = 0;
            this.fOrder = 0;

            this.fReach = 0;
            this.fFreeHint = 0;
            this.fFirstHint = 0;
        }

        /// Cleaning and garbage release itself.
        internal void CleanUp()
        {
            int i = this.fQueue.Count - 1;
            while (i > -1)
            {
                try
                {
                    this.fQueue[i].Reset();
                    this.fQueue[i] = null;
                    this.fQueue.RemoveAt(i);
                }
                catch
                {
                }

                i--;
            }

            this.fQueue = null;
            this.fSize = 0;

            Reset();
        }

        /// <summary>Returns parameter</summary>
        internal int GetQueueCount()
        {
            return this.fSize;
        }

        internal bool HasMessage()
        {
            if (this.fUsedCount < 1)
            {
                if (fOrder > 0) Reset();

                return false;
            }
            else if (this.fMessageCount < 1)
                return false;

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            for (int i = 0; i < scanCount; i++)
            {
                if (!this.fQueue[i].IsFree
                    && this.fQueue[i].Ready
                    && !this.fQueue[i].IsCommand
                    && !this.fQueue[i].Locked)
                {
                    return true;
                } /// Found only one is enough.
            }

            return false;
        }

        internal bool HasDataMessage()
        {
            if (this.fUsedCount < 1)
            {
                if (fOrder > 0) Reset();

                return false;
            }
            else if (this.fMessageCount < 1)
                return false;

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            for (int i = 0; i < scanCount; i++)
            {
                if (this.fQueue[i] == null)
                { }
                else if (!this.fQueue[i].IsFree
                        && this.fQueue[i].Ready
                        && this.fQueue[i].Locked)
                {
                    return true;
                }
            }

            return false;
        }

        internal bool HasCommandMessage()
        {
            if (this.fUsedCount < 1)
            {
                if (fOrder > 0) Reset();

                return false;
            }
            else if (this.fMessageCount < 1)
                return false;

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            for (int i = 0; i < scanCount; i++)
            {
                if (!this.fQueue[i].IsFree
                    && this.fQueue[i].Ready
                    && this.fQueue[i].IsCommand)
                {
                    return true;
                } /// Found only one is enough.
            }

            return false;
        }

        internal RawMessage Reserve()
        {
            RawMessage slot = null;

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            if (fFreeHint >= scanCount)
                fFreeHint = -1;

            if (fFreeHint > -1)
            {
                bool failed = false;
                try
                {
                    slot = this.fQueue[fFreeHint];
                }
                catch
                {
                    failed = true;
                }

                if (!failed)
                {
                    if (slot.IsFree)
                    {
                        if (fFirstHint < 0) fFirstHint = fFreeHint;
                        fFreeHint = -1;
                        Activate(slot);
                        return slot;
                    }
                    else
                    {
                        if (fFirstHint < 0) fFirstHint = fFreeHint;
                    }
                }
            }

            for (int i = 0; i < scanCount; i++)
            {
                try { slot = this.fQueue[i]; }
                catch { continue; }

                if (fFirstHint < 0) fFirstHint = i;

                if (slot.IsFree)
                {
                    Activate(slot);
                    return slot;
                } /// Found one..
            }

            try
            {
                this.fQueue.Add(new RawMessage());
                this.fSize = this.fQueue.Count;

                slot = this.fQueue[fSize - 1];
            }
            catch
            {
                return null;
            }

            if (fFirstHint < 0) fFirstHint = fSize - 1;
            Activate(slot);
            return slot;
        }

        /// Make this available. Set up mechanism.
        private void Activate(RawMessage message)
        {
            if (fOrder > 9999) Renumber();
            fOrder++;

            message.Order = this.fOrder;
            message.IsFree = false;

            this.fUsedCount++;

            if (fReach < fDefaultCapacity) fReach++;
        }

        private void Renumber()
        {
            this.fQueue.Sort(
                (RawMessage T1, RawMessage T2) =>
                {
                    return T1.Order.CompareTo(T2.Order);
                }
                );

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            fOrder = 0;
            for (int i = 0; i < scanCount; i++)
            {
                if (!this.fQueue[i].IsFree)
                {
                    fOrder++;
                    this.fQueue[i].Order = fOrder;
                }
            }
        }

        internal void Commit()
        {
            this.fMessageCount++;
        }

        internal void Release(RawMessage message)
        {
            message.Reset();
            this.fUsedCount--;
        }

        /// <summary>Safe dequeue behavior.</summary>
        internal Message PopFirst()
        {
            return this.DequeueSafe(1);
        }

        /// <summary>Safe dequeue behavior.</summary>
        internal Message PopFirstData()
        {
            return this.DequeueSafe(2);
        }

        /// <summary>Safe dequeue behavior.</summary>
        internal Message PopFirstCommand()
        {
            return this.DequeueSafe(3);
        }

        ///// <summary>Safe dequeue behavior for each operation.</summary>
        internal Message DequeueSafe(int dequeueType)
        {
            if (this.fUsedCount < 1 || this.fMessageCount < 1)
                return null;

            RawMessage slot;
            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            int lowestOrder = 0;
            int foundIndex = -1;
            for (int i = 0; i < scanCount; i++)
            {
                try { slot = this.fQueue[i]; }
                catch { continue; }

                if (slot.IsFree)
                {
                    if (fFreeHint < 0) fFreeHint = i;
                } /// Nothing..
                else
                {
                    if (!slot.Ready) continue;  /// Unlocked Message..
                                                /// Start: Specific message type case
                    if (dequeueType == 1)
                    {
                        if (slot.IsCommand)
                        {
                            continue;
                        } /// Command message not allowed to process here

                        if (slot.Locked)
                        {
                            /// Clean..
                            slot.Reset();
                            if (fFreeHint < 0) fFreeHint = foundIndex;
                            this.fUsedCount--;

                            this.fMessageCount--;

                            continue;
                        }
                    }
                    else if (dequeueType == 2)
                    {
                        if (!slot.Locked) continue;
                    }
                    else if (dequeueType == 3)
                    {
                        if (!slot.IsCommand) continue;
                    } /// Start: False case command message type
                      /// End: Specific message type case

                    if (lowestOrder == 0)
                    {
                        lowestOrder = slot.Order;
                        foundIndex = i;
                    }
                    /// Bigger number don't mean it is order by
                    else if (slot.Order < lowestOrder)
                    {
                        lowestOrder = slot.Order;
                        foundIndex = i;
                    }
                } /// Message true
            }

            if (foundIndex > -1)
            {
                /// Dequeue
                try { slot = this.fQueue[foundIndex]; }
                catch { return null; }

                if (!slot.IsFree && slot.Ready)
                {
                    Message message = new Message();
                    message.MessageType = slot.MessageType;
                    message.Command = slot.Command;
                    message.Tag = slot.Tag;
                    message.SenderUID = slot.SenderUID;
                    message.SenderName = slot.SenderName;

                    message.Locked = slot.Locked;
                    message.LockTag = slot.LockTag;
                    message.LockCode = slot.LockCode;
                    message.Flag = slot.Flag;

                    message.DATA = slot.Data;

                    if (fFreeHint < 0) fFreeHint = foundIndex;
                    slot.Reset();
                    this.fUsedCount--;

                    this.fMessageCount--;

                    return message;
                }
                else
                {
                    if (fFreeHint < 0) fFreeHint = foundIndex;
                }
            } /// Found previously

            return null;
        }

        internal RawMessage Find(
            MessageType messageType, uint targetUID, int targetCode, uint senderUID)
        {
            if (this.fUsedCount < 1)
            {
                return null;
            }

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            RawMessage slot;
            for (int i = 0; i < scanCount; i++)
            {
                try { slot = this.fQueue[i]; }
                catch { continue; }

                if (slot.IsFree)
                {
                    /// Remain unchanged
                }
                else if (slot.MessageType == messageType
                    && slot.TargetUID == targetUID
                    && slot.TargetCode == targetCode
                    && slot.SenderUID == senderUID)
                {
                    return slot;
                }
            } /// for

            return null;
        }

        internal void CleanLocked()
        {
            if (this.fUsedCount < 1) return;

            int scanCount;
            if (fReach < fDefaultCapacity)
                scanCount = fReach + 1;
            else
                scanCount = this.GetQueueCount();

            RawMessage slot;
            for (int i = 0; i < scanCount; i++)
            {
                try { slot = this.fQueue[i]; }
                catch { continue; }

                if (slot.IsFree)
                {
                }
                else
                {
                    if (slot.Locked)
                    {
                        if (slot.Ready) this.fMessageCount--;
                        this.fUsedCount--;
                        slot.Reset();
                    }
                }
            }
        }

        internal void ClearAll()
        {
            RawMessage slot;
            for (int i = 0; i < this.fSize; i++)
            {
                try { slot = this.fQueue[i]; }
                catch { continue; }
                if (!slot.IsFree)
                {
                    slot.Reset();
                }
            }
        }
    }
}
