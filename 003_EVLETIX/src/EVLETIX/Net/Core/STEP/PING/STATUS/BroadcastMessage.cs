namespace EVLETIX.Net.Core
{
    /// <summary>
    /// EVLETIX Broadcast message elements
    /// </summary>
    public class BroadcastMessage
    {
        internal string lobbyName, applicationName, computerName;
        internal string localIP;
        internal int port;
        internal string data;
        public string LobbyName { get { return this.lobbyName; } }
        public string ApplicationName { get { return this.applicationName; } }
        public string ComputerName { get { return this.computerName; } }
        public string LocalIP { get { return this.localIP; } }
        public int Port { get { return this.port; } }
        public string Data { get { return this.data; } }
    } // end of 'BroadcastMessage' class declaration
} // end of namespace
