/*
 * Carries the fields of one broadcast announcement: lobby, application and computer names, an IP
 * and port, a payload string, a bind IP and a server ID. Public members only read them, and
 * internal properties write them; several properties are second names for the same field.
 */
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
        internal string bindIP;
        internal int serverID;
        public string LobbyName { get { return this.lobbyName; } }
        public string ApplicationName { get { return this.applicationName; } }
        public string ComputerName { get { return this.computerName; } }
        public string LocalIP { get { return this.localIP; } }
        public int Port { get { return this.port; } }
        public string Data { get { return this.data; } internal set { this.data = value; } }
        /// <summary>
        /// ZU000000049, Port and ServerPort all read and write port. ServerIP shares localIP with
        /// LocalIP, and HostName shares computerName with ComputerName.
        /// </summary>
        internal int ZU000000049 { get { return this.port; } set { this.port = value; } }
        internal string BindIP { get { return this.bindIP; } set { this.bindIP = value; } }
        internal string ServerIP { get { return this.localIP; } set { this.localIP = value; } }
        internal int ServerPort { get { return this.port; } set { this.port = value; } }
        internal string HostName { get { return this.computerName; } set { this.computerName = value; } }
        internal int ServerID { get { return this.serverID; } set { this.serverID = value; } }
    } // end of 'BroadcastMessage' class declaration
} // end of namespace
