using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    public sealed class SLobbyMngr
    {
        //// PRIVATE FIELD

        private LobbyServer lobbyServer = null;

        //// INTERNAL FIELD

        internal int ZU000000318; // PLAYER COUNT
        internal List<SLobbyPlayer> ZU000000319; // PLAYER TABLE
        internal ArrayList sockets; // PLAYER SOCKETS, SAME ORDER AS THE TABLE
        internal ArrayList playerUids; // PLAYER UIDS, SAME ORDER AS THE TABLE
        internal Object syncRoot;

        internal int playerCount { get { return this.ZU000000318; } }
        internal int PlayerCount { get { return this.ZU000000318; } }
        internal List<SLobbyPlayer> players { get { return this.ZU000000319; } }
        internal List<SLobbyPlayer> Players { get { return this.ZU000000319; } }
        internal Object SyncRoot { get { return this.syncRoot; } }

        //// CONSTRUCTOR

        internal SLobbyMngr(LobbyServer server)
        {
            this.lobbyServer = server;
            this.ZU000000319 = new List<SLobbyPlayer>();
            this.sockets = new ArrayList();
            this.playerUids = new ArrayList();
            this.syncRoot = new Object();
            this.ZU000000318 = 0;
        }

        internal void _Z_CleanUp()
        {
            lock (this.syncRoot)
            {
                for (int i = this.ZU000000319.Count - 1; i > -1; i--)
                {
                    try { this.ZU000000319[i]._Z_CleanUp(); }
                    catch { }
                }
                this.ZU000000319.Clear();
                this.sockets.Clear();
                this.playerUids.Clear();
                this.ZU000000318 = 0;
            }
        }

        //// PUBLIC METHODS

        public SPlayer GetPlayer(int index)
        {
            try { return this.ZU000000319[index].ZU000000098; }
            catch { return null; }
        }

        public bool GetPlayerIndex(uint playerUID, out int index)
        {
            for (index = 0; index < this.ZU000000318; index++)
            {
                try
                {
                    if (this.ZU000000319[index].ZU000000098.ZU000000180 == playerUID) return true;
                }
                catch { break; }
            }
            index = -1;
            return false;
        }

        // THE SERVER USER ANSWERS A LOG-IN REQUEST (SYSTEM MESSAGE 3, SSysCommand.LOBBYMNGR_PLAYER_REQUEST_CONNECTION):
        // THE PLAYER IS ACCEPTED FOR LOBBYING OR DENIED (A DENIED PLAYER STAYS OUT OF THE LISTS)
        public bool AcceptPlayer(uint playerUID, AcceptOption acceptOption)
        {
            SLobbyPlayer player = this._Z_SGetPlayer(playerUID);
            if (player == null || player.ZU000000098.isTagForLobbyRemoval || player.OnLoginReq == 0)
            {
                if (this.lobbyServer.ZU000000030.ZU000000027)
                    this.lobbyServer.ZU000000030.InsertMessage("W| LobbyMngr.AcceptPlayer() | Not accepting | Player not found, removed or not requesting to log in | PUID = " + playerUID.ToString());
                return false;
            }

            player.LogRetriesCounter = (acceptOption == AcceptOption.Accept) ? 1 : 2; // [NOTE] CLOG RESPONSE: 1 ACCEPTED, 2 DENIED
            byte[] reply = System.Text.Encoding.UTF8.GetBytes(("[BEGCLOG|" + player.OnLoginReq.ToString() + "|" + player.LogRetriesCounter.ToString() + "|" + this.lobbyServer.ServerName + "|CLOGEND]").ToCharArray());
            lock (player.SyncSendBuffer)
            {
                player.SendBuffer.Enqueue(reply);
            }

            if (acceptOption == AcceptOption.Accept)
            {
                player.ZU000000098.isReadyForLobbying = true;
                player.ZU000000098._Z_ReCreateMirrorStatus();
            }

            if (this.lobbyServer.ZU000000030.ZU000000027)
                this.lobbyServer.ZU000000030.InsertMessage("M| LobbyMngr.AcceptPlayer() | Player " + (acceptOption == AcceptOption.Accept ? "ACCEPTED" : "DENIED") + " for lobbying | Player = " + playerUID.ToString() + ":" + player.ZU000000098.playerName);
            return true;
        }

        //// INTERNAL METHODS

        internal SLobbyPlayer _Z_SGetPlayer(uint playerUID)
        {
            int index;
            if (this.GetPlayerIndex(playerUID, out index)) return this.ZU000000319[index];
            return null;
        }

        internal SLobbyPlayer _Z_SGetPlayer(int index)
        {
            try { return this.ZU000000319[index]; }
            catch { return null; }
        }

        internal SLobbyPlayer _Z_SGetPlayer(Socket socket)
        {
            for (int i = 0; i < this.ZU000000318; i++)
            {
                try
                {
                    if (this.ZU000000319[i].ZU000000632.TcpSocket == socket) return this.ZU000000319[i];
                }
                catch { break; }
            }
            return null;
        }

        internal bool _Z_IsPlayerAtTheLobby(uint playerUID)
        {
            SLobbyPlayer player = this._Z_SGetPlayer(playerUID);
            return player != null && player.ZU000000098.isReadyForLobbying && !player.ZU000000098.isTagForLobbyRemoval;
        }

        // A NEW CONNECTION FROM THE ACCEPTOR: MAKE ITS PLAYER AND CONNECTION
        internal void _Z_AddNewConnectingPlayer(Socket socket)
        {
            uint playerUID = this.lobbyServer._Z_GetNewPlayerUID();
            if (playerUID == 0)
            {
                if (this.lobbyServer.ZU000000030.ZU000000027)
                    this.lobbyServer.ZU000000030.InsertMessage("W| LobbyMngr | No player UID left, connection refused | " + socket.RemoteEndPoint.ToString());
                try { socket.Close(); }
                catch { }
                return;
            }

            SLobbyPlayer player = new SLobbyPlayer(this.lobbyServer);
            player.ZU000000098.ZU000000180 = playerUID;
            player.ZU000000098.linkedUids[0] = playerUID;
            player.ZU000000098.ZU000000330 = Environment.TickCount;
            player.ZU000000632.TcpSocket = socket;
            player.ZU000000632.RemoteEndPoint = socket.RemoteEndPoint;
            player.ZU000000632.ConnAddress = socket.RemoteEndPoint.ToString();
            socket.NoDelay = !this.lobbyServer.serverSettings.ZU000000113;

            lock (this.syncRoot)
            {
                this.ZU000000319.Add(player);
                this.sockets.Add(socket);
                this.playerUids.Add(playerUID);
                this.ZU000000318 = this.ZU000000319.Count;
            }

            // PER PLAYER RECEIVER MODES START WITH THE PLAYER
            switch (this.lobbyServer.serverSettings.ZU000000115)
            {
                case SReceiverMode.TcpThreadPerPlayer: player.ZU000000632._Z_StartTcpThreadPerPlayer(); break;
                case SReceiverMode.TcpAsyncIOCPPerPlayer: player.ZU000000632._Z_StartTcpAsyncIOCPPerPlayer(); break;
                case SReceiverMode.TcpAsyncOVERLAPPEDPerPlayer: player.ZU000000632._Z_StartTcpAsyncOVERLAPPEDPerPlayer(); break;
                default: break;
            }

            if (this.lobbyServer.ZU000000030.ZU000000027)
                this.lobbyServer.ZU000000030.InsertMessage("M| LobbyMngr | New connecting player | Player UID = " + playerUID.ToString() + " | " + player.ZU000000632.ConnAddress);
        }

        internal void _Z_RemovePlayer(int index)
        {
            SLobbyPlayer player = null;
            lock (this.syncRoot)
            {
                try
                {
                    player = this.ZU000000319[index];
                    this.ZU000000319.RemoveAt(index);
                    this.sockets.RemoveAt(index);
                    this.playerUids.RemoveAt(index);
                }
                catch { }
                this.ZU000000318 = this.ZU000000319.Count;
            }
            if (player != null) player._Z_CleanUp();
        }

        // SENDS THE WHOLE LOBBY PLAYER LIST TO ONE PLAYER (COMMAND 14)
        internal bool _Z_SendPlayerListTo(uint playerUID)
        {
            SLobbyPlayer requester = this._Z_SGetPlayer(playerUID);
            if (requester == null || !requester.ZU000000098.isReadyForLobbying || requester.ZU000000098.isTagForLobbyRemoval)
            {
                if (this.lobbyServer.ZU000000030.ZU000000027)
                    this.lobbyServer.ZU000000030.InsertMessage("W| LobbyMngr.SendPlayerListTo(...) | Player UID not found at the lobby or not ready!");
                return false;
            }

            string serialized = null;
            for (int i = 0; i < this.ZU000000318; i++)
            {
                SPlayer each = null;
                try { each = this.ZU000000319[i].ZU000000098; }
                catch { continue; }
                if (each == null || !each.isReadyForLobbying || each.isTagForLobbyRemoval) continue;

                each._Z_CheckForStatusChange();
                if (serialized != null) serialized += "|";
                serialized += each.ZU000000604 + "!0!" + each.lobbyMetaString;
            }
            if (serialized == null) return false;

            BytesDataWriter writer = new BytesDataWriter();
            writer.SetDefault();
            writer.ZU000000268 = true;
            writer.BYTESDATA = System.Text.Encoding.UTF8.GetBytes(serialized.ToCharArray());
            writer.SendScheme = SendScheme.Normal;
            writer.Command = 14;
            return this.lobbyServer.SenderMngr.SendBytesData(writer, SendFilter.OnLobby, 0, requester.ZU000000098.linkedUids, false);
        }
    }
}
