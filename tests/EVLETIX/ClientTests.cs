using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using Xunit;

namespace Tests.EVLETIX
{
    [Collection("EVLETIX network")]
    public class ClientTests
    {
        [Theory]
        [InlineData(MessageType.TEXTDATA, 20)]
        [InlineData(MessageType.BYTESDATA, 20)]
        [InlineData(MessageType.OBJDATA, 20)]
        [InlineData(MessageType.CMETADATA, 20)]
        [InlineData(MessageType.TEXTDATA, 700)]
        [InlineData(MessageType.BYTESDATA, 700)]
        public void FormatterToClientParserGivesBackTheMessage(MessageType type, int size)
        {
            LobbyClient client = FormatterTests.NewClient();
            PacketFormatter f = client.SenderMngr.m_Transmitter;
            f.ZU000000120 = 200;
            MessageState m = FormatterTests.Block(f, type, size);
            foreach (BroadcastPacket seg in f.CreateSegments(m))
                client.m_Messenger.ProcessReceivedData(seg.Data, seg.Data.Length);

            Message msg = client.MessageMngr.ReadMessage();
            Assert.Equal(type, msg.MessageType);
            Assert.Equal(12, msg.Command);
            Assert.Equal("tag", msg.Tag);
            Assert.Equal(7u, msg.SenderUID);
            if (type == MessageType.TEXTDATA) Assert.Equal(m.ZU000000279, (string)msg.DATA);
            else if (type == MessageType.CMETADATA) Assert.Equal(m.ZU000000278, string.Join(":", ((CMetaData)msg.DATA).metaFields));
            else if (type == MessageType.OBJDATA) Assert.Equal(3, ((Payload)msg.DATA).Score);
            else Assert.Equal(m.ZU000000280, (byte[])msg.DATA);
            Assert.Null(client.MessageMngr.ReadMessage());
        }

        [Fact]
        public void OccasionalGarbageBetweenGoodMessagesKeepsTheClient()
        {
            LobbyClient client = FormatterTests.NewClient();
            PacketFormatter f = client.SenderMngr.m_Transmitter;
            f.ZU000000120 = 200;
            byte[] garbage = Encoding.UTF8.GetBytes("[BEGz|END]");
            for (int i = 0; i < 20; i++)
            {
                client.m_Messenger.ProcessReceivedData(garbage, garbage.Length);
                foreach (BroadcastPacket seg in f.CreateSegments(FormatterTests.Block(f, MessageType.TEXTDATA, 20)))
                    client.m_Messenger.ProcessReceivedData(seg.Data, seg.Data.Length);
                Assert.Equal(MessageType.TEXTDATA, client.MessageMngr.ReadMessage().MessageType);
            }
            Assert.False(client.ZU000000038);
        }

        internal static LobbyClient StartedClient()
        {
            LobbyClient client = FormatterTests.NewClient();
            ClientConfig config = new ClientConfig();
            config.SetDefault();
            Assert.True(client.StartClientService(config));
            return client;
        }

        internal static ConnectionConfig To(int port, string user)
        {
            ConnectionConfig c = new ConnectionConfig();
            c.SetDefault();
            c.ServerAddress = "127.0.0.1";
            c.ServerPort = port;
            c.UserName = user;
            return c;
        }

        [Fact]
        public void ConnectWhereNothingListensFails()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            LobbyClient client = StartedClient();
            client.LobbyMngr.Connect(To(port, "Nobody"));
            int end = Environment.TickCount + 15000;
            while (client.LobbyMngr.ConnectionResult() == CConnectResult.ESTABLISHING_CONNECTION && Environment.TickCount < end)
                Thread.Sleep(20);
            Assert.Equal(CConnectResult.FAILED_DEVICE_CANNOT_ESTABLISHED_CONNECTION, client.LobbyMngr.ConnectionResult());
            Assert.False(client.LobbyMngr.IsConnected);
            client.Dispose();
        }

        [Fact]
        public void ConnectSendsTheConnectRequest()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            LobbyClient client = StartedClient();
            client.LobbyMngr.Connect(To(((IPEndPoint)listener.LocalEndpoint).Port, "Ann"));

            using (Socket s = listener.AcceptSocket())
            {
                s.ReceiveTimeout = 10000;
                byte[] buffer = new byte[256];
                int n = s.Receive(buffer);
                Assert.StartsWith("[BEGCCON|", Encoding.UTF8.GetString(buffer, 0, n));
                Assert.EndsWith("|CCONEND]", Encoding.UTF8.GetString(buffer, 0, n));
            }
            listener.Stop();
            client.Dispose();
        }

        [Fact]
        public void LongTextOfSurrogatePairsComesBackWhole()
        {
            LobbyClient client = FormatterTests.NewClient();
            PacketFormatter f = client.SenderMngr.m_Transmitter;
            f.ZU000000120 = 200;
            MessageState m = FormatterTests.Block(f, MessageType.TEXTDATA, 20);
            m.ZU000000279 = "x" + string.Concat(System.Linq.Enumerable.Repeat("\ud83d\ude00", 300));
            foreach (BroadcastPacket seg in f.CreateSegments(m))
                client.m_Messenger.ProcessReceivedData(seg.Data, seg.Data.Length);
            Assert.Equal(m.ZU000000279, (string)client.MessageMngr.ReadMessage().DATA);
        }

        [Fact]
        public void ThreadReceiverStopsWhenTheServerCloses()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            LobbyClient client = FormatterTests.NewClient();
            ClientConfig config = new ClientConfig();
            config.SetDefault();
            config.ReceiverMode = CReceiverMode.Thread;
            Assert.True(client.StartClientService(config));
            client.LobbyMngr.Connect(To(((IPEndPoint)listener.LocalEndpoint).Port, "Ann"));
            listener.AcceptSocket().Close();
            bool told = false;
            Assert.True(ServerTests.Pump(() => { Message m = client.MessageMngr.ReadMessage(); return told |= m != null && m.Command == CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_MAXREADFAIL; }));
            listener.Stop();
            client.Dispose();
        }
    }
}
