using System.Text;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using Xunit;

namespace Tests.EVLETIX
{
    public class BuffersTests
    {
        static StreamUnit Unit(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            return new StreamUnit { Data = b, ZU000000046 = b.Length };
        }

        [Fact]
        public void StreamSplitOverBlocksComesOutWholeAndInOrder()
        {
            var q = new StreamPoolQueue(64, new NetLogger());
            q.Push(Unit("[BEG0|first"));
            Assert.Equal(0, q.ReadStream());
            q.Push(Unit(" part|END][BEG0|sec"));
            int n = q.ReadStream();
            Assert.Equal("[BEG0|first part|END]", Encoding.UTF8.GetString(q.OutputBuffer, 0, n));
            Assert.Equal(0, q.ReadStream());
            q.Push(Unit("ond|END]"));
            n = q.ReadStream();
            Assert.Equal("[BEG0|second|END]", Encoding.UTF8.GetString(q.OutputBuffer, 0, n));
        }

        [Fact]
        public void StreamGarbageBeforeBeginIsDropped()
        {
            var q = new StreamPoolQueue(64, new NetLogger());
            q.Push(Unit("xx[BEG0|a|END]"));
            Assert.Equal(-1, q.ReadStream());
            int n = q.ReadStream();
            Assert.Equal("[BEG0|a|END]", Encoding.UTF8.GetString(q.OutputBuffer, 0, n));
        }

        [Fact]
        public void SendQueueHandsOutSlotsPriorityFirstAndRecycles()
        {
            var q = new NetworkResourceSupplier(2);
            q.Push(false, new[] { new BroadcastPacket { Data = new byte[] { 1 } } });
            q.Push(true, new[] { new BroadcastPacket { Data = new byte[] { 2 } } });
            q.Push(false, new[] { new BroadcastPacket { Data = new byte[] { 3 } } });
            Assert.Equal(3, q.ActiveCount);
            q.Reorder();
            Assert.Equal(new byte[] { 2, 1, 3 }, new[] { q.Slots[0].Packets[0].Data[0], q.Slots[1].Packets[0].Data[0], q.Slots[2].Packets[0].Data[0] });
            BroadcastSlot first = q.Slots[0];
            q.Recycle(first);
            Assert.Equal(2, q.ActiveCount);
            Assert.True(first.IsAvailable);
            int slots = q.Slots.Count;
            q.Push(false, new[] { new BroadcastPacket() });
            Assert.Equal(slots, q.Slots.Count);
            Assert.False(first.IsAvailable);
            q.Reorder();
            q.Recycle(q.Slots[0]);
            q.Push(false, new[] { new BroadcastPacket { Data = new byte[] { 5 } } });
            q.Reorder();
            Assert.Equal(new byte[] { 5 }, q.Slots[2].Packets[0].Data);
        }

        // the listener's receive tags: a unit made when all are out is out too, so the next Acquire makes another
        [Fact]
        public void SendStreamPoolHandsEachUnitOutOnce()
        {
            var pool = new SendStreamPool(1, 8);
            StreamUnit first = pool.Acquire(), grown = pool.Acquire();
            Assert.NotSame(grown, pool.Acquire());
            grown.Recycle();
            Assert.Same(grown, pool.Acquire());
            Assert.NotSame(first, grown);
        }

        static void Put(MessageQueue t, string tag, bool command, bool locked)
        {
            RawMessage m = t.Reserve();
            m.ZU000000262 = MessageType.TEXTDATA;
            m.ZU000000271 = tag;
            m.ZU000000151 = command;
            m.Locked = locked;
            m.Ready = true;
            t.Commit();
        }

        [Fact]
        public void MessageTableKeepsOrderAndSeparatesUserSystemAndReplies()
        {
            var t = new MessageQueue(2);
            Assert.False(t.HasMessage());
            Put(t, "a", false, false);
            Put(t, "reply", true, false);
            Put(t, "list", false, true);
            Put(t, "b", false, false);
            RawMessage open = t.Reserve();
            Assert.True(t.HasDataMessage());
            Assert.Equal("list", t.PopFirstData().Tag);
            Assert.True(t.CopyOut());
            Assert.Equal("reply", t.PopHead().Tag);
            Assert.Equal("a", t.PopFirst().Tag);
            Assert.Equal("b", t.PopFirst().Tag);
            Assert.Null(t.PopFirst());
            Assert.False(t.HasMessage());
            Assert.NotNull(open);
        }

        [Fact]
        public void LineZeroOutClearsBothEnds()
        {
            var l = new ZCommon.LineV2();
            l.Start.X = 1; l.End.Y = 2;
            l.ZeroOut();
            Assert.Equal(0.0, l.Start.X + l.End.Y);
        }
    }
}
