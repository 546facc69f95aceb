/*
 * Runs the lobby server's local-network discovery channel: one UDP socket, set up for multicast or
 * broadcast, both sends periodic announce datagrams and receives those of other servers.
 * StartAnnouncerListenerService must succeed before StartAnnouncing or StartListening will do
 * anything. Sending happens in ProcessAnnouncing, and receiving is re-armed through Update and
 * ContinueListening, both driven by the owner's repeated calls. Received datagrams that begin with
 * the announce prefix are parsed, filtered by descriptor, de-duplicated and queued as
 * BroadcastMessage objects for ReadAnnouceMessages; any other datagram goes to the caller
 * manager's UDP inbox. Consecutive send or receive failures are counted, and past MaxFailsCount
 * they stop announcing or the whole service.
 */
namespace EVLETIX.Net.Core
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using ZCommon;
    using EVLETIX.Net;
    using EVLETIX.Net.Enum;

    /// <summary>
    /// Owned by one LobbyServer, whose InitedData supplies addresses and ports and whose
    /// SecNetEventWriter takes every log line. The flags below are touched both by the owner's
    /// calls and by socket callbacks.
    /// </summary>
    public sealed class SAnnouncerListenerMngr
    {
        private LobbyServer _lobby;
        private string _hostName;

        /// <summary>
        /// True only between a successful StartAnnouncerListenerService and
        /// StopAnnouncerListenerService; the start methods and the periodic work check it first.
        /// </summary>
        internal bool _isServicing;
        private Socket _socket;
        private IPEndPoint _localEndPoint;
        /// <summary>
        /// Holds the multicast group endpoint after start, but it is also passed by ref to
        /// BeginReceiveFrom and EndReceiveFrom, so after a receive it holds that datagram's sender,
        /// which the duplicate check reads.
        /// </summary>
        private EndPoint _remoteEndPoint;
        /// <summary>
        /// UTF-8 bytes of the fixed part of every announce, rebuilt by BuildAnnounceHeader and set
        /// to null by StopAnnouncing; ProcessAnnouncing appends a fresh footer on each send.
        /// </summary>
        private byte[] _announceHeader;

        internal bool _useMulticast;
        internal bool _isAnnouncing;
        /// <summary>
        /// Minimum number of milliseconds between announces, compared against Environment.TickCount
        /// differences; the constructor sets 256.
        /// </summary>
        private int _announcingFreq;
        private string _announcerData;
        private string _announcerDescriptor;
        /// <summary>
        /// Grows by one per announce and is written into the footer, where receivers pair it with
        /// the sender endpoint to drop repeated datagrams.
        /// </summary>
        private int _announceCounter;

        private int _lastAnnounceTick;
        internal int _reservedValue;
        internal bool _isListening;
        internal bool ZU000000006 { get { return _isAnnouncing; } }
        internal void Update() { ContinueListening(); }

        private byte[] _receiveBuffer;
        internal int _maxFailsCount;
        internal int _reservedCounter;

        private object _messagesLock;
        /// <summary>
        /// Filled by the receive callback and drained by ReadAnnouceMessages; every access goes
        /// through _messagesLock because the two run on different threads.
        /// </summary>
        internal Queue<BroadcastMessage> _messages;
        /// <summary>
        /// Remembers hashes of announces already accepted, so the same announce reaching the
        /// listener twice is queued once; created with 64 as its argument.
        /// </summary>
        private CycleHolderInt _receivedCounters;

        private object _receiveStateLock = new object();
        /// <summary>
        /// True while a BeginReceiveFrom is outstanding; guarded by _receiveStateLock so
        /// ContinueListening never posts a second receive on top of a pending one.
        /// </summary>
        private bool _isReceiving = false;
        private string _listenDescriptor = "";

        /// <summary>
        /// Consecutive failure counters and last-result flags for the receive and send paths,
        /// evaluated by CheckListenerFails and CheckAnnouncerFails.
        /// </summary>
        internal int _listenerFailCount = 0;
        internal bool _listenerFailed = false;
        internal int _announcerFailCount = 0;
        internal bool _announcerFailed = false;

        internal SAnnouncerListenerMngr(LobbyServer parent)
        {
            _lobby = parent;
            // The host name is read once here and embedded in every announce header built later.
            _hostName = Dns.GetHostName();

            _isServicing = false;
            _isListening = false;
            _isAnnouncing = false;
            _announcingFreq = 256;
            _announcerData = "";
            _announcerDescriptor = "";
            _announceCounter = 0;
            _maxFailsCount = 32;
            _reservedCounter = 0;

            _messagesLock = new object();
            _messages = new Queue<BroadcastMessage>();
            _receivedCounters = new CycleHolderInt(64);
        }

        internal void _Z_CleanUp()
        {
            // The service is stopped before the buffers are dropped so the socket is closed first;
            // afterwards _messages and _receivedCounters are null.
            if (_isServicing) StopAnnouncerListenerService();
            _announceHeader = null;
            _receiveBuffer = null;

            if (_receivedCounters != null)
            {
                _receivedCounters.Values = null;
                _receivedCounters = null;
            }
            if (_messages != null)
            {
                _messages.Clear();
                _messages = null;
            }
            if (_lobby.SecNetEventWriter.WriteLogStatus) 
            _lobby.SecNetEventWriter.InsertMessage("M|SERVER|AnnouncerListenerMngr| Successfully cleaned-up, shutdown and terminated.");
        }

        public bool StartAnnouncerListenerService()
        {
            // Discovery relies on local multicast or broadcast, so an Internet connection type
            // refuses to start and returns false without creating a socket.
            if (_lobby.InitedData.Connection == ConnectionType.Internet)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| Announcer and listener works only on Local subnet connection type!");
                }
                return false;
            }

            // Calling start again while servicing is a no-op that reports success.
            if (_isServicing) return true;

            string ip = NetHelper.GetInterfaceIP(_lobby.InitedData.InterfaceName);

            bool failed = false;
            // An empty LocalBindIP makes the broadcast socket bind to IPAddress.Any instead of
            // LocalBindAddress.
            bool bind0000 = (_lobby.InitedData.LocalBindIP == "");

            if (_useMulticast)
            {

                if (_lobby.InitedData.UseIPV6)
                {
                    
                    try
                    {
                        IPAddress mcast = IPAddress.Parse(NetHelper.GetCasterGroupAddress(_lobby.InitedData.ZU000000542));
                        _socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);
                        _localEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
                        // Port 0 lets the operating system choose the local port.
                        _socket.Bind(_localEndPoint);
                        _socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, new IPv6MulticastOption(mcast));
                        // A time-to-live of 1 keeps multicast datagrams from being forwarded
                        // beyond the local subnet.
                        _socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, 1);
                        _remoteEndPoint = new IPEndPoint(mcast, _lobby.InitedData.Port);
                        // Connecting the datagram socket to the group lets multicast sends use
                        // BeginSend without naming a destination.
                        _socket.Connect(_remoteEndPoint);
                    }
                    catch
                    {
                        failed = true;
                    }

                    if (_lobby.SecNetEventWriter.WriteLogStatus)
                    {
                        _lobby.SecNetEventWriter.InsertMessage(
                            "E|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| SOCKET | IPV6 | MULTICAST: " + ip + " | PORT " + _lobby.InitedData.Port);
                    }
                }
                else // IPv4 supported
                {
                    try
                    {
                        IPAddress bind = IPAddress.Parse(NetHelper.GetAnyIP(IPVersion.IPv4));
                        IPAddress mcast = IPAddress.Parse(NetHelper.GetCasterGroupAddress(_lobby.InitedData.ZU000000542));
                        _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        _localEndPoint = new IPEndPoint(bind, 0);
                        _socket.Bind(_localEndPoint);
                        _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(mcast));
                        _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
                        _remoteEndPoint = new IPEndPoint(mcast, _lobby.InitedData.Port);
                        _socket.Connect(_remoteEndPoint);
                    }
                    catch
                    {
                        failed = true;
                    }

                    if (_lobby.SecNetEventWriter.WriteLogStatus)
                    {
                        _lobby.SecNetEventWriter.InsertMessage(
                            "E|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| SOCKET | " + (_lobby.InitedData.UseIPV6 ? "IPV6" : "IPV4") + " | MULTICAST: " + ip + " | PORT " + _lobby.InitedData.Port);
                    }
                }
            }
            else // BROADCAST
            {

                // for IPv6 or IPv4, does not matter at the moment
                try
                {
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    _localEndPoint = new IPEndPoint(bind0000 ? IPAddress.Any : _lobby.InitedData.LocalBindAddress, 0);
                    // The Broadcast option must be on before the socket may send to the broadcast
                    // address; without it those sends fail.
                    _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    _remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, _lobby.InitedData.Port);
                    _socket.Bind(_localEndPoint);
                }
                catch
                {
                    failed = true;
                }

                if (_lobby.SecNetEventWriter.WriteLogStatus)
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "E|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| SOCKET | " + (_lobby.InitedData.UseIPV6 ? "IPV6" : "IPV4") + " | BROADCAST| PORT " + _lobby.InitedData.Port);
                }
            }

            if (failed)
            {
                // Disposal sits in its own try because _socket may still be null when the Socket
                // constructor itself threw.
                try { _socket.Dispose(); }
                catch { }
                _socket = null; _localEndPoint = null; _remoteEndPoint = null;

                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "E|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| Unable to initialize Announcer and listener device for servicing!");
                }

                return false;
            }

            // The send buffer is sized from the sender manager's packet buffer size.
            _socket.SendBufferSize = _lobby.SenderMngr.SenderReport.PktBufferSize;
            _socket.ReceiveBufferSize = 0;

            // Set only after every setup step succeeded, so the guards elsewhere never see a
            // half-built socket.
            _isServicing = true;

            if (_lobby.SecNetEventWriter.WriteLogStatus) 
            {
                _lobby.SecNetEventWriter.InsertMessage(
                    "M|SERVER|AnnouncerListenerMngr.StartAnnouncerListenerService()| Sucessfully started Announcer and listener to be of service.");
            }

            return true;
        }

        public void StopAnnouncerListenerService()
        {
            if (!_isServicing) return;
            // Cleared before the inner stops so a re-entrant call, such as one coming from
            // CheckListenerFails, returns at the top.
            _isServicing = false;

            StopAnnouncing();
            StopListening();

            bool failed = true;
            try
            {
                if (_socket != null)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                    _socket.Close();
                    _socket.Dispose();
                    _socket = null;
                }
            }
            catch
            {
                failed = false;
            }
            // The endpoints are released whatever the outcome of closing the socket.
            _localEndPoint = null;
            _remoteEndPoint = null;

            if (failed)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "M|SERVER| AnnouncerListenerMngr.StopAnnouncerListenerService() | Announcer and listener device successully shutdown.");
                }
            }
            else
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "E|SERVER| AnnouncerListenerMngr.StopAnnouncerListenerService() | Unable to shutdown Announcer and listener device!");
                }
            }
        }

        public bool IsAnnouncerListenerServicing { get { return _isServicing; } }

        internal void ContinueListening()
        {
            // if we are not servicing , why bother?
            if (!(_lobby.IsAdvancedProduct && !_lobby.NetworkOperationDisabled) || !_isServicing) return;

            bool doStuff = false;

            // The flags are read under the lock, but BeginReceive is called outside it because
            // BeginReceive takes the same lock itself.
            lock(_receiveStateLock)
            {
                if (!_isReceiving && _isListening) { doStuff = true; }
            }

            if (doStuff)
            {
                BeginReceive();
            }
        }

        public string AnnouncerData
        {
            get { return _announcerData; }
            set
            {
                _announcerData = value;
                // Rebuilding at once makes the next announce carry the new data; the escaping and
                // the empty-value placeholder are applied inside BuildAnnounceHeader.
                BuildAnnounceHeader();
            }
        }

        public string AnnouncerDescriptor { get { return _announcerDescriptor; } }

        public int AnnouncingFreq
        {
            get { return _announcingFreq; }
            // Taken as given; with 0 a send still needs the tick count to have moved by at least
            // one since the last announce.
            set { _announcingFreq = value; }
        }

        public bool StartAnnouncing(string announcerDescriptor)
        {
            if (!_isServicing)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER| AnnouncerListenerMngr.StartAnnouncing() | Cannot start announcing while Announcer listener service is not yet started!");
                }
                return false;
            }

            // The descriptor must be stored before the header is built because the header embeds
            // it.
            _announcerDescriptor = announcerDescriptor;

            BuildAnnounceHeader();

            _isAnnouncing = true;
            // Starting the timer now delays the first announce by one full period.
            _lastAnnounceTick = Environment.TickCount;

            if (_lobby.SecNetEventWriter.WriteLogStatus) {
                _lobby.SecNetEventWriter.InsertMessage(
                    "M|SERVER| AnnounceListenerrMngr.StartAnnouncing() | Server is now announcing accross local area network...");
            }

            return true;
        }

        public void StopAnnouncing()
        {
            if (!_isAnnouncing) return;

            // The header is dropped together with the flag; ProcessAnnouncing checks _isAnnouncing
            // before touching the header.
            _announceHeader = null;
            _lastAnnounceTick = 0;

            _isAnnouncing = false;

            if (_lobby.SecNetEventWriter.WriteLogStatus) 
                _lobby.SecNetEventWriter.InsertMessage("M|SERVER|AnnouncerListenerMngr.StopAnnouncing()| Announcer stop announcing.");
        }

        public bool IsAnnouncing { get { return _isAnnouncing; } }

        private void BuildAnnounceHeader()
        {
            // An empty or null payload becomes "0" so the field is never blank; the listener turns
            // "0" back into an empty string.
            if (_announcerData == null || _announcerData == "") {
                _announcerData = "0";
            } else {
                NetHelper.EscapeDelimiters(ref _announcerData);
            }

            // Fields after splitting on '|': 0 "[Z", 1 "NETBROADCAST", 2 bind IP, 3 descriptor, 4
            // local IP, 5 server port, 6 host name, 7 lobby server ID, 8 data; the footer adds 9
            // counter, 10 "NETBROADCAST" and 11 "Z]".
            string data = "[Z|NETBROADCAST|" + _lobby.InitedData.LocalBindIP + "|" + _announcerDescriptor + "|" + _lobby.InitedData.LocalIP + "|" +
                _lobby.InitedData.ServerPort + "|" + _hostName + "|" + _lobby.InitedData.LobbyServerID.ToString() +
                "|" + _announcerData;
            _announceHeader = Encoding.UTF8.GetBytes(data.ToCharArray());

            // Resetting the timer means any rebuild, including one from the AnnouncerData setter,
            // postpones the next announce by a full period.
            _lastAnnounceTick = Environment.TickCount;
        }

        /// <summary>
        /// Sends caller-supplied bytes as they are, with no header or footer, to the same
        /// destination the announces use.
        /// </summary>
        internal void SendBytesToAnnouncer(byte[] p)
        {    
            if (!(_lobby.IsAdvancedProduct && !_lobby.NetworkOperationDisabled && _isServicing)
                || !_isAnnouncing)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER| AnnouncerListenerMngr | SendBytesToAnnouncer | Sending announce message while Announcer listener is not yet servicing or announcing!");
                }
                return;
            }

            try
            {
                if (_useMulticast)
                    _socket.BeginSend(p, 0, p.Length, SocketFlags.None, new AsyncCallback(OnSendCompleted), null);
                else
                    _socket.BeginSendTo(p, 0, p.Length, SocketFlags.None, new IPEndPoint(IPAddress.Broadcast, _lobby.InitedData.Port), new AsyncCallback(OnSendCompleted), null);
            }
            catch
            {
                // A send that cannot even be started counts as one announcer failure.
                _announcerFailed = true;
                CheckAnnouncerFails();
                
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER| AnnouncerListenerMngr | SendBytesToAnnouncer | Failed to begin sending announce message!");
                }
            }
        }

        internal void ProcessAnnouncing()
        {
            // if we are not servicing , why bother?
            if (!(_lobby.IsAdvancedProduct && !_lobby.NetworkOperationDisabled) || !_isServicing)
            {
                // When the product or network operation becomes unavailable, announcing is turned
                // off rather than left pending.
                if (_isAnnouncing) StopAnnouncing();
                return;
            }
            
            if (!_isAnnouncing) return;
            
            int currentTime = Environment.TickCount;
            // The subtraction is unchecked so the TickCount wrap-around still gives the elapsed
            // time; with frequency 256, last tick 1000 and now 1300, 300 exceeds 256, so the tick
            // is updated and a send follows.
            if (unchecked(currentTime - _lastAnnounceTick) > _announcingFreq) { _lastAnnounceTick = currentTime; }
            else { return; }

            _announceCounter++;

            // With the counter at 5 the footer is "|5|NETBROADCAST|Z]", giving the three trailing
            // tokens the listener checks.
            string footer = "|" + _announceCounter + "|NETBROADCAST|Z]";
            byte[] footerBytes = Encoding.UTF8.GetBytes(footer.ToCharArray());

            // Header and footer are joined into a new buffer each time, so a later header rebuild
            // does not disturb a send still in flight.
            byte[] buffer = new byte[_announceHeader.Length + footerBytes.Length];
            Buffer.BlockCopy(_announceHeader, 0, buffer, 0, _announceHeader.Length);
            Buffer.BlockCopy(footerBytes, 0, buffer, _announceHeader.Length, footerBytes.Length);

            try
            {
                if (_useMulticast)
                {
                    _socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(OnSendCompleted), null);
                }
                else
                {
                    _socket.BeginSendTo(buffer, 0, buffer.Length, SocketFlags.None, new IPEndPoint(IPAddress.Broadcast, _lobby.InitedData.Port), new AsyncCallback(OnSendCompleted), null);
                }
            }
            catch
            {
                _announcerFailed = true;
                CheckAnnouncerFails();

                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER|AnnouncerListenerMngr| Failed to begin sending announce message!");
                }
            }
        }

        private void OnSendCompleted(IAsyncResult iar)
        {
            try
            {
                if (_useMulticast)
                {
                    // The end call must match the begin call chosen by the same _useMulticast
                    // value.
                    _socket.EndSend(iar);
                }
                else
                {
                    _socket.EndSendTo(iar);
                }
            }
            catch
            {
                // A failed completion counts as one announcer failure, the same as a failed start
                // of a send.
                _announcerFailed = true;
                CheckAnnouncerFails();

                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage("E|SERVER|AnnouncerListenerMngr| Failed to end sending announce message!");
                }
                return;
            }

            _announcerFailed = false;
        }

        public bool StartListening(string announcerEndDescriptor)
        {
            if (!_isServicing)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "W|SERVER| AnnouncerListenerMngr.StartListening() | Cannot start listener while announcer listener service is not yet started!");
                }
                return false ;
            }

            // Even with the service running, an Internet connection type refuses to listen.
            if (_lobby.InitedData.Connection == ConnectionType.Internet)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus)
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "M|SERVER|AnnouncerListenerMngr.StartListening( ) | Listener works only over local are network environemnt.");
                    _lobby.SecNetEventWriter.InsertMessage(
                        "M|SERVER|AnnouncerMngr.StartListening() | FAILED LISTENER FROM SERVICING!");
                }

                return false;
            }

            // Only announces whose descriptor token equals this value are queued; the others are
            // dropped.
            _listenDescriptor = announcerEndDescriptor;

            _receiveBuffer = new byte[_lobby.CallerMngr.CallerReport.PktBufferSize];

            // _isListening is set only once the first receive has been posted.
            if (BeginReceive())
            {
                _isListening = true;
            }
            else
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) 
                {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "M|SERVER| AnnouncerListenerMngr.StartListening() | Unable to start listener.");
                    _lobby.SecNetEventWriter.InsertMessage(
                        "M|SERVER| AnnouncerListenerMngr.StartListening() | FAILED LISTENER FROM SERVICING!");
                }
                return false;
            }

            if (_lobby.SecNetEventWriter.WriteLogStatus) 
            {
                _lobby.SecNetEventWriter.InsertMessage(
                    "M|SERVER|AnnouncerListenerMngr.StartListening() | Listener successfully started servicing.");
            }

            return true;
        }

        public void StopListening()
        {
            if (!_isListening) return;

            if (_lobby.SecNetEventWriter.WriteLogStatus) 
            {
                _lobby.SecNetEventWriter.InsertMessage(
                    "M|SERVER|AnnouncerListenerMngr.StopListening() | Listener successfully stop servicing.");
            }

            // No receive is cancelled here; a pending one completes later and its callback drops
            // the datagram because listening is off.
            _isListening = false;
        }

        /// <summary>
        /// Returns one queued message per call, or null when the queue is empty.
        /// </summary>
        public BroadcastMessage ReadAnnouceMessages()
        {
            BroadcastMessage bm = null;

            lock (_messagesLock) 
            {
                if (_messages.Count > 0) { bm = _messages.Dequeue(); }
            }

            return bm;
        }

        private bool BeginReceive()
        {
            // if we are not servicing , why bother?
            if (!(_lobby.IsAdvancedProduct && !_lobby.NetworkOperationDisabled && _isServicing)) return false;

            // A StreamUnit is taken from the caller manager's pool for each receive; every path
            // afterwards either returns it to the pool or hands it to the UDP inbox.
            StreamUnit _ai = _lobby.CallerMngr.AITagPool.Acquire();
            _ai.IsAnnouncer = true;

            // Set before BeginReceiveFrom because the completion callback may run before the call
            // returns.
            lock(_receiveStateLock) { _isReceiving = true; }

            try
            {
                _socket.BeginReceiveFrom(_ai.Buffer, 0, _ai.Buffer.Length, SocketFlags.None, ref _remoteEndPoint, new AsyncCallback(OnReceiveCompleted), _ai);
            }
            catch 
            {
                lock(_receiveStateLock) { _isReceiving = false; }
                if (_lobby.SecNetEventWriter.WriteLogStatus)
                    _lobby.SecNetEventWriter.InsertMessage("W|SERVER|AnnouncerListenerMngr| Failed to begin listener message receiver!");
                _listenerFailed = true;
                CheckListenerFails();
                // The unit never reached the socket, so it goes straight back to the pool.
                _ai._Z_SPushToPool();
                _ai = null;
                return false;
            }

            return true;
        }

        private void OnReceiveCompleted(IAsyncResult iar)
        {
            lock(_receiveStateLock) {
                _isReceiving = true;
            }

            StreamUnit _ai = (StreamUnit)iar.AsyncState;

            bool failed = false;

            try
            {
                // EndReceiveFrom also rewrites _remoteEndPoint with this datagram's sender.
                _ai.BytesReceived = _socket.EndReceiveFrom(iar, ref _remoteEndPoint);
            }
            catch
            {
                failed = true;
            }

            lock(_receiveStateLock) {
                _isReceiving = false;
            }

            // Listening was stopped while the receive was pending, so the datagram is dropped
            // without counting a failure.
            if (!_isListening)
            {
                _ai._Z_SPushToPool();
                _ai = null;
            }
            else if (failed)
            {
                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage("W|SERVER|AnnouncerMngr| Failed to end receiving announce message!");
                }

                _listenerFailed = true;
                CheckListenerFails();
                
                _ai._Z_SPushToPool();
                _ai = null;
            }
            else if (_ai.BytesReceived < 1)
            {
                _ai._Z_SPushToPool();
                _ai = null;

                _listenerFailed = false;
            }
            else
            {
                bool isBroadCast = false;

                // The first 16 bytes are compared with "[Z|NETBROADCAST|", which is 16 single-byte
                // UTF-8 characters.
                if (_ai.Buffer.Length > 16)
                {
                    byte[] y = new byte[16];
                    System.Buffer.BlockCopy(_ai.Buffer, 0, y, 0, 16);
                    string x = Encoding.UTF8.GetString(y, 0, y.Length);
                    if (x == "[Z|NETBROADCAST|") { isBroadCast = true; }
                }

                if (isBroadCast)
                {
                    string sample = Encoding.UTF8.GetString(_ai.Buffer, 0, _ai.BytesReceived);
                    string[] toks = sample.Split('|');
                    // A well-formed announce splits into exactly 12 tokens with "NETBROADCAST" at
                    // both index 1 and index 10; anything else is dropped.
                    if (toks.Length != 12 || toks[1] != toks[10])
                    {
                        _ai._Z_SPushToPool();
                        _ai = null;
                        return;
                    }               

                    string announcerName = toks[3];
                    if (announcerName != _listenDescriptor)
                    {
                        _ai._Z_SPushToPool();
                        _ai = null;
                        return;
                    }

                    // The duplicate key hashes the sender endpoint text with the counter token, so
                    // two servers that happen to send the same counter still get different keys.
                    int announceCounter = (_remoteEndPoint + "|" + toks[9]).GetHashCode();

                    if (_receivedCounters.IsExist(announceCounter)) 
                    {
                        _ai._Z_SPushToPool();
                        _ai = null; 
                        return;
                    } 

                    _receivedCounters.Insert(announceCounter);

                    BroadcastMessage bm = new BroadcastMessage();

                    bm.BindIP = toks[2];
                    bm.ServerIP = toks[4];
                    bm.ServerPort = ZCommon.CommonHelper.StrToInt(toks[5]);
                    bm.HostName = toks[6];
                    bm.ServerID = ZCommon.CommonHelper.StrToInt(toks[7]);
                    bm.Data = toks[8];
                    // Reverses the "0" placeholder written by BuildAnnounceHeader for an empty
                    // payload.
                    if (bm.Data == "0") bm.Data = "";

                    lock (_messagesLock)
                    {
                        _messages.Enqueue(bm);
                    }

                    // The message keeps only strings taken from the buffer, so the unit can go
                    // back to the pool at once.
                    _ai._Z_SPushToPool();
                }
                else
                {
                    // Non-announce datagrams pass to the caller manager's UDP inbox, which takes
                    // over the unit, so it is not returned to the pool here.
                    _lobby.CallerMngr.UDPInbox.Enqueue(_ai);
                }

                _ai = null;

                _listenerFailed = false;
                // A good datagram resets the consecutive listener failure count to zero.
                CheckListenerFails();
            }
        }

        private void CheckListenerFails()
        {
            // A MaxFailsCount of zero or less turns failure counting off entirely.
            if (!(_maxFailsCount > 0)) return;

            if (_listenerFailed) _listenerFailCount++;
            else _listenerFailCount = 0;

            // The limit must be exceeded, not reached: with 32, the 33rd consecutive failure stops
            // the service.
            if (_listenerFailCount > _maxFailsCount)
            {
                // Listener failures shut down the whole service, closing the socket for announcing
                // too, while announcer failures stop only announcing.
                StopAnnouncerListenerService();

                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "E|SERVER| AnnouncerListenerMngr | Error reach MaxFailsCount on listener and stop the listening service operation!");
                }
            }
        }

        private void CheckAnnouncerFails()
        {
            if (!(_maxFailsCount > 0)) return;

            if (_announcerFailed) _announcerFailCount++;
            else _announcerFailCount = 0;

            // Same rule as the listener: with 32, the 33rd consecutive send failure stops
            // announcing.
            if (_announcerFailCount > _maxFailsCount)
            {
                StopAnnouncing();

                if (_lobby.SecNetEventWriter.WriteLogStatus) {
                    _lobby.SecNetEventWriter.InsertMessage(
                        "E|SERVER| AnnouncerListenerMngr | Error reach MaxFailsCount announcer and stop the announcing service operation!");
                }
            }
        }

        /// <summary>
        /// A new value takes effect on the next failure check for both the announcer and the
        /// listener.
        /// </summary>
        public int MaxFailsCount 
        {
            get { return _maxFailsCount; }
            set { _maxFailsCount = value; }
        }
    }
}
