using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// As a struct, a new value starts with every field zeroed, so EnableNagleAlgorithm is false
    /// until SetDefault runs. The struct is copied on assignment, so calling SetDefault on a copy
    /// leaves the original unchanged.
    /// </summary>
    public struct ClientConfig
    {
        /// <summary>
        /// the connection type which client wants to follow. LOCAL IF RUN CLIENT AND SERVER ON THE SAME MACHINE 
        /// <br/>otherwise ROUTABLE.
        /// </summary>
        public ConnectionType ConnectionType;
        /// <summary>
        /// the protocol which client wants to use.
        /// <br/>towards this version, TCP is the only supported.
        /// </summary>
        public Protocol Protocol;
        /// <summary>
        /// client port start up. the local port search starts from this value plus the sum of the local IPv4 address sections, 
        /// <br/>(preffered is more than 2048)
        /// </summary>
        public int ClientPortStartUp;
        /// <summary>
        /// flag to indicate whether or not client allows IPv6 communication. this require IPv6 enabled OS.
        /// <br/>by default IPv6 is disabled.
        /// </summary>
        public bool EnableIPv6;
        /// <summary>
        /// flag to indicate whether to use NAGLE algorithm or not. this has performance impact by different conditions. by default it is enabled.
        /// </summary>
        public bool EnableNagleAlgorithm;
        /// <summary>
        /// client receiver mode. by default it is asynchronous.
        /// </summary>
        public CReceiverMode ReceiverMode;
        /// <summary>
        /// client sender mode. by default it is asynchronous using IOCP.
        /// </summary>
        public SenderMode SenderMode;

        /// <summary>
        /// Overwrites every field, including values the caller has already set, so call it before
        /// applying custom settings.
        /// </summary>
        public void SetDefault()
        {
            this.ConnectionType = ConnectionType.Local;
            this.Protocol = Protocol.TCP;
            this.ClientPortStartUp = 4000;
            this.EnableIPv6 = false;
            this.EnableNagleAlgorithm = true;
            this.ReceiverMode = CReceiverMode.Asynchronous;
            this.SenderMode = SenderMode.AsyncIOCP;
        }
    }
}
