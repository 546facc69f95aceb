using System;
using System.Net.Sockets;
using System.Threading;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core {
	//	////////////////////////////////////////////////////////////////////////
	///	<summary>
	///	CLASS INTERN SAcceptorMngr
	///	
	///	Lobby manager is to handle incomming connection then manage new-client
	///	devices to be process within server, the manager class will create
	///	new class and then will insert some related arrtibutes and method of 
	///	main application host. The main host will uses this class to listening
	///	credentials request from the client lobby, and then to process
	///	and to inform to the main-application user to be decided.
	///	</summary>
	//	////////////////////////////////////////////////////////////////////////
	public sealed class SAcceptorMngr {
		#region Zone-0 | external members | stackups variables
		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// ZU$: Members
		/// 
		/// Creating another pre-formatted arrays of variables that to be
		/// pass through other object must be initialize with previous
		/// constants references.
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		private EVLETIX.Net.Core.LobbyServer					lobby;
		internal System.Net.Sockets.TcpListener				ZU000000531;
		internal EVLETIX.Net.Core.SocketQueue					ZU000000520;
		internal System.Threading.Thread					ZU000000526;
		internal System.Net.Sockets.SocketAsyncEventArgs	ZU000000522;

		internal EVLETIX.Net.Enum.SAcceptorMode				ZU000000523;


		private bool		isAccepting;
		private bool		hasFailed;
		private bool		isFailing;
		private int			maxFails;
		private int			failCount;
		private int			maxPending;
		#endregion


		#region Zone-1 | external overloading methods
		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// Z-CONSTRUCTOR: SAcceptorMngr(host)
		/// 
		/// Initialize and assign lobby current static members to this
		/// local object collection.
		/// By supplying overload lobby current static members then this
		/// object called can have whole of current instance aspect.
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal SAcceptorMngr(LobbyServer host) {
			lobby = host;
			ZU000000520 = new EVLETIX.Net.Core.SocketQueue(lobby.serverSettings.ZU000000521);
			ZU000000522 = new System.Net.Sockets.SocketAsyncEventArgs();

			SetDefaultSettings();
			ResetAcceptorState();
		}

		internal void SetDefaultSettings() {
			ZU000000523 = EVLETIX.Net.Enum.SAcceptorMode.AsyncOVERLAPPED;
			maxFails = 10;
			maxPending = 10;
		}


		internal void ResetAcceptorState() {
			ZU000000526 = null;

			isAccepting = false;
			hasFailed = false;
			isFailing = false;
			failCount = 1;
		}
        #endregion


		#region Zone-2 | external internal methods
		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Remove(no parameters)
		/// 
		/// Clear all objects within the acceptor manager collections.
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal void Dispose() {
			if (ZU000000531 != null) {
				try {
					ZU000000531.Stop();
				} catch {
					if (lobby.ZU000000030.ZU000000027) {
						lobby.ZU000000030.InsertMessage("E|SERVER| AcceptorMngr.StopAccepting() | An error has occured while stoping and closing the (TCP)listener!");
					}
				}
				ZU000000531 = null;
			}
			if (StopAccepting()) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("M| Acceptor Manager | Successfully disposed, shutdown and terminated. ");
				}
			}

			if (ZU000000526 != null) {
				ZU000000526.Join(1000);	// listener stopped above: the acceptor thread's loop ends (Thread.Abort is not supported on .NET 10)
				ZU000000526 = null;
			}

			if (ZU000000520 != null) {
				ZU000000520.Dispose();
				ZU000000520 = null;
			}

		}
		#endregion


		#region Zone-3 | external sequence methods

	
		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Asynchronous Overlapped Acceptor Device
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal bool StartOverlappedAccept() {
			if (!IsAcceptorReady(true)) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed to Start Asynchronous OVERLAPPED Acceptor | Cannot start listening, Acceptor device not ready!");
				}
				return false;
			}

			hasFailed = false;

			if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("ECHO| Starting Asynchronous OVERLAPPED Acceptor...");

			byte[] zBuffer = new byte[lobby.serverSettings.ZU000000076 * 4];

			try {
				ZU000000522.SetBuffer(null, 0, 0);
				ZU000000522.Completed -= new EventHandler<SocketAsyncEventArgs>(OnOverlappedAcceptCompleted);
				ZU000000522.Completed += new EventHandler<SocketAsyncEventArgs>(OnOverlappedAcceptCompleted);

				if (!ZU000000531.Server.AcceptAsync(ZU000000522)) OnOverlappedAcceptCompleted(ZU000000531, ZU000000522);	// completed at once: handle it now
			} catch {
				hasFailed = true;
			}

			//	//////////////////////////////////////////////////////////////
			//	Z-SECTION | Fail then respond
			if (hasFailed) {
				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed to Start Asynchronous OVERLAPPED Acceptor | Fails count = " + failCount.ToString());

				if (CheckMaxFails()) return false;
				StartOverlappedAccept();
				return false;
			} else return true;
		}//	Zs$: StartOverlappedAccept
		

		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Asynchronous-Accept Overlapped-IO-Callback
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal void OnOverlappedAcceptCompleted(object sender, SocketAsyncEventArgs e) {
			// Overlapped failled
			if (e.SocketError != SocketError.Success) {
				e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnOverlappedAcceptCompleted);

				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed on Asynchronous-OVERLAPPED-Listener | Fails count = " + failCount.ToString());
					lobby.ZU000000030.InsertMessage("E| An error occured on Asynchronous-OVERLAPPED-Listerner | " + e.SocketError.ToString());
				}
				if (CheckMaxFails()) return;

				StartOverlappedAccept();
			} else {
				//	Requsted/Pedding connection on lobby services
				Socket zSocket = e.AcceptSocket;
				e.AcceptSocket = null;

				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("M| AcceptorMngr | INCOMMING CLIENT CONNECTION DETECTED |" + zSocket.RemoteEndPoint.ToString());
				ZU000000520.Push(zSocket);

				e.Completed -= new EventHandler<SocketAsyncEventArgs>(OnOverlappedAcceptCompleted);
				StartOverlappedAccept();
				isFailing = false;
			}
		}




		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Asynchronous IOCP Acceptor Device
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal bool AsyncHostListener() {
			if (!IsAcceptorReady(true)) {
				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed to Start Asynchronous IOCP Acceptor | Cannot start listening, Acceptor device not ready!");
				return false;
			}

			hasFailed = false;

			if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("ECHO| Asynchronous IOCP acceptor started...");
			try {
				ZU000000531.BeginAcceptSocket(new AsyncCallback(AsyncHostListenerCB), null);
			} catch {
				hasFailed = true;
			}

			//	//////////////////////////////////////////////////////////////
			//	Z-SECTION | Fail then respond
			if (hasFailed) {
				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed to Start Asynchronous IOCP Acceptor | Fails count = " + failCount.ToString());

				if (CheckMaxFails()) return false;
				AsyncHostListener();
				return false;
			} else return true;
		}//	Zs$:AsyncHostListener



		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Asynchronous-Accept IOCP-Callback
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal void AsyncHostListenerCB(IAsyncResult ceresult) {
			Socket	zSocket		= null;
			bool	zFailed		= false;

			try {
				zSocket = ZU000000531.EndAcceptSocket(ceresult);
			} catch {
				zFailed = true;
			}

			if (!zFailed && !IsAcceptorReady(true)) {
				zFailed = true;
			} else if (zFailed) {
				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr | Failed on AsyncHostListenerCB() | Fails count = " + failCount.ToString());

				if (CheckMaxFails()) {
					return;
				}

				AsyncHostListener();
			} else {
				//	Requsted/Pedding connection on lobby services
				AsyncHostListener();
				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("M| AcceptorMngr | INCOMMING CLIENT CONNECTION DETECTED |" + zSocket.RemoteEndPoint.ToString());
				ZU000000520.Push(zSocket);
				isFailing = false;
			}
		}

		




		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// INTERNAL METHOD: Synchronous bare_socket Acceptor Device
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal void ThreadHostListener() {
			//	Z-SECTION-BEGIN: SYNCHRONOUS-ACCEPTING
			while (IsAcceptorReady(true)) {
				Socket zSocket = null;
				hasFailed = false;

				if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("ECHO| Thread acceptor starting to accept new connection...");

				try {
					zSocket = ZU000000531.AcceptSocket();
				} catch {
					hasFailed = true;
				}

				//	//////////////////////////////////////////////////////
				//	Z-SECTION | Incoming connection
				if (hasFailed) {
					if (lobby.ZU000000030.ZU000000027) {
						lobby.ZU000000030.InsertMessage("HOST | Failed on AcceptorMngr.ThreadHostListener() | Continues fail count = " + failCount.ToString());
					}
					if (CheckMaxFails()) {
						break;
					}
				} else {
					if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("M| AcceptorMngr | INCOMMING CLIENT CONNECTION DETECTED |" + zSocket.RemoteEndPoint.ToString());
					ZU000000520.Push(zSocket);
					isFailing = false;
				}
			}//	Z-SECTION-END
			return;	// the thread ends here (was ZU000000526.Abort(), not supported on .NET 10)
		}//	Zs$ -> ThreadHostListener
		#endregion



		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// Z-METHOD: IsAcceptorReady(Argument) BOOL
		/// 
		/// This PRIVATE method use ti observer wua this class acceptor mngr
		/// and any sub-method preparedly to work.
		/// Also use this method as a proper function if there is anotation
		/// whether the acceptor deviec not ready to use.
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		internal bool IsAcceptorReady(bool zRequested) {
			if (zRequested && !isAccepting) return false;
			if (lobby.ZU000000038) return false;
			if (ZU000000531 == null) return false;
			return true;

		}//	Zs$ -> IsAcceptorReady(Argument) BOOL




		#region Zone-4 | internal individual sub_methods( zone checker)
		//	//////////////////////////////////////////////////////////////////
		/// <summary>
		/// Z-METHOD: CheckMaxFails() BOOL
		/// 
		/// Use by this method any called method, to determine whether the
		/// system is continue to retry of receiving connection
		/// or not, as results of failure in last connection.
		/// 
		/// Use MaxFails property
		/// 
		/// </summary>
		//	//////////////////////////////////////////////////////////////////
		private bool CheckMaxFails() {
			if (maxFails == 0) return false;

			if (isFailing) {
				failCount++;
			} else {
				failCount = 1;
			}

			isFailing = true;

			//	Verify if continues fail has reach
			//	The maximum value of fail
			if (failCount > maxFails) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("W| AcceptorMngr | System stop accepting connection, reaches maximum continues acceptor fails...");
					lobby.ZU000000030.InsertMessage("W| AcceptorMngr | System sended ZNE.SSysCommand.ERR_REQUEST_TO_ENDHOSTING_ONMAX_ACCEPT_FAIL");
				}

				MessageState csysCommand = new MessageState();
				csysCommand.ZU000000262 = EVLETIX.Net.Enum.MessageType.SYSDATA;
				csysCommand.ZU000000270 = 161;

				lobby.ZU000000064.ZU000000135.ProcessMessage(csysCommand);

				//	Invoke StopAcceptner() method
				StopAccepting();

				return true;
			}//	ZS: ./end MAXIMUM CHECKING
			else return false;
		}//	Zs$:CheckMaxFails() | EndSUBMETHOD
		#endregion



		//	////////////////////////////////////////////////////////////////////////
		//	ACCEPTOR IMPLEMENTATION
		//	The implementation of acceptor class will works under controlled by
		//	wrsp. Main program will invoke needed properties and methods
		//	for listening clients connection request, and the process of
		//	coordinat and initialize the socket-connections will works
		//	automatically unders wrsp's requested properties settings.
		//	////////////////////////////////////////////////////////////////////////
		public int PortUsed() {
			return lobby.serverSettings.ZU000000532;
		}





		/// AcceptorMngr.IsAccepting | ReadOnlyProperty 
		public bool IsAccepting {
			get {
				return isAccepting;
			}
		}




		/// <summary>
		/// Method: StartAccepting | ./AcceptorMngr[method.StartAccepting]
		/// 
		/// SSIGN| Public Method for 'IN'
		/// via | AcceptorMngr.StartAccepting()
		/// 
		/// Summary:
		/// Starts the listener with the given maximum of pending connections
		/// and launches the acceptor of the configured mode.
		/// 
		/// Returns
		/// true when accepting has started or was already running,
		/// false when it could not be started.
		/// </summary>
		public bool StartAccepting(int maxPendingConnection) {
			this.maxPending	= maxPendingConnection;
			//	Z-SECTION-BEGIN:
			if (!lobby.isServicing || lobby.ZU000000038) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("E|SERVER|AcceptorMngr.StartAccepting()| Invoking StartAccepting() while server lobby service not yet started!");
				}
				return false;
			} else if (isAccepting) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("W|SERVER|AcceptorMngr| Invoking StartAccepting() while Acceptor manager is already accepting!");
				}
				return true;
			} else {
				bool		useThisSocket		= false;
				isAccepting	= true;

				try {
					ZU000000531.Start(maxPending);
				} catch {
					if (lobby.ZU000000030.ZU000000027) {
						lobby.ZU000000030.InsertMessage("E| HOST | AcceptorMngr.StartAccepting() | Unable to start acceptor implementation!");
						lobby.ZU000000030.InsertMessage("W| HOST | Shutting down Acceptor manager devices.");
					}
					StopAccepting();
					isAccepting = false;
					return false;
				}
				//	Z-SECTION|(3): Start Acceptor (thread or asynchrone and overlapped)
				//	Z-SECTION-BEGIN:
				if (ZU000000523 == EVLETIX.Net.Enum.SAcceptorMode.SyncThread) {
					try {
						ZU000000526					= new System.Threading.Thread(new System.Threading.ThreadStart(ThreadHostListener));
						ZU000000526.Priority		= System.Threading.ThreadPriority.Lowest;
						ZU000000526.Start();
					} catch {
						useThisSocket				= true;
						isAccepting				= false;
					} //end catch
				} else if (ZU000000523 == EVLETIX.Net.Enum.SAcceptorMode.AsyncIOCP) {
					if (!AsyncHostListener()) {
						useThisSocket = true;
						isAccepting = false;
					}
				} else if (ZU000000523 == EVLETIX.Net.Enum.SAcceptorMode.AsyncOVERLAPPED) {
					if (!StartOverlappedAccept()) {
						useThisSocket = true;
						isAccepting = false;
					}
				}//	Z-SECTION-END,. ./end


				//	//////////////////////////////////////////////////////
				//	Zs: Acceptor Manager nothing acceptor thread found
				if (useThisSocket) {
					if (lobby.ZU000000030.ZU000000027) {
						lobby.ZU000000030.InsertMessage("E| HOST | AcceptorMngr.StartAccepting() | Unable to start acceptor implementation!");
						lobby.ZU000000030.InsertMessage("W| HOST | Shutting down Acceptor manager devices.");
					}

					//	Z-ACT|IMPL: Invoke StopAccepting();
					this.StopAccepting();

					return false;
				} else {
					if (lobby.ZU000000030.ZU000000027) {
						lobby.ZU000000030.InsertMessage("M| AcceptorMngr.StartAccepting() | Successfully starting to accept client connection for lobbying...");
					}
					return true;
				}
			}//	Z-SECTION-END
		}//	Zm$StartAccepting




		/// <summary>
		/// Method: StopAccepting | ./AcceptorMngr[method.StopAccepting]
		/// 
		/// SIGNAL| PUBLIC Method for 'IN'
		/// via | AcceptorMngr.StopAccepting()
		/// 
		/// Summary:
		/// This method it self will stop and terminate current
		/// tcpchannel thread, and cancel it socketan that listening
		/// for incomming connection. Use this method for preparing
		/// server to close. Also it is possible to reactivate
		/// new look accepting after reset.
		/// 
		/// Returns
		/// true when everything was stopped without error,
		/// false when the manager was not accepting or an error occured.
		/// </summary>
		public bool StopAccepting() {
			bool	noerror = true;

			//	Z-VAL: Current Acceptor flag
			if (!isAccepting) {
				if (lobby.ZU000000030.ZU000000027) {
					lobby.ZU000000030.InsertMessage("W| AcceptorMngr.StopAccepting() | Invoking AcceptorMngr.StopAccepting() while Acceptor manager is not yet accepting!");
				}
				noerror = false;
			}//	Z-SECTION|hack: Because sometime this method also use for resetting internal socket
			isAccepting = false;


			//	Z-SECTION-BEGIN:
			//	Z-VAL: Who is generated thread
			if (ZU000000523 == EVLETIX.Net.Enum.SAcceptorMode.SyncThread) {
				if (ZU000000526 != null) {
					try {
						if (ZU000000531 != null) ZU000000531.Stop();	// unblocks AcceptSocket so the thread's loop ends (was Thread.Abort, not supported on .NET 10)
					} catch {
						if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr.StopAccepting() | An error has occured while stoping and closing listener's thread!");
						noerror = false;
					}
				}
			}


			//	//////////////////////////////////////////////////////
			//	Z-SECTION|(1): Handles SystemSocket
			if (ZU000000531 != null) {
				try {
					ZU000000531.Stop();
				} catch {
					if (lobby.ZU000000030.ZU000000027) lobby.ZU000000030.InsertMessage("W| AcceptorMngr.StopAccepting() | Unable to stop and close listener device!");
					noerror = false;
				}
			}
			//	Z-SECTION,. ../end.

			System.Threading.Thread.Sleep(20);
			ResetAcceptorState();
			if (lobby.ZU000000030.ZU000000027 && noerror) lobby.ZU000000030.InsertMessage("M| AcceptorMngr.StopAccepting() | Successfully stop acceptor manager for listening new connection.");
			return noerror;
		}//	Zm$StopAccepting



		#region ZONE0: Properties


		/// <summary>
		/// INTERNAL Property: MaxFail
		/// 
		/// which This PUBLIC property will set or get the maximum
		/// of socket acceptor manager fails.
		/// </summary>
		public int MaxFails {
			get {
				return maxFails;
			}
			set {
				maxFails = value;
			}
		}
		#endregion




	}//	Zm.000000311
}//	Evletix
