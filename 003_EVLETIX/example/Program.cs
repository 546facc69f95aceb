using System;
using System.Threading;
using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;

// EVLETIX example: a lobby server on 127.0.0.1, a client logs in under the name given on the
// command line, each side sends a text message to the other and prints what it read, then both stop.
class Example
{
    static LobbyServer server;
    static LobbyClient client;
    static bool serverRead, clientRead;

    // Runs both sides' frames until done() or the time is up.
    static bool Run(Func<bool> done)
    {
        for (int end = Environment.TickCount + 10000; !done() && Environment.TickCount < end; Thread.Sleep(10))
        {
            server.Update();
            client.Update();
            while (server.MessageMngr.MessageIsAvailable())
            {
                Message m = server.MessageMngr.ReadMessage();
                if (m.MessageType == MessageType.SYSDATA && m.Command == 3)   // a log-in request: accept it
                    server.LobbyMngr.AcceptPlayer(((SysData)m.DATA).PlayerUID, AcceptOption.Accept);
                else if (m.MessageType == MessageType.TEXTDATA)
                {
                    Console.WriteLine("server read from " + m.SenderName + ": " + m.DATA);
                    serverRead = true;
                }
            }
            while (client.MessageMngr.MessageIsAvailable())
            {
                Message m = client.MessageMngr.ReadMessage();
                if (m.MessageType == MessageType.TEXTDATA)
                {
                    Console.WriteLine("client read from " + m.SenderName + ": " + m.DATA);
                    clientRead = true;
                }
            }
        }
        return done();
    }

    static int Main(string[] args)
    {
        string name = args.Length > 0 ? args[0] : "Guest";

        SNetSetting serverSetting = new SNetSetting();
        serverSetting.SetDefault();
        server = new LobbyServer(serverSetting);
        ServerConfig serverConfig = new ServerConfig();
        serverConfig.SetDefault();
        serverConfig.IPAddress = "127.0.0.1";
        serverConfig.ListenerPortIsFixed = true;
        serverConfig.ListenerPortStarting = 0;   // the system gives a free port
        if (!server.StartLobbyService(serverConfig) || !server.AcceptorMngr.StartAccepting(8))
        {
            Console.WriteLine("server failed to start");
            return 1;
        }
        Console.WriteLine("server listening on 127.0.0.1:" + server.AcceptorMngr.PortUsed());

        CNetSetting clientSetting = new CNetSetting();
        clientSetting.SetDefault();
        client = new LobbyClient(clientSetting);
        ClientConfig clientConfig = new ClientConfig();
        clientConfig.SetDefault();
        client.StartClientService(clientConfig);
        ConnectionConfig connection = new ConnectionConfig();
        connection.SetDefault();
        connection.ServerAddress = "127.0.0.1";
        connection.ServerPort = server.AcceptorMngr.PortUsed();
        connection.UserName = name;
        client.LobbyMngr.Connect(connection);
        Run(() => client.LobbyMngr.ConnectionResult() != CConnectResult.ESTABLISHING_CONNECTION);
        Console.WriteLine("client " + name + ": " + client.LobbyMngr.ConnectionResult());

        if (client.LobbyMngr.IsConnected)
        {
            TextDataWriter toServer = new TextDataWriter();
            toServer.TEXTDATA = "Hello server, this is " + name;
            client.SenderMngr.SendTextData(toServer);
            TextDataWriter toClient = new TextDataWriter();
            toClient.TEXTDATA = "Welcome to the lobby, " + name;
            server.SenderMngr.SendTextData(toClient, client.ME.PlayerUID);
            Run(() => serverRead && clientRead);
        }

        client.StopClientService();
        server.StopLobbyService();
        Console.WriteLine("stopped");
        return serverRead && clientRead ? 0 : 1;
    }
}
