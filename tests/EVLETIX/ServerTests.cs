using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using Xunit;

namespace Tests.EVLETIX
{
    [Collection("EVLETIX network")]
    public class ServerTests
    {
        internal static LobbyServer Started(int port, int maxIdleMs = 0, SAcceptorMode acceptor = SAcceptorMode.AsyncIOCP, SReceiverMode receiver = SReceiverMode.TcpThreadPollOVERLAPPED, int receiveBlockMTUs = 4)
        {
            SNetSetting setting = new SNetSetting();
            setting.SetDefault();
            setting.MTU.MTU_ReceiverBufferMultiplier = receiveBlockMTUs;
            setting.Intervals.MaxPlayerIdleTime = maxIdleMs;
            setting.Intervals.PlayerRemovalCountDown = 200;
            LobbyServer server = new LobbyServer(setting);
            ServerConfig config = new ServerConfig();
            config.SetDefault();
            config.IPAddress = "127.0.0.1";
            config.ListenerPortIsFixed = true;
            config.ListenerPortStarting = port;
            config.AcceptorMode = acceptor;
            config.ReceiverMode = receiver;
            if (!server.StartLobbyService(config)) return server;
            Assert.True(server.AcceptorMngr.StartAccepting(8));
            return server;
        }

        internal static bool Pump(Func<bool> done, params Action[] updates)
        {
            int end = Environment.TickCount + 10000;
            while (!done() && Environment.TickCount < end)
            {
                foreach (Action update in updates) update();
                Thread.Sleep(10);
            }
            return done();
        }

        [Theory]
        [InlineData(SAcceptorMode.AsyncIOCP, SReceiverMode.TcpThreadPollOVERLAPPED)]
        [InlineData(SAcceptorMode.AsyncOVERLAPPED, SReceiverMode.TcpThreadPollOVERLAPPED)]
        [InlineData(SAcceptorMode.AsyncIOCP, SReceiverMode.TcpThreadPerPlayer)]
        [InlineData(SAcceptorMode.AsyncIOCP, SReceiverMode.TcpAsyncIOCPPerPlayer)]
        public void ServerAcceptsAConnectionIntoItsPlayerTable(SAcceptorMode acceptor, SReceiverMode receiver)
        {
            LobbyServer server = Started(0, 0, acceptor, receiver);
            int pooled = server.receiver.packetPool.GetCount();
            Assert.True(server.IsLobbyServicing);
            int port = server.AcceptorMngr.PortUsed();
            Assert.NotEqual(0, port);
            using (TcpClient peer = new TcpClient())
            {
                peer.Connect(IPAddress.Loopback, port);
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 1, server.Update));
                Assert.Equal(1u, server.LobbyMngr.GetPlayer(0).PlayerUID);
            }
            Thread.Sleep(200);
            Assert.Equal(pooled, server.receiver.packetPool.GetCount()); // the closed peer's reader takes no more packets
            server.StopLobbyService();
        }

        [Theory]
        [InlineData(SReceiverMode.TcpThreadSelectIOCP)]
        [InlineData(SReceiverMode.TcpThreadSelectOVERLAPPED)]
        public void SelectReceiverReadsThePeerThatSent(SReceiverMode receiver)
        {
            LobbyServer server = Started(0, 0, SAcceptorMode.AsyncIOCP, receiver);
            using (TcpClient quiet = new TcpClient(), peer = new TcpClient())
            {
                quiet.Connect(IPAddress.Loopback, server.AcceptorMngr.PortUsed());
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 1, server.Update));
                peer.Connect(IPAddress.Loopback, server.AcceptorMngr.PortUsed());
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 2, server.Update));
                peer.GetStream().Write(NetHelper.PING_PACKET, 0, NetHelper.PING_PACKET.Length);
                Assert.True(Pump(() => peer.Available > 0, server.Update), "the ping is answered");
            }
            server.StopLobbyService();
        }

        // receive blocks of 8 MTU, the size of a player's stream buffer: a full block waits for room, fits once the buffer is read, and is read
        [Fact]
        public void SelectReceiverReadsABlockAsLargeAsThePlayersBuffer()
        {
            LobbyServer server = Started(0, 0, SAcceptorMode.AsyncIOCP, SReceiverMode.TcpThreadSelectOnly, 8);
            using (TcpClient peer = new TcpClient())
            {
                peer.Connect(IPAddress.Loopback, server.AcceptorMngr.PortUsed());
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 1, server.Update));
                byte[] pings = new byte[8 * 1500]; // one block: 571 pings and the start of another
                for (int i = 0; i < pings.Length; i++) pings[i] = NetHelper.PING_PACKET[i % NetHelper.PING_PACKET.Length];
                peer.GetStream().Write(pings, 0, pings.Length);
                Assert.True(Pump(() => peer.Available > 0, server.Update), "the pings of the block are answered");
            }
            server.StopLobbyService();
        }

        [Fact]
        public void SecondServerOnTheSamePortFailsAndStopFreesThePort()
        {
            LobbyServer first = Started(0);
            int port = first.AcceptorMngr.PortUsed();
            LobbyServer second = Started(port);
            Assert.False(second.IsLobbyServicing);
            Assert.Contains(second.LoggerMngr.GetClearLogger(), s => s.Contains("Unable to bind the listener"));
            second.StopLobbyService();

            first.StopLobbyService();
            TcpListener again = new TcpListener(IPAddress.Loopback, port);
            again.Start();
            again.Stop();
        }
    
        [Fact]
        public void IdlePlayerIsRemovedAfterTheConfiguredTime()
        {
            LobbyServer server = Started(0, 300);
            using (TcpClient peer = new TcpClient())
            {
                peer.Connect(IPAddress.Loopback, server.AcceptorMngr.PortUsed());
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 1, server.Update));
                int start = Environment.TickCount;
                Assert.True(Pump(() => server.LobbyMngr.ZU000000318 == 0, server.Update));
                Assert.True(Environment.TickCount - start >= 300);
            }
            server.StopLobbyService();
        }
    }
}
