using System;
using System.Net;
using System.Net.Sockets;
using EVLETIX.Net.Enum;
namespace EVLETIX.Net.Core
{
   /// <summary>
   /// Object scoped to the LobbyServer.
   /// The lobby: hosts the listener the acceptor uses and owns the lobby player table.
   /// </summary>
   internal class _Z_Lobby
   {
      private LobbyServer lobbyServer;
      //
      //The lobby player table.
      internal SLobbyMngr ZU000000450;
      internal SLobbyMngr LobbyPlayers { get { return ZU000000450; } }
      internal SLobbyMngr PlayerTable { get { return ZU000000450; } }
      internal SLobbyMngr lobbyPlayers { get { return ZU000000450; } }
      //
      //Constructor.
      internal _Z_Lobby(LobbyServer server)
      {
         lobbyServer=server;
         ZU000000450=new SLobbyMngr(server);
      }//_Z_Lobby.
      //
      //Method to cleanup.
      internal void _Z_CleanUp()
      {
         if(ZU000000450!=null)
         {
            ZU000000450._Z_CleanUp();
            ZU000000450=null;
         }
         lobbyServer.isServicing=false;
      }//_Z_CleanUp.
      //
      //Method to start hosting: binds the listener on the configured
      //IP and port, marks the lobby as servicing and starts the receiver.
      internal bool _Z_StartHosting()
      {
         if(lobbyServer.isServicing) return true;
         IPAddress ip;
         string text=lobbyServer.serverSettings.ZU000000119;
         if(text==null||text=="")
            ip=lobbyServer.serverSettings.ZU000000031?IPAddress.IPv6Any:IPAddress.Any;
         else if(!IPAddress.TryParse(text,out ip))
         {
            if(lobbyServer.ZU000000030.ZU000000027)
               lobbyServer.ZU000000030.InsertMessage("E| LobbyServer.StartLobbyService() | Invalid IP address | " + text);
            return false;
         }
         TcpListener listener=null;
         try
         {
            listener=new TcpListener(ip,lobbyServer.serverSettings.ZU000000532);
            listener.Server.NoDelay=!lobbyServer.serverSettings.ZU000000113;
            listener.Start();
         }
         catch(Exception e)
         {
            if(listener!=null) listener.Stop();
            if(lobbyServer.ZU000000030.ZU000000027)
               lobbyServer.ZU000000030.InsertMessage("E| LobbyServer.StartLobbyService() | Unable to bind the listener on " + ip.ToString() + ":" + lobbyServer.serverSettings.ZU000000532.ToString() + " | " + e.Message);
            return false;
         }
         //
         //The port the system gave.
         lobbyServer.serverSettings.ZU000000532=((IPEndPoint)listener.LocalEndpoint).Port;
         lobbyServer.acceptorMngr.ZU000000531=listener;
         lobbyServer.isServicing=true;
         //
         //Start the receiver in the configured mode.
         bool started=true;
         switch(lobbyServer.serverSettings.ZU000000115)
         {
            case SReceiverMode.TcpThreadPollOnly: started=lobbyServer.ZU000000034._Z_StartTcpTheadPollingOnly(); break;
            case SReceiverMode.TcpThreadPollIOCP: started=lobbyServer.ZU000000034._Z_StartTcpThreadPollingIOCP(); break;
            case SReceiverMode.TcpThreadPollOVERLAPPED: started=lobbyServer.ZU000000034._Z_StartTcpThreadPollingOVERLAPPED(); break;
            case SReceiverMode.TcpThreadSelectOnly: started=lobbyServer.ZU000000034._Z_StartTcpThreadSelectingOnly(); break;
            case SReceiverMode.TcpThreadSelectIOCP: started=lobbyServer.ZU000000034._Z_StartTcpThreadSelectingIOCP(); break;
            case SReceiverMode.TcpThreadSelectOVERLAPPED: started=lobbyServer.ZU000000034._Z_StartTcpThreadSelectingOVERLAPPED(); break;
            default: break; //Per player modes start with each player.
         }
         if(!started)
         {
            if(lobbyServer.ZU000000030.ZU000000027)
               lobbyServer.ZU000000030.InsertMessage("E| LobbyServer.StartLobbyService() | Unable to start the receiver!");
            lobbyServer.isServicing=false;
            lobbyServer.acceptorMngr.ZU000000531=null;
            listener.Stop();
            return false;
         }
         if(lobbyServer.ZU000000030.ZU000000027)
            lobbyServer.ZU000000030.InsertMessage("M| LobbyServer.StartLobbyService() | Hosting on " + ip.ToString() + ":" + lobbyServer.serverSettings.ZU000000532.ToString());
         return true;
      }//_Z_StartHosting.
   }//End _Z_Lobby.
}//End EVLETIX.Net.Core.
