namespace EVLETIX.Net.Core
{
    using System;
    using System.Collections.Generic;

    internal class BroadcastPacket
    {
		internal byte[] Data;
		internal bool Flagged;

		public BroadcastPacket()
		{
			this.Data = null;
			this.Flagged = false;
		}
	}

	internal class BroadcastSlot
	{
		internal bool IsAvailable;
		internal int Order;
		internal BroadcastPacket[] Packets;

		internal BroadcastSlot()
		{
			this.Reset();
		}

		internal void Reset()
		{
			this.IsAvailable = true;
			this.Order = 99999;

			if (this.Packets != null)
			{
				for (int i = 0; i < this.Packets.Length; i++)
				this.Packets[i].Data = null;

				this.Packets = null;
			}
		}

		internal void Release()
        {
			this.Reset();
        }
	}

	internal class NetworkResourceSupplier
	{
		internal List<BroadcastSlot> Slots;
		internal int Capacity;
		internal int Sequence;
		internal int ActiveCount;
		internal List<BroadcastSlot> Items { get { return this.Slots; } }
		internal int UsedRows { get { return this.ActiveCount; } }
		internal void Dispose() { this.Release(); }
		// Each queue keeps its own sent flags: the same segments may be queued for several players
		internal void Push(bool first, BroadcastPacket[] packets)
		{
			BroadcastPacket[] own = new BroadcastPacket[packets.Length];
			for (int i = 0; i < packets.Length; i++) own[i] = new BroadcastPacket { Data = packets[i].Data };
			this.Add(first, own);
		}

		internal NetworkResourceSupplier(int capacity)
		{
			this.Capacity = capacity;
			this.Initialize();
		}

		internal void Initialize()
        {
			this.Slots = new List<BroadcastSlot>(this.Capacity);

			for (int i = 0; i < this.Capacity; i++)
			{
				this.Slots.Add(new BroadcastSlot());
				this.Slots[i].Order = 9999;
			}

			this.Slots.TrimExcess();

			this.ActiveCount = 0;
			this.Sequence = 0;
		}

		internal void Rebuild()
        {
			this.Release();
			this.Initialize();
        }

		internal void Release()
        {
			int i = this.Slots.Count - 1;
			while (i > -1)
			{
				try
				{
					this.Slots[i].Release();
					this.Slots[i] = null;
					this.Slots.RemoveAt(i);
				}
				catch
				{
				}

				i--;
			}

			this.Slots = null;
		}

		internal void Add(bool first, BroadcastPacket[] packets)
        {
			BroadcastSlot slot = null;

			int index = this.Slots.Count - 1;
			while (index > -1)
			{
				if (this.Slots[index].IsAvailable)
				{
					slot = this.Slots[index];

					break;
				}

				index--;
			}

			// Create new if existing one not available
			if (slot == null)
			{
				this.Slots.Add(new BroadcastSlot());
				index = this.Slots.Count - 1;
				slot = this.Slots[index];
			}

			this.Sequence++;

			slot.Packets = packets;
			slot.Order = first ? 1 : this.Sequence;
			slot.IsAvailable = false;

			this.ActiveCount++;
        }

		internal void Add(BroadcastPacket[] packets, bool first)
        {
			BroadcastSlot slot = null;

			int index = this.Slots.Count - 1;
			while (index > -1)
			{
				if (this.Slots[index].IsAvailable)
				{
					slot = this.Slots[index];

					break;
				}

				index--;
			}

			// Create new if existing one not available
			if (slot == null)
			{
				this.Slots.Add(new BroadcastSlot());
				index = this.Slots.Count - 1;
				slot = this.Slots[index];
			}

			this.Sequence++;

			slot.Packets = packets;
			slot.Order = first == true ? 1 : this.Sequence;
			slot.IsAvailable = false;

			this.ActiveCount++;
        }

		internal void Reorder()
        {
			this.Slots.Sort(delegate(BroadcastSlot T1, BroadcastSlot T2)
			{
				return T1.Order.CompareTo(T2.Order);
			});

			int last = this.Slots.Count - 1;
			for (int i = 0; i <= last; i++)
			{
				if (this.Slots[i].IsAvailable)
				{
					break;
				}

				// Assign smaller number to first recyclable object
				this.Slots[i].Order = i;
			}

			this.Sequence = last + 1;
        }

		internal void Recycle(BroadcastSlot slot)
        {
			slot.Reset();
			this.ActiveCount--;
        }
	}
}
