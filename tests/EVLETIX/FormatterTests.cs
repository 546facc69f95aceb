using System;
using System.IO;
using System.Text;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using Xunit;

namespace Tests.EVLETIX
{
    [Serializable]
    public class Payload { public int Score; public string Name; }

    public class FormatterTests
    {
        internal static LobbyClient NewClient()
        {
            CNetSetting setting = new CNetSetting();
            setting.SetDefault();
            return new LobbyClient(setting);
        }

        internal static MessageState Block(PacketFormatter f, MessageType type, int size)
        {
            MessageState m = new MessageState();
            m.ResetState();
            m.ZU000000262 = type;
            m.ZU000000263 = f.NextReferenceStamp();
            m.ZU000000269 = 7;
            m.ZU000000270 = 12;
            m.ZU000000271 = "tag";
            string text = new string('x', size - 1) + "\u00e9";
            if (type == MessageType.TEXTDATA) m.ZU000000279 = text;
            else if (type == MessageType.CMETADATA) m.ZU000000278 = text.Replace('x', '1');
            else if (type == MessageType.OBJDATA)
            {
                f.ZU000000369.SetLength(0);
                f.ZU000000367.Serialize(f.ZU000000369, new Payload { Score = 3, Name = text });
                m.ZU000000280 = f.ZU000000369.ToArray();
            }
            else
            {
                m.ZU000000280 = new byte[size];
                for (int i = 0; i < size; i++) m.ZU000000280[i] = (byte)i;
            }
            return m;
        }

        // header fields of one segment: type/counter marker, sender, size
        static string[] Fields(byte[] seg)
        {
            string s = Encoding.UTF8.GetString(seg);
            Assert.StartsWith("[BEG0|", s);
            Assert.EndsWith("END]", s);
            return s.Split('|');
        }

        [Theory]
        [InlineData(MessageType.TEXTDATA, 20)]
        [InlineData(MessageType.BYTESDATA, 20)]
        [InlineData(MessageType.OBJDATA, 20)]
        [InlineData(MessageType.CMETADATA, 20)]
        [InlineData(MessageType.TEXTDATA, 700)]
        [InlineData(MessageType.BYTESDATA, 700)]
        [InlineData(MessageType.OBJDATA, 700)]
        public void SegmentsFitTheMtuAndCarryWhatTheParsersRead(MessageType type, int size)
        {
            PacketFormatter f = NewClient().SenderMngr.m_Transmitter;
            f.ZU000000120 = 200;
            MessageState m = Block(f, type, size);
            BroadcastPacket[] parts = f.CreateSegments(m);
            int total = type == MessageType.TEXTDATA ? m.ZU000000279.Length : type == MessageType.CMETADATA ? m.ZU000000278.Length : m.ZU000000280.Length;
            if (type != MessageType.OBJDATA || size > 100) Assert.Equal(size > 100, parts.Length > 1);
            int sum = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                byte[] seg = parts[i].Data;
                Assert.True(seg.Length <= 200);
                string[] fields = Fields(seg);
                string counter = m.ZU000000263.ToString("D4");
                Assert.Equal(((int)type).ToString() + counter, fields[1].Substring(0, 5));
                Assert.Equal(counter + "END]", Encoding.UTF8.GetString(seg, seg.Length - 8, 8));
                Assert.Equal("7:12:tag", fields[2]);
                string[] sizeField = fields[3].Split(':');
                if (parts.Length == 1) Assert.Single(sizeField);
                else Assert.Equal(new[] { i.ToString(), parts.Length.ToString(), total.ToString() }, new[] { sizeField[1], sizeField[2], sizeField[3] });
                sum += int.Parse(sizeField[0]);
            }
            Assert.Equal(total, sum);
        }

        [Fact]
        public void NothingFitsAnMtuBelowTheHeader()
        {
            PacketFormatter f = NewClient().SenderMngr.m_Transmitter;
            f.ZU000000120 = 20;
            Assert.Null(f.CreateSegments(Block(f, MessageType.BYTESDATA, 5)));
        }

        static MessageState Part(int no, int count, byte[] data, int total)
        {
            MessageState m = new MessageState();
            m.ResetState();
            m.ZU000000262 = MessageType.BYTESDATA;
            m.ZU000000263 = 42;
            m.ZU000000269 = 9;
            m.ReadMsgFlag = true;
            m.ReadMsgOffset = no;
            m.DataInt6 = no;
            m.ReadMsgStep = data.Length;
            m.DataInt2 = count;
            m.ReadSysDataOffset = total;
            m.ZU000000280 = data;
            return m;
        }

        [Fact]
        public void MessageMngrGivesBackAMessageOnlyWhenAllPartsArrivedInOrder()
        {
            MessageMngr mm = NewClient().MessageMngr;
            Assert.True(mm.ProcessMessage(Part(0, 3, new byte[] { 1, 2 }, 5)));
            Assert.False(mm.ProcessMessage(Part(2, 3, new byte[] { 5 }, 5)));   // out of order: dropped
            Assert.True(mm.ProcessMessage(Part(1, 3, new byte[] { 3, 4 }, 5)));
            Assert.False(mm.MessageIsAvailable());
            Assert.True(mm.ProcessMessage(Part(2, 3, new byte[] { 5 }, 5)));
            Assert.True(mm.MessageIsAvailable());
            Message msg = mm.ReadMessage();
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, (byte[])msg.DATA);
            Assert.Equal(9u, msg.SenderUID);
            Assert.False(mm.MessageIsAvailable());
        }

        [Fact]
        public void MessageMngrDropsAPartWithoutItsFirstPart()
        {
            MessageMngr mm = NewClient().MessageMngr;
            Assert.False(mm.ProcessMessage(Part(1, 2, new byte[] { 1 }, 2)));
            Assert.False(mm.MessageIsAvailable());
        }
    }
}
