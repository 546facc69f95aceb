namespace EVLETIX.Net.Core
{
    /// <summary>
    /// A new value has null strings and port zero until SetDefault runs. Being a struct, it is
    /// copied on assignment, so later edits to one copy do not reach another.
    /// </summary>
    public struct ConnectionConfig
    {
        /// <summary>
        /// User name to be connect to server / relay server
        /// </summary>
        public string UserName;
        /// <summary>
        /// Password of the user
        /// </summary>
        public string UserPassword;
        /// <summary>
        /// Whether or not the user mentioned above communicate with server via DNS name (true) or the Ip address (false).
        /// </summary>
        public bool UsingDNS;
        /// <summary>
        /// Ip address or the OPTIONAL DNS Name of the server / relay server which the client is going to connect with
        /// </summary>
        public string ServerAddress;
        /// <summary>
        /// The entry point port of server / relay server which to connect with
        /// </summary>
        public int ServerPort;

        /// <summary>
        /// Overwrites every field, including any user name, password or address already assigned.
        /// </summary>
        public void SetDefault()
        {
            this.UserName = "Guest";
            this.UserPassword = "Password";
            this.UsingDNS = false;
            this.ServerAddress = "192.168.1.10";
            this.ServerPort = 4502;
        }
    }
}
