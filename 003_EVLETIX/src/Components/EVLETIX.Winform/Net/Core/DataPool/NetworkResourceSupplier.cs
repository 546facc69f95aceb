namespace EVLETIX.Net.Core
{
    using System;
    using System.Collections.Generic;

    internal class ZC000000014
    {
		internal byte[] Data;
		internal bool Flagged;
		internal byte[] ZU000000294 { get { return this.Data; } set { this.Data = value; } }
		internal bool ZU000000366 { get { return this.Flagged; } set { this.Flagged = value; } }

		public ZC000000014()
		{
			this.Data = null;
			this.Flagged = false;
		}
	}

	internal class ZC000000018
	{
		internal bool IsAvailable;
		internal int Order;
		internal ZC000000014[] Packets;
		internal bool ZU000000364 { get { return this.IsAvailable; } set { this.IsAvailable = value; } }
		internal ZC000000014[] ZU000000365 { get { return this.Packets; } set { this.Packets = value; } }

		internal ZC000000018()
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

	internal class ZC000000017
	{
		internal List<ZC000000018> Slots;
		internal int Capacity;
		internal int Sequence;
		internal int ActiveCount;
		internal List<ZC000000018> ZU000000134 { get { return this.Slots; } }
		internal List<ZC000000018> Items { get { return this.Slots; } }
		internal int UsedRows { get { return this.ActiveCount; } }
		internal int ZU000000133 { get { return this.ActiveCount; } set { this.ActiveCount = value; } }
		internal int ZU000000363 { get { return this.Sequence; } set { this.Sequence = value; } }
		internal void ZM000000001() { this.Release(); }
		// Each queue keeps its own sent flags: the same segments may be queued for several players
		internal void ZM000000014(bool first, ZC000000014[] packets)
		{
			ZC000000014[] own = new ZC000000014[packets.Length];
			for (int i = 0; i < packets.Length; i++) own[i] = new ZC000000014 { Data = packets[i].Data };
			this.Add(first, own);
		}
		internal void ZM000000089() { this.Reorder(); }
		internal void ZM000000090(ZC000000018 slot) { this.Recycle(slot); }

		internal ZC000000017(int capacity)
		{
			this.Capacity = capacity;
			this.Initialize();
		}

		internal void Initialize()
        {
			this.Slots = new List<ZC000000018>(this.Capacity);

			for (int i = 0; i < this.Capacity; i++)
			{
				this.Slots.Add(new ZC000000018());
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

		internal void Add(bool first, ZC000000014[] packets)
        {
			ZC000000018 slot = null;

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
				this.Slots.Add(new ZC000000018());
				index = this.Slots.Count - 1;
				slot = this.Slots[index];
			}

			this.Sequence++;

			slot.Packets = packets;
			slot.Order = first ? 1 : this.Sequence;
			slot.IsAvailable = false;

			this.ActiveCount++;
        }

		internal void Add(ZC000000014[] packets, bool first)
        {
			ZC000000018 slot = null;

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
				this.Slots.Add(new ZC000000018());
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
			this.Slots.Sort(delegate(ZC000000018 T1, ZC000000018 T2)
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

		internal void Recycle(ZC000000018 slot)
        {
			slot.Reset();
			this.ActiveCount--;
        }
	}
}
