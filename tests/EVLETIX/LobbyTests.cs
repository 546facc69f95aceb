using System;
using System.Collections.Generic;
using System.Threading;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using Xunit;

namespace Tests.EVLETIX
{
    // A server and its clients on 127.0.0.1, run frame by frame
    internal sealed class Lobby : IDisposable
    {
        internal LobbyServer Server = ServerTests.Started(0);
        internal List<LobbyClient> Clients = new List<LobbyClient>();
        internal List<Message> ServerRead = new List<Message>();
        internal Dictionary<LobbyClient, List<Message>> ClientRead = new Dictionary<LobbyClient, List<Message>>();
        internal AcceptOption LoginAnswer = AcceptOption.Accept;

        internal LobbyClient Join(string name)
        {
            LobbyClient c = ClientTests.StartedClient();
            Clients.Add(c);
            ClientRead[c] = new List<Message>();
            c.LobbyMngr.Connect(ClientTests.To(Server.AcceptorMngr.PortUsed(), name));
            Pump(() => c.LobbyMngr.ConnectionResult() != CConnectResult.ESTABLISHING_CONNECTION);
            return c;
        }

        internal void Frame()
        {
            Server.Update();
            while (Server.MessageMngr.MessageIsAvailable())
            {
                Message m = Server.MessageMngr.ReadMessage();
                SysData d = m.DATA as SysData;
                if (m.MessageType == MessageType.SYSDATA && m.Command == 3)
                    Server.LobbyMngr.AcceptPlayer(d.PlayerUID, LoginAnswer);
                foreach (SGame game in Server.GAMES)
                {
                    if (m.MessageType != MessageType.SYSDATA || game.GameUID != d.GameUID) continue;
                    if (m.Command == 31) game.AcceptPlayer(d.PlayerUID, (uint)d.GameTag, AcceptOption.Accept);
                    if (m.Command == 34) game.RemovePlayerByRequest(d.PlayerUID, (uint)d.GameTag, AcceptOption.Accept);
                    if (m.Command == 51) game.SessionMngr.CreateSession(d.PlayerUID, AcceptOption.Accept);
                    if (m.Command == 53) game.SessionMngr.StartSession(d.SessionUID, d.PlayerUID, AcceptOption.Accept);
                    SGameSession session = game.SessionMngr.GetSession(d.SessionUID);
                    if (m.Command == 73 && session != null) session.AcceptPlayer(d.PlayerUID, (uint)d.GameTag, AcceptOption.Accept);
                    if (m.Command == 76 && session != null) session.RemovePlayerByRequest(d.PlayerUID, (uint)d.GameTag, AcceptOption.Accept);
                }
                ServerRead.Add(m);
            }
            foreach (LobbyClient c in Clients)
            {
                c.Update();
                while (c.MessageMngr.MessageIsAvailable()) ClientRead[c].Add(c.MessageMngr.ReadMessage());
            }
        }

        internal bool Pump(Func<bool> done)
        {
            return ServerTests.Pump(done, Frame);
        }

        public void Dispose()
        {
            foreach (LobbyClient c in Clients) c.StopClientService();
            Server.StopLobbyService();
        }
    }

    [Collection("EVLETIX network")]
    public class LobbyTests
    {
        [Fact]
        public void ClientLogsInAndTheServerListsIt()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann");
                Assert.Equal(CConnectResult.SUCCESS_CONNECTED_AND_ACCEPTED_FOR_LOBBYING, ann.LobbyMngr.ConnectionResult());
                Assert.True(ann.LobbyMngr.IsConnected);
                Assert.NotEqual(0u, ann.ME.PlayerUID);
                SPlayer listed = lobby.Server.LobbyMngr.GetPlayer(0);
                Assert.Equal(ann.ME.PlayerUID, listed.PlayerUID);
                Assert.Equal("Ann", listed.PlayerName);
                Assert.True(listed.IsReadyForLobbying);
            }
        }

        [Fact]
        public void DeniedLogInIsRefused()
        {
            using (Lobby lobby = new Lobby())
            {
                lobby.LoginAnswer = AcceptOption.Denied;
                LobbyClient bob = lobby.Join("Bob");
                Assert.Equal(CConnectResult.FAILED_ACCESS_DENIED, bob.LobbyMngr.ConnectionResult());
            }
        }
    
        static Message Read(List<Message> read, MessageType type)
        {
            return read.Find(m => m.MessageType == type);
        }

        [Fact]
        public void ClientSendsEachKindToTheServer()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann");
                TextDataWriter text = new TextDataWriter { TEXTDATA = "hi", Tag = "t" };
                BytesDataWriter bytes = new BytesDataWriter { BYTESDATA = new byte[] { 1, 2, 3 } };
                ObjectDataWriter obj = new ObjectDataWriter { OBJECT = new Payload { Score = 5, Name = "p" } };
                MetaDataWriter meta = new MetaDataWriter();
                meta.BeginWriteData();
                meta.WriteData(42);
                meta.WriteData("north");
                meta.WriteData(0.00001f, 2);
                meta.EndWriteData();
                Assert.True(ann.SenderMngr.SendTextData(text));
                Assert.True(ann.SenderMngr.SendBytesData(bytes));
                Assert.True(ann.SenderMngr.SendObjectData(obj));
                Assert.True(ann.SenderMngr.SendMetaData(meta));
                Assert.True(lobby.Pump(() => lobby.ServerRead.FindAll(m => m.MessageType != MessageType.SYSDATA).Count == 4));

                Message m1 = Read(lobby.ServerRead, MessageType.TEXTDATA);
                Assert.Equal("hi", m1.DATA);
                Assert.Equal("t", m1.Tag);
                Assert.Equal("Ann", m1.SenderName);
                Assert.Equal(ann.ME.PlayerUID, m1.SenderUID);
                Assert.Equal(new byte[] { 1, 2, 3 }, Read(lobby.ServerRead, MessageType.BYTESDATA).DATA);
                Assert.Equal(5, ((Payload)Read(lobby.ServerRead, MessageType.OBJDATA).DATA).Score);
                CMetaData data = (CMetaData)Read(lobby.ServerRead, MessageType.CMETADATA).DATA;
                int number; string word; float tiny;
                data.BeginReadData();
                data.ReadData(out number);
                data.ReadData(out word);
                data.ReadData(out tiny);
                Assert.True(data.EndReadData());
                Assert.Equal(42, number);
                Assert.Equal("north", word);
                Assert.Equal(0.00001f, tiny);
            }
        }

        [Fact]
        public void ServerSendsToOneSeveralOrAllButOne()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob"), cid = lobby.Join("Cid");
                SSenderMngr send = lobby.Server.SenderMngr;
                Assert.True(send.SendTextData(new TextDataWriter { TEXTDATA = "one" }, bob.ME.PlayerUID));
                Assert.True(send.SendTextData(new TextDataWriter { TEXTDATA = "several" }, SendFilter.OnLobby, 0, new[] { ann.ME.PlayerUID, cid.ME.PlayerUID }, false));
                Assert.True(send.SendTextData(new TextDataWriter { TEXTDATA = "but" }, SendFilter.OnLobby, 0, new[] { ann.ME.PlayerUID }, true));
                Func<LobbyClient, string> texts = c => string.Join(",", lobby.ClientRead[c].FindAll(m => m.MessageType == MessageType.TEXTDATA).ConvertAll(m => (string)m.DATA));
                Assert.True(lobby.Pump(() => texts(ann) == "several" && texts(bob) == "one,but" && texts(cid) == "several,but"), texts(ann) + "|" + texts(bob) + "|" + texts(cid));
            }
        }
    
        [Fact]
        public void JoinAndLeaveAGame()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann");
                SGame game = lobby.Server.GAMES[0];
                Assert.Equal(CJoinGameResult.RESPONSE_SERVER_DENIED_JOIN, Background(lobby, () => ann.GameMngr.Join(99)));
                Assert.Equal(CJoinGameResult.RESPONSE_JOIN_SUCCESS, Background(lobby, () => ann.GameMngr.Join(game.GameUID)));
                Assert.True(ann.GameMngr.IsJoined);
                Assert.Equal(1, game.PlayersCount);
                Assert.Equal(ann.ME.PlayerUID, game.GetPlayer(0).PlayerUID);
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => ann.GameMngr.PlayerList.SetPlayerListAutoUpdate(true)));
                Assert.True(lobby.Pump(() => ann.GameMngr.PlayerList.PlayersCount == 1));
                Assert.Equal(ann.ME.PlayerUID, ann.GameMngr.PlayerList.GetPlayer(0).PlayerUID);
                uint ticket;
                game.GetPlayer(0, out ticket);
                Assert.False(game.RemovePlayerByRequest(ann.ME.PlayerUID, ticket, AcceptOption.Denied));
                Assert.Equal(1, game.PlayersCount);
                Assert.Equal(CLeaveGameResult.RESPONSE_LEAVE_SUCCESS, Background(lobby, () => ann.GameMngr.Leave()));
                Assert.Equal(0, game.PlayersCount);
                Assert.False(ann.GameMngr.IsJoined);
            }
        }

        // A blocking client request runs on its own thread while the lobby keeps running frames
        internal static T Background<T>(Lobby lobby, Func<T> request)
        {
            T result = default(T);
            bool done = false;
            Thread t = new Thread(() => { result = request(); done = true; });
            t.Start();
            lobby.Pump(() => done);
            t.Join(10000);
            return result;
        }
    
        static bool Told(Lobby lobby, LobbyClient c, int command)
        {
            return lobby.Pump(() => lobby.ClientRead[c].Exists(m => m.MessageType == MessageType.SYSDATA && m.Command == command));
        }

        // Ann and Bob join the first game and Ann creates a session
        static SGameSession Created(Lobby lobby, LobbyClient ann, LobbyClient bob)
        {
            SGame game = lobby.Server.GAMES[0];
            Assert.Equal(CJoinGameResult.RESPONSE_JOIN_SUCCESS, Background(lobby, () => ann.GameMngr.Join(game.GameUID)));
            Assert.Equal(CJoinGameResult.RESPONSE_JOIN_SUCCESS, Background(lobby, () => bob.GameMngr.Join(game.GameUID)));
            CSessionCfg cfg = new CSessionCfg { MaxPlayer = 4, Remarks = "r" };
            Assert.Equal(CCreateSessionResult.CCNSQ_RECEIVED, Background(lobby, () => ann.SessionMngr.CreatorMngr.CreateSession(cfg)));
            return game.SessionMngr.GetSession(0);
        }

        [Fact]
        public void SessionsCreateJoinReadyStartKickClose()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob");
                SGame game = lobby.Server.GAMES[0];
                SGameSession session = Created(lobby, ann, bob);
                Assert.Equal(CJoinSessionResult.CJOSD_RECEIVED, Background(lobby, () => bob.SessionMngr.Join(77)));
                Assert.NotNull(session.GetPlayer(ann.ME.PlayerUID));
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, Background(lobby, () => bob.SessionMngr.Join(session.ZU000000179)));
                Assert.Equal(2, session.ZU000000318);
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => bob.SessionMngr.SetReadyToPlay(true)));
                Assert.True(lobby.Pump(() => session.GetPlayer(bob.ME.PlayerUID).IsReadyToPlay));
                Assert.False(game.SessionMngr.StartSession(session.ZU000000179, ann.ME.PlayerUID, AcceptOption.Denied));
                Assert.False(session.ZU000000312);
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => ann.SessionMngr.CreatorMngr.StartSession()));
                Assert.True(session.ZU000000312);
                Assert.True(lobby.Pump(() => ann.SessionMngr.IsStarted() && bob.SessionMngr.IsStarted()));

                Assert.True(session.RemovePlayerByKicking(bob.ME.PlayerUID, bob.SessionMngr.SESSIONTICKETNO, false));
                Assert.True(Told(lobby, bob, CSysCommand.SESSIONMNGR_SERVER_KICKED_YOU), "kicked player told");
                Assert.False(bob.SessionMngr.IsJoined() || bob.SessionMngr.IsStarted());
                Assert.Equal(1, session.ZU000000318);
                Assert.True(game.SessionMngr.CloseSession(session.ZU000000179));
                Assert.Null(game.SessionMngr.GetSession(0));
                Assert.True(Told(lobby, ann, CSysCommand.SESSIONMNGR_SERVER_CLOSED_GAME_SESSION), "member told of the close");
                Assert.False(ann.SessionMngr.IsJoined());
            }
        }

        [Fact]
        public void CreatorKicksBansUnBansAndCloses()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob");
                SGameSession session = Created(lobby, ann, bob);
                CCreatorMngr creator = ann.SessionMngr.CreatorMngr;
                uint uid = bob.ME.PlayerUID;
                Func<CJoinSessionResult> join = () => Background(lobby, () => bob.SessionMngr.Join(session.ZU000000179));
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, join());
                Assert.True(Background(lobby, () => creator.KickPlayer(uid, bob.SessionMngr.SESSIONTICKETNO)));
                Assert.True(Told(lobby, bob, CSysCommand.SESSIONMNGR_CREATOR_KICKED_YOU), "kicked player told");
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, join());
                Assert.True(Background(lobby, () => creator.BanPlayer(uid)));
                Assert.True(lobby.Pump(() => !bob.SessionMngr.IsJoined()));
                Assert.Equal(CJoinSessionResult.CJOSD_RECEIVED, join());
                Assert.True(Background(lobby, () => creator.UnBanPlayer(uid)));
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, join());
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => creator.CloseSession()));
                Assert.Null(lobby.Server.GAMES[0].SessionMngr.GetSession(0));
                Assert.False(ann.SessionMngr.IsJoined());
                Assert.True(lobby.Pump(() => !bob.SessionMngr.IsJoined()));
            }
        }

        [Fact]
        public void MemberLeavesTheSession()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob");
                SGameSession session = Created(lobby, ann, bob);
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, Background(lobby, () => bob.SessionMngr.Join(session.ZU000000179)));
                Assert.False(session.RemovePlayerByRequest(bob.ME.PlayerUID, bob.SessionMngr.SESSIONTICKETNO, AcceptOption.Denied));
                Assert.Equal(2, session.ZU000000318);
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => bob.SessionMngr.SetReadyToPlay(true)));
                Assert.Equal(CLeaveSessionResult.CLFSQ_RECEIVED, Background(lobby, () => bob.SessionMngr.Leave()));
                Assert.False(bob.SessionMngr.IsJoined());
                Assert.Equal(1, session.ZU000000318);
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, Background(lobby, () => bob.SessionMngr.Join(session.ZU000000179)));
                Background(lobby, () => bob.SessionMngr.SetReadyToPlay(true));
                Assert.True(lobby.Pump(() => session.GetPlayer(bob.ME.PlayerUID).IsReadyToPlay), "ready again after joining again");
            }
        }
    
        [Fact]
        public void PlayerAndSessionListsKeptUpToDate()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob");
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => ann.LobbyMngr.PlayerList.SetPlayerListAutoUpdate(true)));
                Assert.True(lobby.Pump(() => ann.LobbyMngr.PlayerList.PlayersCount == 2));
                LobbyClient cid = lobby.Join("Cid");
                Assert.True(lobby.Pump(() => ann.LobbyMngr.PlayerList.GetPlayer(cid.ME.PlayerUID) != null));
                Assert.Equal("Cid", ann.LobbyMngr.PlayerList.GetPlayer(cid.ME.PlayerUID).PlayerName);
                uint cidUID = cid.ME.PlayerUID;
                Background(lobby, () => { cid.LobbyMngr.Disconnect(); return 0; });
                Assert.True(lobby.Pump(() => ann.LobbyMngr.PlayerList.GetPlayer(cidUID) == null), "left player dropped");

                SGame game = lobby.Server.GAMES[0];
                Background(lobby, () => ann.GameMngr.Join(game.GameUID));
                Background(lobby, () => bob.GameMngr.Join(game.GameUID));
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => bob.GameMngr.SessionList.SetSessionListAutoUpdate(true)));
                Background(lobby, () => ann.SessionMngr.CreatorMngr.CreateSession(new CSessionCfg { MaxPlayer = 3 }));
                Assert.True(lobby.Pump(() => bob.GameMngr.SessionList.SessionCount == 1));
                Assert.Equal(ann.ME.PlayerUID, bob.GameMngr.SessionList.GetSessionInfo(0).CreatorUID);
                Background(lobby, () => bob.SessionMngr.Join(game.SessionMngr.GetSession(0).ZU000000179));
                Assert.Equal(RequestResult.REQUEST_SUCCESS_AND_RECEIVED_BY_SERVER, Background(lobby, () => bob.SessionMngr.PlayerList.SetPlayerListAutoUpdate(true)));
                Assert.True(lobby.Pump(() => bob.SessionMngr.PlayerList.PlayersCount == 2));
            }
        }
    
        [Fact]
        public void ClientListenerReadsTheServerAnnouncement()
        {
            System.Net.Sockets.UdpClient probe = new System.Net.Sockets.UdpClient(0);
            int port = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();

            LobbyServer server = Broadcasting(port);
            Assert.True(server.AnnouncerListenerMngr.StartAnnouncing("LOBBY"));

            LobbyClient client = ClientTests.StartedClient();
            CasterConfig caster = new CasterConfig();
            caster.SetDefault();
            caster.CasterType = CasterType.Broadcast;
            caster.CasterGroupIP = CasterGroup.BROADCAST;
            caster.ListenerGroupPort = port;
            caster.AnnouncerPortToAnnounce = port;
            client.AnnouncerListenerMngr.StartServices(caster);
            Assert.True(client.AnnouncerListenerMngr.StartListening("LOBBY"));
            BroadcastMessage heard = null;
            ServerTests.Pump(() => (heard = heard ?? client.AnnouncerListenerMngr.ReadListenerMessages()) != null, server.Update, client.Update);
            Assert.NotNull(heard);
            Assert.Equal("127.0.0.1", heard.LocalIP);
            Assert.Equal(server.AcceptorMngr.PortUsed(), heard.Port);
            client.StopClientService();
            server.StopLobbyService();
        }
    
        [Fact]
        public void DefaultMulticastAnnouncerStarts()
        {
            using (Lobby lobby = new Lobby())
            {
                Assert.True(lobby.Server.AnnouncerListenerMngr.StartAnnouncerListenerService());
                Assert.True(lobby.Server.AnnouncerListenerMngr.StartAnnouncing("LOBBY"));
            }
        }

        [Fact]
        public void DisconnectedPlayerLeavesTheServer()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann");
                Assert.Equal(1, lobby.Server.LobbyMngr.ZU000000318);
                Background(lobby, () => { ann.LobbyMngr.Disconnect(); return 0; });
                Assert.False(ann.LobbyMngr.IsConnected);
                Assert.Contains(lobby.ServerRead, m => m.MessageType == MessageType.SYSDATA && m.Command == 6);
                Assert.True(lobby.Pump(() => lobby.Server.LobbyMngr.ZU000000318 == 0));
            }
        }

        [Fact]
        public void KeepAlivePingIsAnsweredByPong()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann");
                ann.ReceiverMngr.PingPongTimeOut.SendPingMs = 100;
                int before = ann.ReceiverMngr.ZU000000283;
                Assert.True(lobby.Pump(() => ann.ReceiverMngr.ZU000000283 != before && !ann.ReceiverMngr.ZU000000282 && Environment.TickCount - before > 600));
                Assert.True(ann.LobbyMngr.IsConnected);
                Assert.DoesNotContain(lobby.ClientRead[ann], m => m.MessageType == MessageType.SYSDATA && m.Command == CSysCommand.ERRORMNGR_REQUESTED_TO_DISCONNECT_ON_PINGPONG_TIMEOUT);
            }
        }

        // A server on 127.0.0.1 with its broadcast announcer and listener started on the given caster port
        static LobbyServer Broadcasting(int port)
        {
            SNetSetting setting = new SNetSetting();
            setting.SetDefault();
            LobbyServer server = new LobbyServer(setting);
            ServerConfig config = new ServerConfig();
            config.SetDefault();
            config.IPAddress = "127.0.0.1";
            config.ListenerPortIsFixed = true;
            config.ListenerPortStarting = 0;
            config.CasterType = CasterType.Broadcast;
            config.CasterGroup = CasterGroup.BROADCAST;
            config.CasterPort = port;
            Assert.True(server.StartLobbyService(config));
            Assert.True(server.AnnouncerListenerMngr.StartAnnouncerListenerService());
            return server;
        }

        [Fact]
        public void ListenerHearsEachBroadcastAnnouncer()
        {
            System.Net.Sockets.UdpClient probe = new System.Net.Sockets.UdpClient(0);
            int port = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();
            LobbyServer a = Broadcasting(port), b = Broadcasting(port);
            a.AnnouncerListenerMngr.AnnouncerData = "a";
            b.AnnouncerListenerMngr.AnnouncerData = "b";
            Assert.True(a.AnnouncerListenerMngr.StartAnnouncing("LOBBY") && b.AnnouncerListenerMngr.StartAnnouncing("LOBBY"));
            LobbyClient ann = ClientTests.StartedClient(), bob = ClientTests.StartedClient();
            CasterConfig caster = new CasterConfig();
            caster.SetDefault();
            caster.CasterType = CasterType.Broadcast;
            caster.CasterGroupIP = CasterGroup.BROADCAST;
            caster.ListenerGroupPort = 0;
            caster.AnnouncerPortToAnnounce = port;
            ann.AnnouncerListenerMngr.StartServices(caster);
            ann.AnnouncerListenerMngr.AnnouncerData = "c";
            Assert.True(ann.AnnouncerListenerMngr.StartAnnouncing("LOBBY"));
            caster.ListenerGroupPort = port;
            bob.AnnouncerListenerMngr.StartServices(caster);
            Assert.True(bob.AnnouncerListenerMngr.StartListening("LOBBY"));
            SortedSet<string> heard = new SortedSet<string>();
            ServerTests.Pump(() => { for (BroadcastMessage m; (m = bob.AnnouncerListenerMngr.ReadListenerMessages()) != null; ) heard.Add(m.Data); return heard.Count == 3; }, a.Update, b.Update, ann.Update, bob.Update);
            Assert.Equal("a,b,c", string.Join(",", heard));
            ann.StopClientService();
            bob.StopClientService();
            a.StopLobbyService();
            b.StopLobbyService();
        }

        [Fact]
        public void SessionJoinAfterADenialWaitsForTheServersAnswer()
        {
            using (Lobby lobby = new Lobby())
            {
                LobbyClient ann = lobby.Join("Ann"), bob = lobby.Join("Bob");
                SGameSession session = Created(lobby, ann, bob);
                Assert.Equal(CJoinSessionResult.CJOSD_RECEIVED, Background(lobby, () => bob.SessionMngr.Join(77)));
                CJoinSessionResult result = 0;
                Thread t = new Thread(() => result = bob.SessionMngr.Join(session.ZU000000179));
                t.Start();
                int start = Environment.TickCount;
                ServerTests.Pump(() => !t.IsAlive || Environment.TickCount - start > 4000, lobby.Server.Update); // the server holds its answer while Bob asks again
                lobby.Pump(() => !t.IsAlive);
                Assert.Equal(CJoinSessionResult.CJOSQ_RECEIVED, result);
            }
        }

        [Fact]
        public void ServerListenerReadsAnnouncementsSentToItAndKeepsBroadcasting()
        {
            System.Net.Sockets.UdpClient caster = new System.Net.Sockets.UdpClient(0), peer = new System.Net.Sockets.UdpClient(0);
            LobbyServer server = Broadcasting(((System.Net.IPEndPoint)caster.Client.LocalEndPoint).Port);
            Assert.True(server.AnnouncerListenerMngr.StartListening("LOBBY") && server.AnnouncerListenerMngr.StartAnnouncing("LOBBY"));
            System.Net.IPEndPoint from = null;
            ServerTests.Pump(() => caster.Available > 0, server.Update);
            caster.Receive(ref from);
            for (int i = 1; i <= 3; i++)
            {
                byte[] b = System.Text.Encoding.UTF8.GetBytes("[Z|NETBROADCAST||LOBBY|10.0.0.9|7000|peer|0|d" + i + "|" + i + "|NETBROADCAST|Z]");
                peer.Send(b, b.Length, from);
                BroadcastMessage m = null;
                ServerTests.Pump(() => (m = m ?? server.AnnouncerListenerMngr.ReadAnnouceMessages()) != null, server.Update);
                Assert.Equal("d" + i, m?.Data);
            }
            while (caster.Available > 0) caster.Receive(ref from);
            Assert.True(ServerTests.Pump(() => caster.Available > 0, server.Update), "announcements still broadcast");
            server.StopLobbyService();
            caster.Close();
            peer.Close();
        }
    }
}
