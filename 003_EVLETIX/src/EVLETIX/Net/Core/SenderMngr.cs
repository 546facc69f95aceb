/*
 * Drives outgoing lobby traffic. The public Send*Data methods check a payload and copy it into one
 * of the manager's reusable writers. They then call _Z_ConstructPacketFromData, which fills the
 * shared _message, splits it into segments with the PacketFormatter, and either writes the
 * segments to sockets at once or pushes them into each chosen player's collation buffer. _Z_Update
 * is called repeatedly and walks the player list from a cursor that survives between calls: it
 * runs the ping/pong cycle and drains pending, queued and collated bytes, sending at most one of
 * them per player visit. Every player socket write in this class goes through _Z_SSendBytes, which
 * picks a synchronous, IOCP or overlapped path from serverSettings.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;


using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;
using ZCommon;

namespace EVLETIX.Net.Core
{
    /// <summary>
    /// Holds the send state for one LobbyServer: a cursor over the player list, one
    /// PacketFormatter, one reusable MessageState and six reusable writers that each send call
    /// overwrites.
    /// </summary>
    public sealed class SSenderMngr
    {
        /// <summary>
        /// Keeps its value when _Z_Update returns early at the busy-sender limit, so the next call
        /// resumes from that player; only a completed pass or _Z_Initialize sets it back to 0.
        /// </summary>
        internal int ZU000000747 = 0; //this is the index position on server player list of last player fetched DURING LOOP on sender manager update cycle
        /// <summary>
        /// Loaded from serverSettings.ZU000000557 by _Z_Initialize and exposed through
        /// MaxSendFails; nothing else in this class writes it.
        /// </summary>
        internal int ZU000000660 = 0;
        private LobbyServer _server;
        /// <summary>
        /// AsyncWorker, SendEngine and SenderReport all return the same PacketFormatter instance,
        /// ZU000000063, so all three read null after _Z_CleanUp.
        /// </summary>
        internal PacketFormatter AsyncWorker { get { return ZU000000063; } }
        internal PacketFormatter SendEngine { get { return ZU000000063; } }
        internal PacketFormatter SenderReport { get { return ZU000000063; } }
        internal int MaxSendFails { get { return ZU000000660; } }

        private byte[] _sendBuffer = null;

        /// <summary>
        /// _server is assigned first because _Z_Initialize reads serverSettings through it; the
        /// formatter, the message and the six writers are created here and then brought to their
        /// default state by _Z_Initialize.
        /// </summary>
        internal SSenderMngr(LobbyServer server)
        {
            _server = server;
            ZU000000063 = new PacketFormatter(server);
            _message = new MessageState();

            _textWriter = new MetaDataWriter();
            _metaWriter = new MetaDataWriter();
            _bytesWriter = new MetaDataWriter();
            _objectWriter = new MetaDataWriter();
            _spareWriter = new MetaDataWriter();
            _voiceWriter = new MetaDataWriter();
            _Z_Initialize();
        }

        /// <summary>
        /// Resets the message and the writers, rewinds the player cursor to 0 and reloads the
        /// send-fail limit; it dereferences _message, so it works after construction but throws
        /// once _Z_CleanUp has set _message to null.
        /// </summary>
        internal void _Z_Initialize()
        {
            _message.ResetState();
            _textWriter.SetDefault();
            _metaWriter.SetDefault();
            _bytesWriter.SetDefault();
            _objectWriter.SetDefault();
            _spareWriter.SetDefault();
            _voiceWriter.SetDefault();
            ZU000000747 = 0;
            ZU000000660 = _server.serverSettings.ZU000000557; //this is readonly value from configuration settings

        }

        /// <summary>
        /// this will clean-up and set to null all local variables and references to close the message manager properly and release memory
        /// </summary>
        internal void _Z_CleanUp()
        {
            // The null check on the formatter makes a second call do nothing; the formatter and
            // _message are set to null, while the disposed writers keep their references.
            if (ZU000000063 != null)
            {
                ZU000000063.Dispose();
                ZU000000063 = null;
                _message.Dispose();
                _message = null;

                _textWriter.Dispose();
                _metaWriter.Dispose();
                _bytesWriter.Dispose();
                _objectWriter.Dispose();
                _spareWriter.Dispose();
                _voiceWriter.Dispose();
                // Like every InsertMessage call in this class, the log line is written only while
                // ZU000000030.ZU000000027 is set.
                if (_server.ZU000000030.ZU000000027)
                {
                    _server.ZU000000030.InsertMessage("M| Sender Manager | Successfully cleaned up and terminate services.");
                }
            }
        }
        #region DATA SENDING
        /// <summary>
        /// If sender is idle, this function dequeue and sends send-buffer up to maximum configurable 'collated bytes' 
        /// </summary>
        internal void _Z_Update()
        {
            //just return if any of these are true...
            if (_server.ZU000000038 || !_server.isServicing) return;

            //check if announcer thread is servicing
            if (_server.ZU000000103.ZU000000006) 
            {
                // Announcer work runs once per call, before any player is visited, and only while
                // ZU000000103.ZU000000006 is set.
                _server.ZU000000103.ProcessAnnouncing();
            }
            //process sending for each player on the list...
            byte[] _tempBytes = null;
            // DNow is sampled once, so every player in this pass is judged against the same tick;
            // Environment.TickCount wraps, which is why the time checks below use unchecked
            // subtraction instead of comparing raw tick values.
            int DNow = Environment.TickCount;
            // The list size is read once per call, so players added after this point are first
            // visited on a later call.
            int iSlimit = _server.ZU000000099.ZU000000450.ZU000000318;
            int delay = 0;
            SLobbyPlayer iPlayer = null;
            // Counts only the busy senders met during this call; because the cursor may resume
            // mid-list, the count starts from the resume point, not from the first player.
            ZU000000063.ZU000000452 = 0; //this will be reset at every update call....

            // Every visit ends by advancing the cursor, and at most one socket send happens per
            // player, chosen in order: pending direct bytes, then the internal queue, then the
            // collated buffer.
            while ((ZU000000747 < iSlimit))
            {
                if (iSlimit == 0) { ZU000000747++; continue; } //player end of list...
                iPlayer = _server.ZU000000099.ZU000000450._Z_SGetPlayer(ZU000000747);

                // Players without a connection state or a sender, or already tagged for lobby
                // removal, are passed over with no processing at all.
                if (iPlayer == null || iPlayer.ZU000000098 == null || iPlayer.ZU000000632 == null || iPlayer.ZU000000098.isTagForLobbyRemoval) { ZU000000747++; continue; } //skip data on abort connections...

                // IsSending is set by the asynchronous paths of _Z_SSendBytes while a send is
                // outstanding, so such a player is only counted and skipped.
                if (iPlayer.ZU000000632.IsSending)  //means the player sender reference is busy...
                {
                    ZU000000063.ZU000000452++; //increment the count of current busy senders...

                    ZU000000747++; //goes to next player

                    continue;  //skipping this player...is busy...
                }

                // When NetHelper.IsBeforeTick reports true for lastPingTime plus ZU000000082
                // against DNow, the player only has its send buffer prepared and nothing is
                // written on this visit; each send below stamps lastPingTime with DNow, so the
                // check is measured from the player's last send.
                delay = iPlayer.ZU000000098.lastPingTime + _server.serverSettings.ZU000000082;
                if (NetHelper.IsBeforeTick(delay, DNow, _server.serverSettings.ZU000000082))
                {
                    iPlayer._Z_UpdateProcessSendBuffer();
                    ZU000000747++;
                    continue;  //skipping this player...
                }

                //1)furhter minimize sending on window senders up to maximum specified when this feature is enabled...
                if (_server.serverSettings.ZU000000555 > 0)
                {
                    // Once more busy senders than ZU000000555 have been counted (for example 4
                    // with a setting of 3), the next player that reaches this point ends the call;
                    // the cursor still points at that player, so it is handled first on the next
                    // call. A setting of 0 disables the limit.
                    if (ZU000000063.ZU000000452 > _server.serverSettings.ZU000000555)
                    {
                        return; //this will break the while loop in current sender manager cycle...
                    }
                }


                //2. direct-sending on higher priority signal on data sent...
                if (iPlayer.ZU000000632.PendingSendBytes != null)  //copy and reset...
                {
                    // The pending bytes are copied and the field is cleared before the send, so
                    // anything stored into PendingSendBytes after this point waits for a later
                    // visit.
                    _tempBytes = new byte[iPlayer.ZU000000632.PendingSendBytes.Length];
                    iPlayer.ZU000000632.PendingSendBytes.CopyTo(_tempBytes, 0);
                    iPlayer.ZU000000632.PendingSendBytes = null;

                    // A failed send is not retried here: the copied bytes exist only in this local
                    // array and are gone once the cursor moves on.
                    _Z_SSendBytes(_tempBytes, _tempBytes.Length, 0, iPlayer, false); //do not use overrideMode only synchronous sending allowed...
                    iPlayer.ZU000000098.lastPingTime = DNow;
                    ZU000000747++;
                    continue;
                }


                
                //--------------------------PING/PONG PING Process--------------------
                int _pingtimeout = _server.ZU000000034.receiverMngr.PingPongTimeOut.SendPingMs;
                // A SendPingMs of 0 or less turns off both the sending of pings and the PONG
                // timeout check.
                if(_pingtimeout > 0)
                {
                    if (iPlayer.ZU000000098.IsReadyForLobbying)
                    {
                        if (iPlayer.ZU000000282) //a ping request was being sent waiting for PONG response in timely manner....
                        {
                            // The wait is measured from ZU000000283, the tick stamped when the
                            // ping was queued. Unchecked subtraction keeps the test right across a
                            // TickCount wrap, e.g. timeoutmax = int.MaxValue - 10 and DNow =
                            // int.MinValue + 5 give 16, which is above 0.
                            int timeoutmax = iPlayer.ZU000000283 + _server.ZU000000034.receiverMngr.PingPongTimeOut.MaxPongTimeoutMs;
                            if (unchecked(DNow - timeoutmax) > 0)
                            {
                                // Once tagged, the player is passed over by _Z_Update, by
                                // _Z_SSendBytes and by every delivery branch of
                                // _Z_ConstructPacketFromData; deletionTime is set ZU000000552 plus
                                // 300 ms after DNow.
                                iPlayer.ZU000000098.isTagForLobbyRemoval = true;
                                iPlayer.ZU000000098.deletionTime = DNow + _server.serverSettings.ZU000000552 + 300;

                                // A separate MessageState is built here so the shared _message is
                                // left untouched; the message manager receives the player's UID
                                // and name.
                                MessageState msgCDC = new MessageState();
                                msgCDC.ZU000000262 = MessageType.SYSDATA;
                                msgCDC.ZU000000270 = 171; //request kicked out...
                                msgCDC.ZU000000284.playerUid = iPlayer.ZU000000098.ZU000000180;
                                msgCDC.ZU000000284.playerName = iPlayer.ZU000000098.playerName;
                                _server.MessageMngr.ProcessMessage(msgCDC);

                                if (_server.ZU000000030.ZU000000027)
                                {
                                    _server.ZU000000030.InsertMessage("M|Server| Player tag for lobby disconnection unable to received PONG in timely manner | Player = " + iPlayer.ZU000000098.ZU000000180.ToString() + ":" + iPlayer.ZU000000098.playerName);
                                }
                            }

                        }
                        else
                        {
                            //check if time to send 'ping request' to client...and modify state for receiving 'PING/PONG'...
                            if ((uint)unchecked(DNow - iPlayer.ZU000000283) > (uint)_pingtimeout)
                            {
                              
                                // The tick is stamped before queuing, so the PONG timeout above
                                // counts from this moment and not from the actual socket write.
                                iPlayer.ZU000000283 = DNow;
                                // In this class ZU000000593 is only touched under ZU000000592,
                                // both here when the ping is queued and below when an item is
                                // dequeued.
                                lock (iPlayer.ZU000000592)
                                {
                                    if (_server.ZU000000034.receiverMngr.PingPongTimeOut.PiggyBackData != null) //(+) send ping request + piggyback data on pingpong cycle...
                                    {
                                        // Piggyback layout: the 9-byte '[BEGCPIN|' tag, the object
                                        // serialized by the server's formatter, then '|', the
                                        // PiggyBackType name and '|CPINEND]'.
                                        byte[] startTag = Encoding.UTF8.GetBytes("[BEGCPIN|".ToCharArray());
                                        byte[] TagData = null;

                                        using (MemoryStream ms = new MemoryStream())
                                        {
                                            // The piggyback object is serialized into a temporary
                                            // MemoryStream, and ToArray takes a separate copy of
                                            // the bytes.
                                            _server.ZU000000062.ZU000000063.ZU000000367.Serialize(ms, _server.ZU000000034.receiverMngr.PingPongTimeOut.PiggyBackData); //serialize object...
                                            TagData = ms.ToArray();
                                        }

                                        //NOTE: TYPE is mandatory reference for desterilization hence must always specify Type on object passed to SendCustomPingRequestData...
                                        string _ti = _server.ZU000000034.receiverMngr.PingPongTimeOut.PiggyBackType.ToString(); //cast name value...
                                        byte[] _t = System.Text.Encoding.UTF8.GetBytes("|" + _ti + "|" + "CPINEND]");

                                        //construct array casting...
                                        byte[] pngdata = new byte[startTag.Length + TagData.Length + _t.Length];
                                        // The three parts are copied back to back, each offset
                                        // being the sum of the earlier lengths, e.g. a 9-byte
                                        // start tag and 20 serialized bytes place the closing part
                                        // at offset 29.
                                        Buffer.BlockCopy(startTag, 0, pngdata, 0, startTag.Length);
                                        Buffer.BlockCopy(TagData, 0, pngdata, startTag.Length, TagData.Length);
                                        Buffer.BlockCopy(_t, 0, pngdata, startTag.Length + TagData.Length, _t.Length);

                                        // The ping goes to the end of the internal queue, so step
                                        // 3 of this visit sends it only if nothing older is
                                        // waiting; otherwise a later visit does.
                                        iPlayer.ZU000000593.Enqueue(pngdata);
                                    }
                                    else
                                    {
                                        iPlayer.ZU000000593.Enqueue(NetHelper.PING_PACKET); //plain data...
                                    }
                                }

                                iPlayer.ZU000000282 = true; //waiting for PONG signal to reset DNow time (lobby manager)...
                            }
                        }
                    }
                }

                //3. EVLETIX internally collected data (ping/pong for instance)...
                _tempBytes = null;
                lock (iPlayer.ZU000000592)
                {
                    if (iPlayer.ZU000000593.Count > 0)
                    {
                        // Only one queued item is taken per visit; the rest wait for later passes
                        // of the loop.
                        _tempBytes = iPlayer.ZU000000593.Dequeue();
                    }
                }

                if (_tempBytes != null)
                {
                    _Z_SSendBytes(_tempBytes, _tempBytes.Length, 0, iPlayer, false); //do not use overrideMode only synchronous sending allowed...
                    // Every send path in this loop stamps lastPingTime with DNow, which feeds the
                    // IsBeforeTick check at the start of the player's next visit.
                    iPlayer.ZU000000098.lastPingTime = DNow;
                    ZU000000747++;
                    continue;
                }



                //4. finally send collated requests...
                iPlayer._Z_UpdateProcessSendBuffer();
                // After _Z_UpdateProcessSendBuffer, a set ZU000000356 means collated data is
                // ready; only the first ZU000000355 bytes of ZU000000666 are sent.
                if (iPlayer.ZU000000356)
                {
                    _Z_SSendBytes(iPlayer.ZU000000666, iPlayer.ZU000000355, 0, iPlayer, false); //do not use overrideMode only synchronous sending allowed...
                    // Length and flag are cleared whatever _Z_SSendBytes returns, so a failed
                    // collated send is not repeated.
                    iPlayer.ZU000000355 = 0;
                    iPlayer.ZU000000356 = false;
                    iPlayer.ZU000000098.lastPingTime = DNow;
                    ZU000000747++;
                    continue;
                }
                else
                {
                    iPlayer.ZU000000132.ActiveCount = 0;  //reset collated count...
                    iPlayer.ZU000000132.Sequence = 0; //reset collated send buffer size...
                }
                ZU000000747++;   //goto NEXT player...(no additional job for current player...)
            }

            //--clean up and end of list...
            ZU000000747 = 0; //reset sender loop  //clear data at end of loop...
            // Reached only after the whole list was walked; the cursor was just set back to 0, so
            // the next call starts again at the first player.
            return;
        }

        #endregion

        #region PRIMARY COMPLEMENT TO COMMON DATA SENDING...
        /// <summary>
        /// Returns true/false on the result sending of data...
        /// </summary>
        internal bool _Z_SSendBytes(byte[] data, int size, uint playerUID, SLobbyPlayer player, bool forceSync)
        {
            // The player argument takes priority, and the UID lookup is used only when it is null,
            // which is how _Z_ConstructPacketFromData calls this method.
            SLobbyPlayer xplayer = null;
            if (player != null)
            {
                xplayer = player;
            }
            else
            {
                xplayer = _server.ZU000000099.ZU000000450._Z_SGetPlayer(playerUID);
            }

            if (xplayer == null)
            {
                if (_server.ZU000000030.ZU000000027)
                {
                    _server.ZU000000030.InsertMessage("EVLETIX | W | Sending | Skipping player not on list anymore! | Player UID = " + playerUID.ToString());
                }
                return false; // client not on the list anymore???
            }

            // A player tagged for removal is refused even when it is passed in directly rather
            // than looked up.
            if (xplayer.ZU000000098.isTagForLobbyRemoval)
            {
                if (_server.ZU000000030.ZU000000027)
                {
                    _server.ZU000000030.InsertMessage("EVLETIX | W | Sending | Skipping player tagged for lobby removal! | Player UID = " + playerUID.ToString());
                }
                return false; // client tagged for lobby removal
            }

            if (_server.ZU000000030.ZU000000027 && _server.serverSettings.ZU000000091 && (xplayer.ZU000000696 != ""))
            {
                _server.ZU000000030.InsertMessage("EVLETIX| M | SHOW PACKET | Trying to send collated messages... " + xplayer.ZU000000696);
            }

            // forceSync overrides the configured mode; _Z_ConstructPacketFromData sets it for
            // immediate delivery, while _Z_Update passes false and so follows
            // serverSettings.ZU000000116.
            int _sizesended = 0;
            if (_server.serverSettings.ZU000000116 == SenderMode.Synchronous || forceSync)
            {
                try
                {
                    // A blocking Send returns how many bytes the socket accepted, which can be
                    // fewer than size; that case is handled below.
                    _sizesended = xplayer.ZU000000632.ZU000000129.Send(data, 0, size, SocketFlags.None);
                }
                catch
                {
                    if (_server.ZU000000030.ZU000000027) _server.ZU000000030.InsertMessage("E|SERVER| B-SYNCHRONOUS SENDER | FAILED | Player = " + playerUID.ToString() + "| Fails Count = " + xplayer.ZU000000632.SendFailsCount.ToString());
                    // The result of _Z_IsReachPlayerSendFailsLimit is not used on this path; the
                    // call returns false in either case.
                    xplayer.ZU000000632._Z_IsReachPlayerSendFailsLimit();
                    return false;
                }

                if (_server.ZU000000030.ZU000000027)
                {
                    if (_server.serverSettings.ZU000000091)
                    {
                        string _data = "X";
                        _server.ZU000000030.InsertMessage("M|SERVER| " + (forceSync ? "F-" : "N-") + "SYNCHRONOUS SENDED | Size " + _data.Length.ToString() + " | Data = " + _data);
                    }
                    // Statistics are counted only while ZU000000030.ZU000000027 is also set,
                    // because this check sits inside that block; sendBytes adds the requested
                    // size, not the count the socket accepted.
                    if (_server.ZU000000062.ZU000000063.ZU000000500.ZU000000027)  //statistics...
                    {
                        _server.ZU000000062.ZU000000063.ZU000000500.sendCount++;  //sent...
                        _server.ZU000000062.ZU000000063.ZU000000500.sendBytes += size;
                    }
                }

                // Partial write, e.g. size 1000 with 600 accepted: the remaining 400 bytes are
                // copied into _resendb and sent again. If the next Send takes 150, a 250-byte
                // array replaces it, and the loop ends when one Send accepts the whole remainder.
                if ((_sizesended < size)) //not completely sended....
                {

                    if (this._server.ZU000000030.ZU000000027)
                    {
                        this._server.ZU000000030.InsertMessage("W| SENDED BYTES NOT COMPLETED | Bytes length = " + data.Length.ToString() + " | Sended = " + _sizesended.ToString());
                        this._server.ZU000000030.InsertMessage("M| Saving remaining bytes for next send...");
                    }
                    byte[] _resendb = new byte[size - _sizesended];
                    for (int ctr_x = 0; ctr_x < _resendb.Length; ctr_x++) _resendb[ctr_x] = data[_sizesended + ctr_x];


                    int attemptcount = 1;
                    while (true)
                    {
                        _sizesended = 0;
                        try
                        {
                            _sizesended = xplayer.ZU000000632.ZU000000129.Send(_resendb, 0, _resendb.Length, SocketFlags.None);
                        }
                        catch
                        {
                            if (_server.ZU000000030.ZU000000027) _server.ZU000000030.InsertMessage("E|SERVER| B-SYNCHRONOUS SENDER | FAILED | Player = " + playerUID.ToString() + "| Fails Count = " + xplayer.ZU000000632.SendFailsCount.ToString());
                            // An exception leaves _sizesended at 0, so unless
                            // _Z_IsReachPlayerSendFailsLimit returns true, the same remainder is
                            // tried again on the next turn.
                            if (xplayer.ZU000000632._Z_IsReachPlayerSendFailsLimit()) { return false; }
                        }
                        if ((_resendb.Length - _sizesended) == 0) break;  //complete sending bytes...            
                        if (_server.ZU000000030.ZU000000027)
                        {
                            _server.ZU000000030.InsertMessage("E|SERVER| B-SYNCHRONOUS SENDER | Sending remaining bytes | Ctr : " + attemptcount);
                        }
                        byte[] _resend = new byte[_resendb.Length - _sizesended];
                        for (int ctr_x = 0; ctr_x < _resend.Length; ctr_x++) _resend[ctr_x] = _resendb[_sizesended + ctr_x];
                        _resendb = _resend;
                        attemptcount++;
                    }
                }

                // True here means the socket accepted every byte, possibly over several Send
                // calls.
                return true;
            }

            if (_server.serverSettings.ZU000000116 == SenderMode.AsyncIOCP)
            {
                // While IsSending is true, _Z_Update skips this player; a BeginSend that throws
                // clears it again below.
                player.ZU000000632.IsSending = true;
                // The state object carries the player, the buffer and the size to
                // _Z_AsyncSenderCB.
                _Z_SSendAObj so = new _Z_SSendAObj();
                so.ZU000000098 = xplayer;
                so.SendBuffer = data;
                so.ZU000000046 = size;
                try
                {
                    xplayer.ZU000000632.ZU000000129.BeginSend(so.SendBuffer, 0, so.ZU000000046, SocketFlags.None, new AsyncCallback(xplayer.ZU000000632._Z_AsyncSenderCB), so);
                }
                catch
                {
                    player.ZU000000632.IsSending = false;
                    if (_server.ZU000000030.ZU000000027) _server.ZU000000030.InsertMessage("EVLETIX | E | SERVER | B-ASYNC_IOCP SENDER | FAILED | Player = " + playerUID.ToString() + "| Fails Count = " + xplayer.ZU000000632.SendFailsCount.ToString());
                    xplayer.ZU000000632._Z_IsReachPlayerSendFailsLimit();
                    return false;
                }
                // True means only that the asynchronous send was started; its outcome is handled
                // in _Z_AsyncSenderCB.
                return true;
            }

            if (_server.serverSettings.ZU000000116 == SenderMode.AsyncOVERLAPPED)
            {
                player.ZU000000632.IsSending = true;
                bool _withError = false;

                try  //set new send buffer
                {
                    // The player's single SendArgs is reused for every overlapped send, with its
                    // buffer pointed at data for size bytes.
                    player.ZU000000632.SendArgs.SetBuffer(data, 0, size);
                    player.ZU000000632.SendArgs.SendPacketsSendSize = size;

                    //send overlapped...
                    player.ZU000000632.SendArgs.Completed += new EventHandler<SocketAsyncEventArgs>(xplayer.ZU000000632._Z_OnSendOverLappedCompletion);
                    // When SendAsync returns false the operation finished synchronously and
                    // Completed is not raised, so the handler has to be called directly.
                    if (!xplayer.ZU000000632.ZU000000129.SendAsync(player.ZU000000632.SendArgs))
                        xplayer.ZU000000632._Z_OnSendOverLappedCompletion(xplayer.ZU000000632.ZU000000129, player.ZU000000632.SendArgs); // completed at once: handle it now
                }
                catch { _withError = true; }

                if (_withError)
                {
                    // On failure the handler just attached is detached and IsSending is cleared,
                    // so the player can be sent to again on the next _Z_Update visit.
                    player.ZU000000632.SendArgs.Completed -= xplayer.ZU000000632._Z_OnSendOverLappedCompletion;
                    player.ZU000000632.IsSending = false;
                    if (_server.ZU000000030.ZU000000027) _server.ZU000000030.InsertMessage("EVLETIX| E | SERVER | B-ASYNC_OVERLAPPED_IO SENDER | FAILED | Player = " + playerUID.ToString() + "| Fails Count = " + xplayer.ZU000000632.SendFailsCount.ToString());
                    xplayer.ZU000000632._Z_IsReachPlayerSendFailsLimit();
                    return false;
                }

                return true;
            }

            // A SenderMode matching none of the three branches returns true without writing
            // anything.
            return true;
        }

        /// <summary>
        /// This will be reserved for future implementations...
        /// </summary>
        internal bool xx_Z_AnnounceSending()
        {
            return false;
        }


        #endregion

        #region COMPLEMENTS PACKAGING SERIES : SERVER TO ALL



        /// <summary>
        /// This function implements EVLETIX Command Architecture TSDP 
        /// Code: 0x001 | Meaning: Send Raw Bytes Critical Data
        /// NOTE: This function is used to validate sent of initial CIL on reverting of max connection attained and player is reject to join the server...
        /// </summary>   
        internal bool _Z_SendCriticalRawBytesData(BytesDataWriter bytesData, SendFilter sendFilter, uint filterUID,
    uint[] playerUID, bool excludeMode)
        {
            // Same three checks as the public senders: the bytes must not be empty, a filter UID
            // is required whenever the filter is not OnLobby, and a player list is required when
            // excluding.
            if (bytesData.BYTESDATA == null || bytesData.BYTESDATA.Length == 0) //because bytes data cannot be empty
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | B | SenderMngr._Z_ISendBytesData(...) | Cannot send empty bytes!");
                return false;
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | B | SenderMngr._Z_ISendBytesData() | Must specify filterUID if not using SendFilter.OnLobby!");
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | B | SenderMngr._Z_ISendMetaData() | player list should not be null if sending on excludeMode!");
                return false;
            }

            // Uses the shared _bytesWriter, which SendBytesData also fills; each call overwrites
            // all ten copied fields before building the packet.
            _bytesWriter.ZU000000280 = bytesData.BYTESDATA;
            _bytesWriter.SenderUID = bytesData.SenderUID;
            _bytesWriter.Command = bytesData.Command;
            _bytesWriter.Tag = bytesData.Tag;
            _bytesWriter.SendScheme = bytesData.SendScheme;
            _bytesWriter.CompressionType = bytesData.CompressionType;
            _bytesWriter.EncryptionType = bytesData.EncryptionType;
            _bytesWriter.SendFilter = sendFilter;
            _bytesWriter.SendFilterData = filterUID;
            _bytesWriter.ZU000000268 = bytesData.ZU000000268;

            // immediate is always true here, whatever the scheme; an Announce scheme still takes
            // the announcer path in _Z_ConstructPacketFromData.
            return _Z_ConstructPacketFromData(MessageType.CRITICAL,
                _bytesWriter, playerUID, excludeMode, true);
        }

        /// <summary>
        /// Sends the MetaData specified, control is sent to all players unless SendFilter parameter is overriden...
        /// This function implements EVLETIX Command Architecture TSDP 
        /// Code: 0x002 | Meaning: Send MetaData
        /// </summary>
        public bool SendMetaData(MetaDataWriter metaData)
        {
            // Shorthand for every lobby player, with no filter UID and no player list.
            return SendMetaData(metaData, SendFilter.OnLobby, 0, null, false);
        }


        /// <summary>
        /// Sends the MetaData specified, control is sent to all players unless SendFilter parameter is overriden...
        /// This function implements EVLETIX Command Architecture TSDP 
        /// Code: 0x002 | Meaning: Send MetaData
        /// </summary>
        public bool SendMetaData(MetaDataWriter metaData, SendFilter sendFilter, uint filterUID, uint[] playerUID, bool excludeMode)
        {
            // From here _metaWriter is the caller's own object, so the field copies below assign
            // each value to itself, and an Any compression or encryption resolved later is stored
            // on the caller's writer.
            _metaWriter = metaData;
            if ((metaData.ZU000000278 == null) || (metaData.ZU000000278 == ""))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendMetaData() | Cannot send empty metadata!"); }
                return false; //because metadata cannot be empty...
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendMetaData() | Must specify filterUID if not using SendFilter.OnLobby!"); }
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendMetaData(...) | Player list should not be null if sending on excludeMode | Command not initiated");
                return false;
            }
            _metaWriter.ZU000000278 = metaData.ZU000000278;
            _metaWriter.SenderUID = metaData.SenderUID;
            _metaWriter.Command = metaData.Command;
            _metaWriter.Tag = metaData.Tag;
            _metaWriter.SendScheme = metaData.SendScheme;
            _metaWriter.CompressionType = metaData.CompressionType;
            _metaWriter.EncryptionType = metaData.EncryptionType;
            _metaWriter.SendFilter = sendFilter;
            _metaWriter.SendFilterData = filterUID;
            _metaWriter.ZU000000268 = metaData.ZU000000268;

            // immediate is true only for SendScheme.Immediate; any other scheme lets the segments
            // be collated per player and sent by _Z_Update.
            return _Z_ConstructPacketFromData(MessageType.CMETADATA, _metaWriter, playerUID, excludeMode, metaData.SendScheme == SendScheme.Immediate ? true : false);
        }

        /// <summary>
        /// Send TextData to default players (ON_SERVER)...
        /// NOTE : specify additional flags where necessary...
        /// This function implements EVLETIX Command Architecture TSDP 
        /// Code: 0x003 | Meaning: Send TextData
        /// </summary>
        public bool SendTextData(TextDataWriter textData)
        {
            return SendTextData(textData, SendFilter.OnLobby, 0, null, false);
        }

        public bool SendTextData(TextDataWriter textData, uint playerUID)
        {
            // A single UID becomes a one-item target list, so the text reaches only that player,
            // and only if it is found on the server list.
            uint[] _up = new uint[1];
            _up[0] = playerUID;
            return SendTextData(textData, SendFilter.OnLobby, 0, _up, false);
        }

        /// <summary>
        /// Send TextData to specified explicit user defined UIDS...
        /// This function implements EVLETIX Command Architecture TSDP 
        /// Code: 0x003 | Meaning: Send TextData
        /// </summary>
        public bool SendTextData(TextDataWriter textData, SendFilter sendFilter, uint filterUID, uint[] playerUID, bool excludeMode)
        {
            // Null or empty text is rejected here; text made only of spaces passes and is trimmed
            // later in _Z_ConstructPacketFromData.
            if ((textData.TEXTDATA == null) || (textData.TEXTDATA == ""))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendTextData(...) | Empty text data found | Command not initiated"); }
                return false;
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendTextData(...) | Must specify filterUID when using SendFilter other than SendFilter.OnLobby | Command not initiated");
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendTextData(...) | Player list should not be null if sending on excludeMode | Command not initiated");
                return false;
            }

            // Text is carried in ZU000000279, while the byte-based senders fill ZU000000280.
            _textWriter.ZU000000279 = textData.TEXTDATA;
            _textWriter.SenderUID = textData.SenderUID;
            _textWriter.Command = textData.Command;
            _textWriter.Tag = textData.Tag;
            _textWriter.SendScheme = textData.SendScheme;
            _textWriter.CompressionType = textData.CompressionType;
            _textWriter.EncryptionType = textData.EncryptionType;
            _textWriter.SendFilter = sendFilter;
            _textWriter.SendFilterData = filterUID;
            _textWriter.ZU000000268 = textData.ZU000000268;

            return _Z_ConstructPacketFromData(MessageType.TEXTDATA, _textWriter
                , playerUID, excludeMode, textData.SendScheme == SendScheme.Immediate ? true : false);



        }

        public bool SendBytesData(BytesDataWriter bytesData)
        {
            return SendBytesData(bytesData, SendFilter.OnLobby, 0, null, false);
        }

        /// <summary>
        /// Wraps the UID in a one-item target list, in the same way as the UID overload of
        /// SendTextData.
        /// </summary>
        public bool SendBytesData(BytesDataWriter bytesData, uint playerUID)
        {
            uint[] _up = new uint[1];
            _up[0] = playerUID;
            return SendBytesData(bytesData, SendFilter.OnLobby, 0, _up, false);
        }

        public bool SendBytesData(BytesDataWriter bytesData, SendFilter sendFilter, uint filterUID, uint[] playerUID, bool excludeMode)
        {
            if ((bytesData.BYTESDATA == null) || (bytesData.BYTESDATA.Length == 0)) //because bytes data cannot be empty
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendBytesData(...) | Cannot send empty bytes | Command not initiated"); }
                return false;
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendBytesData(...) | Must specify filterUID if not using SendFilter.OnLobby | Command not initiated"); }
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("EVLETIX | W | SenderMngr.SendBytesData(...) | Player list should not be null if sending on excludeMode | Command not initiated");
                return false;
            }

            // Shares _bytesWriter with _Z_SendCriticalRawBytesData; the last call to run sets its
            // fields.
            _bytesWriter.ZU000000280 = bytesData.BYTESDATA;
            _bytesWriter.SenderUID = bytesData.SenderUID;
            _bytesWriter.Command = bytesData.Command;
            _bytesWriter.Tag = bytesData.Tag;
            _bytesWriter.SendScheme = bytesData.SendScheme;
            _bytesWriter.CompressionType = bytesData.CompressionType;
            _bytesWriter.EncryptionType = bytesData.EncryptionType;
            _bytesWriter.SendFilter = sendFilter;
            _bytesWriter.SendFilterData = filterUID;
            _bytesWriter.ZU000000268 = bytesData.ZU000000268;
            return _Z_ConstructPacketFromData(MessageType.BYTESDATA, _bytesWriter
                , playerUID, excludeMode, bytesData.SendScheme == SendScheme.Immediate ? true : false);

        }

        public bool SendObjectData(ObjectDataWriter objectData)
        {
            return SendObjectData(objectData, SendFilter.OnLobby, 0, null, false);
        }



        public bool SendObjectData(ObjectDataWriter objectData, SendFilter sendFilter, uint filterUID, uint[] playerUID, bool excludeMode)
        {
            // Only a null object is rejected here; serialization errors are caught below and also
            // return false.
            if (objectData.OBJECT == null)
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("W| HOST | SendObjectData() | Cannot send null object!"); }
                return false;
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("PPE| SenderMngr.SendObjectData() | Must specify filterUID if not using SendFilter.OnLobby!"); }
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("PPE| SenderMngr.SendObjectData() | player list should not be null if sending on excludeMode!");
                return false;
            }


            try
            {
                // The formatter's stream is flushed, rewound and truncated, so the serialized
                // bytes contain only this object and no bytes from an earlier one.
                ZU000000063.ZU000000369.Flush();
                ZU000000063.ZU000000369.Position = 0;
                ZU000000063.ZU000000369.SetLength(0);
                ZU000000063.ZU000000367.Serialize(ZU000000063.ZU000000369, objectData.OBJECT);
            }
            catch
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("E| SenderMngr.SendObjectData() | An error occured while serializing object message data!"); }
                return false;
            }

            // ToArray copies the stream contents, so later reuse of the shared stream does not
            // change this payload.
            _objectWriter.ZU000000280 = ZU000000063.ZU000000369.ToArray();
            _objectWriter.SenderUID = objectData.SenderUID;
            _objectWriter.Command = objectData.Command;
            _objectWriter.Tag = objectData.Tag;
            _objectWriter.SendScheme = objectData.SendScheme;
            _objectWriter.CompressionType = objectData.CompressionType;
            _objectWriter.EncryptionType = objectData.EncryptionType;
            _objectWriter.SendFilter = sendFilter;
            _objectWriter.SendFilterData = filterUID;
            _objectWriter.ZU000000268 = objectData.ZU000000268;


            return _Z_ConstructPacketFromData(MessageType.OBJDATA, _objectWriter,
                playerUID, excludeMode, objectData.SendScheme == SendScheme.Immediate ? true : false);
        }



        public bool SendVoiceData(VoiceDataWriter voiceData)
        {
            return SendVoiceData(voiceData, SendFilter.OnLobby, 0, null, false);
        }

        public bool SendVoiceData(VoiceDataWriter voiceData, SendFilter sendFilter, uint filterUID, uint[] playerUID, bool excludeMode)
        {
            if ((voiceData.VOICEDATA == null) || (voiceData.VOICEDATA.Length == 0)) //because voice data cannot be empty
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("W| SendVoiceData() | Cannot send empty voice data!"); }
                return false;
            }

            if ((sendFilter != SendFilter.OnLobby) && (filterUID == 0))
            {
                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("PPE| SenderMngr.SendObjectData() | Must specify filterUID if not using SendFilter.OnLobby!"); }
                return false;
            }

            if (excludeMode && (playerUID == null))
            {
                if (_server.ZU000000030.ZU000000027)
                    _server.ZU000000030.InsertMessage("PPE| SenderMngr.SendObjectData() | player list should not be null if sending on excludeMode!");
                return false;
            }

            _voiceWriter.ZU000000280 = voiceData.VOICEDATA;
            _voiceWriter.SenderUID = voiceData.SenderUID;
            _voiceWriter.Command = voiceData.Command;
            _voiceWriter.Tag = voiceData.Tag;
            _voiceWriter.SendScheme = voiceData.SendScheme;
            _voiceWriter.CompressionType = voiceData.CompressionType;
            _voiceWriter.EncryptionType = voiceData.EncryptionType;
            _voiceWriter.SendFilter = sendFilter;
            _voiceWriter.SendFilterData = filterUID;
            _voiceWriter.ZU000000268 = voiceData.ZU000000268;


            // Built as MessageType.VOICEDATA, and immediate follows SendScheme.Immediate as in the
            // other senders.
            return _Z_ConstructPacketFromData(MessageType.VOICEDATA, _voiceWriter, playerUID, excludeMode, voiceData.SendScheme == SendScheme.Immediate ? true : false);
        }


        #endregion


        /// <summary>
        /// Builds one message from the writer and delivers its segments: to the announcer for
        /// Announce, otherwise to every lobby player, to all players but a list, or to a list of
        /// UIDs, each copy sent at once or pushed for collation. Returns true if at least one
        /// player was selected, even if the socket write for it failed.
        /// </summary>
        internal bool _Z_ConstructPacketFromData(MessageType messageType, MetaDataWriter data, uint[] playerUIDs, bool excludeMode, bool immediate)
        {
            if (!_server.isServicing && _server.ZU000000038) { return false; }

            // Announce needs the announcer listener; this is checked before _message or the writer
            // is touched.
            if (data.SendScheme == SendScheme.Announce)  //check if Casting feature is available...
            {
                if (!_server.ZU000000103.IsAnnouncerListenerServicing)
                {
                    if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("EVLETIX | W | Sender manager | Sending Announce message while caster manager is disabled | Command not initiated"); }
                    return false;
                }
            }


            uint packetId = 0;
            int packetCount = 0;
            // Text and critical messages keep packetId and packetCount at 0; other types take the
            // next reference stamp and the formatter's ZU000000370.
            if ((messageType != MessageType.TEXTDATA) && (messageType != MessageType.CRITICAL))
            {
                packetId = ZU000000063.NextReferenceStamp();
                packetCount = ZU000000063.ZU000000370;
            }


            // Any is replaced on the writer itself: a RANDOM_I result above 25 picks GZIP and any
            // other picks LZIP, e.g. 30 gives GZIP and 25 gives LZIP.
            if (data.CompressionType == CompressionType.Any)
            {
                int randomValue = ZCommon.CommonHelper.RANDOM_I(1, 50, 2);
                if (randomValue > 25)
                    data.CompressionType = CompressionType.GZIP;
                else data.CompressionType = CompressionType.LZIP;
            }

            if (data.EncryptionType == EncryptionType.Any)
            {
                // Bands of 20 choose the cipher: below 20 ASE, below 40 RIJNDAEL, below 60 RSA,
                // below 80 SHA512, below 100 TDSE; e.g. 45 gives RSA.
                int randomValue = ZCommon.CommonHelper.RANDOM_I(1, 100, 2);
                if (randomValue < 20)
                    data.EncryptionType = EncryptionType.ASE;
                else if (randomValue < 40)
                    data.EncryptionType = EncryptionType.RIJNDAEL;
                else if (randomValue < 60)
                    data.EncryptionType = EncryptionType.RSA;
                else if (randomValue < 80)
                    data.EncryptionType = EncryptionType.SHA512;
                else if (randomValue < 100)
                    data.EncryptionType = EncryptionType.TDSE;
            }


            // Reset before every build, because a single _message serves all calls of this
            // manager.
            _message.ResetState();
            _message.ZU000000269 = data.SenderUID;
            // UID 0 means the server itself is the sender; a non-zero UID that is not in the
            // player list is labelled 'Unknown'.
            if (_message.ZU000000269 == 0)
            {
                _message.ZU000000272 = _server.ServerName;
            }
            else
            {
                int index = 0;
                if(_server.ZU000000099.ZU000000450.GetPlayerIndex(data.SenderUID, out index))
                    _message.ZU000000272 = _server.ZU000000099.ZU000000450.GetPlayer(index).playerName;
                else _message.ZU000000272 = "Unknown";
            }
            _message.ZU000000262 = messageType;
            _message.ZU000000263 = packetId;
            _message.ZU000000264 = packetCount;
            _message.ZU000000270 = data.Command;
            _message.ZU000000271 = data.Tag;
            // The scheme is kept as an int; the Push calls below pass whether that int equals 1.
            _message.ZU000000267 = (int)data.SendScheme;


            // '[', ']', ':' and '|' in the tag become '?', e.g. 'a|b' becomes 'a?b'; the ping
            // framing built above uses brackets and '|' as delimiters.
            bool hadReservedCharacter = false;
            if (_message.ZU000000271 != null && _message.ZU000000271 != "")
            {
                //send validation...
                hadReservedCharacter = false;
                if (_message.ZU000000271.Contains("["))
                {
                    _message.ZU000000271 = _message.ZU000000271.Replace('[', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000271.Contains("]"))
                {
                    _message.ZU000000271 = _message.ZU000000271.Replace(']', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000271.Contains(":"))
                {
                    _message.ZU000000271 = _message.ZU000000271.Replace(':', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000271.Contains("|"))
                {
                    _message.ZU000000271 = _message.ZU000000271.Replace('|', '?');
                    hadReservedCharacter = true;
                }
                if (_server.ZU000000030.ZU000000027 & hadReservedCharacter) _server.ZU000000030.InsertMessage("EVLETIX| W | ConstructPacketFromData | System replaces reserved character [  ]  :  | from Tag data with ?");
            }

            // Compression travels as SysFlag plus SysValue, the enum value as an int; None leaves
            // the flag false and the value 0.
            if (data.CompressionType == CompressionType.None)
            {
                _message.SysFlag = false;
                _message.SysValue = 0;
            }
            else
            {
                _message.SysFlag = true;
                _message.SysValue = (int)data.CompressionType;
            }

            // Encryption travels in SysFlag2 and ReadSysDataStep in the same way as compression
            // above.
            if (data.EncryptionType == EncryptionType.None)
            {
                _message.SysFlag2 = false;
                _message.ReadSysDataStep = 0;
            }
            else
            {
                _message.SysFlag2 = true;
                _message.ReadSysDataStep = (int)data.EncryptionType;
            }
            _message.ZU000000268 = data.ZU000000268;

            // Only the payload for the given messageType is copied: the string ZU000000278 for
            // CMETADATA, the bytes ZU000000280 for the byte-based types below.
            if (messageType == MessageType.CMETADATA)
            {
                _message.ZU000000278 = data.ZU000000278;
            }
            if (messageType == MessageType.BMETADATA)
            {
                _message.ZU000000280 = data.ZU000000280;
            }
            if (messageType == MessageType.BYTESDATA)
            {
                _message.ZU000000280 = data.ZU000000280;
            }
            if (messageType == MessageType.OBJDATA)
            {
                _message.ZU000000280 = data.ZU000000280;
            }
            if (messageType == MessageType.CRITICAL)
            {
                _message.ZU000000280 = data.ZU000000280;
            }
            if (messageType == MessageType.TEXTDATA)
            {
                hadReservedCharacter = false;
                // Text is trimmed first and then cleared of the same reserved characters as the
                // tag, e.g. ' [hi] ' becomes '?hi?'.
                _message.ZU000000279 = data.ZU000000279.Trim();
                if (_message.ZU000000279.Contains("["))
                {
                    _message.ZU000000279 = _message.ZU000000279.Replace('[', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000279.Contains("]"))
                {
                    _message.ZU000000279 = _message.ZU000000279.Replace(']', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000279.Contains(":"))
                {
                    _message.ZU000000279 = _message.ZU000000279.Replace(':', '?');
                    hadReservedCharacter = true;
                }
                if (_message.ZU000000279.Contains("|"))
                {
                    _message.ZU000000279 = _message.ZU000000279.Replace('|', '?');
                    hadReservedCharacter = true;
                }

                if (_server.ZU000000030.ZU000000027 & hadReservedCharacter) _server.ZU000000030.InsertMessage("W| ConstructPacketFromData | System replaces reserved character [  ]  :  | from TEXTDATA with ?");
            }


           


            // A null segment array ends the call with false, before any player is selected.
            BroadcastPacket[] _bytes = ZU000000063.CreateSegments(_message);
            if (_bytes == null) return false;

            //scheme of sending : Prompt, Default(allows collation), Announce...

            if (data.SendScheme == SendScheme.Announce)
            {
                //implemnetations on announce...
                if (_server.ZU000000103._isServicing && _server.ZU000000103.ZU000000006)
                {
                    // Each segment's Data goes to the announcer; Announce returns true even when
                    // the announcer is not servicing and nothing was sent.
                    for (int ctr = 0; ctr < _bytes.Length; ctr++)
                    {
                        _server.ZU000000103.SendBytesToAnnouncer(_bytes[ctr].Data);
                        //this function process casting and also message echoser...
                    }
                }
                else
                {
                    if (_server.ZU000000030.ZU000000027) _server.ZU000000030.InsertMessage("W| Sender manager | Sending Announce message while caster listner manager is not servicing or announcing!");
                }
                return true;
            }

            //------------
            SLobbyPlayer iPlayer_S = null;
            bool _Sended_S;
            int iSlimit_S = 0;
            bool _isOnfilter;
            string filterDataX = null;


            // No list: every ready, untagged player with a sender that passes the filter receives
            // the packet.
            if (playerUIDs == null)
            {
                _Sended_S = false;
                iSlimit_S = _server.ZU000000099.ZU000000450.ZU000000318;
                for (int ctr_d = 0; ctr_d < iSlimit_S; ctr_d++) //slimit
                {
                    // An exception while reading a slot skips only that slot, and the loop goes on
                    // with the next index.
                    try
                    {
                        iPlayer_S = _server.ZU000000099.ZU000000450.ZU000000319[ctr_d];
                        if (iPlayer_S == null || iPlayer_S.ZU000000098 == null || iPlayer_S.ZU000000632 == null || !iPlayer_S.ZU000000098.isReadyForLobbying 
                            || iPlayer_S.ZU000000098.isTagForLobbyRemoval) continue; //this registration process should commence to complete...
                    }
                    catch { continue; /*just continue... because could be due to refreshin condition at this ti*/}

                    //check the sendFilter for current player...
                    if (data.SendFilter == SendFilter.OnGame)
                    {
                        // OnGame, OnSession and OnZone compare SendFilterData with the player's
                        // ZU000000067, ZU000000179 or ZU000000303; OnLobby skips the comparison.
                        if (data.SendFilterData != iPlayer_S.ZU000000098.ZU000000067) continue;
                    }
                    else if (data.SendFilter == SendFilter.OnSession)
                    {
                        if (data.SendFilterData != iPlayer_S.ZU000000098.ZU000000179) continue;
                    }
                    else if (data.SendFilter == SendFilter.OnZone)
                    {
                        if (data.SendFilterData != iPlayer_S.ZU000000098.ZU000000303) continue;
                    }
                    // DataUid and DataText are set for each recipient after the segments were
                    // created by CreateSegments.
                    _message.DataUid = iPlayer_S.ZU000000098.ZU000000180;
                    _message.DataText = iPlayer_S.ZU000000098.playerName;
                    if (immediate) //override collated state...
                    {
                        for (int ctr_g = 0; ctr_g < _bytes.Length; ctr_g++)
                        {
                            // Immediate delivery force-sends each segment synchronously, looked up
                            // by UID, and marks it Flagged; the result of each send is not
                            // checked.
                            _Z_SSendBytes(_bytes[ctr_g].Data, _bytes[ctr_g].Data.Length, iPlayer_S.ZU000000098.ZU000000180, null, true);
                            _bytes[ctr_g].Flagged = true;
                        }
                    }
                    else
                    {
                        // Otherwise the whole segment array goes into the player's ZU000000132
                        // collation buffer, which _Z_Update later turns into one collated send.
                        iPlayer_S.ZU000000132.Push((_message.ZU000000267 == 1 ? true : false), _bytes);
                    }







                    _Sended_S = true;
                }
                return _Sended_S;
            }

            // Exclude mode: everyone on the server list except the UIDs in playerUIDs, subject to
            // the same send filter.
            if ((playerUIDs != null) & (excludeMode))
            {
                bool _NOT_OnFilter;
                _Sended_S = false;
                iSlimit_S = _server.ZU000000099.ZU000000450.ZU000000318;
                uint _NOT_PUID;
                for (int ctr_d = 0; ctr_d < iSlimit_S; ctr_d++) //slimit
                {
                    try
                    {
                        iPlayer_S = _server.ZU000000099.ZU000000450.ZU000000319[ctr_d];
                        if (iPlayer_S == null || iPlayer_S.ZU000000098 == null || !iPlayer_S.ZU000000098.isReadyForLobbying || iPlayer_S.ZU000000098.isTagForLobbyRemoval) continue; //this registration process should commence to complete...
                    }
                    catch { continue; /*just continue... because could be due to refreshin condition at this ti*/}

                    _NOT_OnFilter = false;

                    _NOT_PUID = iPlayer_S.ZU000000098.ZU000000180;
                    // Linear search of the exclusion list for each player, so the cost grows with
                    // the number of players times the number of listed UIDs.
                    for (int ctr_x = 0; ctr_x < playerUIDs.Length; ctr_x++)
                    {
                        if (_NOT_PUID == playerUIDs[ctr_x]) { _NOT_OnFilter = true; break; }
                    }
                    if (_NOT_OnFilter) continue;




                    // Unlike the no-list branch, a filter mismatch here is logged together with
                    // the values that were compared.
                    _isOnfilter = true;
                    if (data.SendFilter == SendFilter.OnGame)
                    {
                        if (!(iPlayer_S.ZU000000098.ZU000000067 == data.SendFilterData))
                        {
                            _isOnfilter = false;
                            if (_server.ZU000000030.ZU000000027) filterDataX = " | OnGame-FilterUID = " + data.SendFilterData.ToString() + " Player-GameUID = " + iPlayer_S.ZU000000098.ZU000000067.ToString();
                        }
                    }
                    else if (data.SendFilter == SendFilter.OnSession)
                    {
                        if (!(iPlayer_S.ZU000000098.ZU000000179 == data.SendFilterData))
                        {
                            _isOnfilter = false;
                            if (_server.ZU000000030.ZU000000027) filterDataX = " | OnSession-FilterUID = " + data.SendFilterData.ToString() + " Player-SessionUID = " + iPlayer_S.ZU000000098.ZU000000179.ToString();
                        }
                    }
                    else if (data.SendFilter == SendFilter.OnZone)
                    {
                        if (!(iPlayer_S.ZU000000098.ZU000000303 == data.SendFilterData))
                        {
                            _isOnfilter = false;
                            if (_server.ZU000000030.ZU000000027) filterDataX = " | OnZone-FilterUID = " + data.SendFilterData.ToString() + " Player-ZoneUID = " + iPlayer_S.ZU000000098.ZU000000303.ToString();
                        }
                    }

                    if (!_isOnfilter)
                    {
                        if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("M| Sending | Selected player mismatch on send filter | PUID =" + iPlayer_S.ZU000000098.ZU000000180.ToString() + filterDataX); }//insert message at the end...
                        continue;
                    }

                    _message.DataUid = iPlayer_S.ZU000000098.ZU000000180;
                    _message.DataText = iPlayer_S.ZU000000098.playerName;
                    if (immediate) //override collated state...
                    {
                        for (int ctr_g = 0; ctr_g < _bytes.Length; ctr_g++)
                        {
                            _Z_SSendBytes(_bytes[ctr_g].Data, _bytes[ctr_g].Data.Length, iPlayer_S.ZU000000098.ZU000000180, null, true);
                            _bytes[ctr_g].Flagged = true;
                        }

                    }
                    else
                    {
                        iPlayer_S.ZU000000132.Push((_message.ZU000000267 == 1 ? true : false), _bytes);
                    }
                    _Sended_S = true;
                }
                return _Sended_S;
            }

            // Target list: the server list is scanned once for each listed UID; this branch checks
            // removal tagging but not isReadyForLobbying.
            if (playerUIDs != null && !(excludeMode))
            {
                bool _NOT_ontheList;
                _Sended_S = false;
                iSlimit_S = _server.ZU000000099.ZU000000450.ZU000000318;
                for (int ctr_e = 0; ctr_e < playerUIDs.Length; ctr_e++)
                {
                    uint _FUID = playerUIDs[ctr_e];
                    _NOT_ontheList = false;
                    for (int ctr_d = 0; ctr_d < iSlimit_S; ctr_d++) //slimit
                    {
                        try
                        {
                            iPlayer_S = _server.ZU000000099.ZU000000450.ZU000000319[ctr_d];
                        }
                        catch { continue; }

                        if (iPlayer_S == null || iPlayer_S.ZU000000098 == null || iPlayer_S.ZU000000098.isTagForLobbyRemoval) continue;

                        // A matching UID ends the scan whether or not it passes the filter; on a
                        // mismatch the player is logged and nothing is sent.
                        if (_FUID == iPlayer_S.ZU000000098.ZU000000180)
                        {

                            _isOnfilter = true;
                            if (data.SendFilter == SendFilter.OnGame)
                            {
                                if (!(iPlayer_S.ZU000000098.ZU000000067 == data.SendFilterData))
                                {
                                    _isOnfilter = false;
                                    if (_server.ZU000000030.ZU000000027) filterDataX = " | OnGame-FilterUID = " + data.SendFilterData.ToString() + " Player-GameUID = " + iPlayer_S.ZU000000098.ZU000000067.ToString();
                                }
                            }
                            else if (data.SendFilter == SendFilter.OnSession)
                            {
                                if (!(iPlayer_S.ZU000000098.ZU000000179 == data.SendFilterData))
                                {
                                    _isOnfilter = false;
                                    if (_server.ZU000000030.ZU000000027) filterDataX = " | OnSession-FilterUID = " + data.SendFilterData.ToString() + " Player-SessionUID = " + iPlayer_S.ZU000000098.ZU000000179.ToString();
                                }
                            }
                            else if (data.SendFilter == SendFilter.OnZone)
                            {
                                if (!(iPlayer_S.ZU000000098.ZU000000303 == data.SendFilterData))
                                {
                                    _isOnfilter = false;
                                    if (_server.ZU000000030.ZU000000027) filterDataX = " | OnZone-FilterUID = " + data.SendFilterData.ToString() + " Player-ZoneUID = " + iPlayer_S.ZU000000098.ZU000000303.ToString();
                                }
                            }

                            if (!_isOnfilter)
                            {
                                if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("M| Sending | Selected player mismatch on send filter | Player UID = " + playerUIDs[ctr_e].ToString() + filterDataX); }
                                break;
                            }

                            _NOT_ontheList = true;
                            _message.DataUid = iPlayer_S.ZU000000098.ZU000000180;
                            _message.DataText = iPlayer_S.ZU000000098.playerName;
                            _Sended_S = true;
                            if (immediate)
                            {
                                for (int ctr_g = 0; ctr_g < _bytes.Length; ctr_g++)
                                {
                                    _Z_SSendBytes(_bytes[ctr_g].Data, _bytes[ctr_g].Data.Length, iPlayer_S.ZU000000098.ZU000000180, null, true);
                                    _bytes[ctr_g].Flagged = true;
                                }
                            }
                            else
                            {
                                iPlayer_S.ZU000000132.Push((_message.ZU000000267 == 1 ? true : false), _bytes);
                            }
                            break; //break the loop
                        }
                    }
                    // Logged both when the UID is missing and when it failed the filter, because
                    // the flag is set only after the filter passes.
                    if (!_NOT_ontheList)
                    {
                        if (_server.ZU000000030.ZU000000027) { _server.ZU000000030.InsertMessage("M| Sending message | Selected players not found! | Player UID = " + playerUIDs[ctr_e].ToString()); }
                    }
                }
                // True if any listed UID received the packet; a UID listed twice is delivered to
                // twice.
                return _Sended_S;
            }
            return false;
        }








        /// <summary>
        /// Shared by every send: it builds the segments, supplies reference stamps, holds the
        /// stream and serializer used by SendObjectData, and holds the statistics returned by
        /// TableStatus.
        /// </summary>
        internal PacketFormatter ZU000000063; //packet construction...


        internal SenderMode ZU000000116;

        /// <summary>
        /// Reused by each _Z_ConstructPacketFromData call and set to null by _Z_CleanUp.
        /// </summary>
        private MessageState _message; //constructed message data

        /// <summary>
        /// One scratch writer per payload kind; the public senders copy caller fields into these,
        /// except SendMetaData, which replaces _metaWriter with the caller's writer.
        /// </summary>
        private MetaDataWriter _textWriter;
        private MetaDataWriter _metaWriter;
        private MetaDataWriter _bytesWriter;
        private MetaDataWriter _objectWriter;
        private MetaDataWriter _spareWriter;
        private MetaDataWriter _voiceWriter;

        /// <summary>
        /// Returns the current table collation status an count for sending side on server...
        /// </summary>
        public SenderStatus TableStatus { get { return ZU000000063.ZU000000500; } }

    }
}
