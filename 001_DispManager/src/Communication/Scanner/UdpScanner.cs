using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace DispManager.Communication.Scanner
{
	/// <summary>
	/// Sendet unidirektionale UDP-Anforderungspakete via Broadcast, Multicast.
	/// Alle Antwortpakete werden ausgewertet.
	/// Liegen die Antwortserver in einem anderen Subnetz als der Scanner funktioniert der
	/// Scanner i.d.R nicht.
	/// 
	/// </summary>
	class UdpScanner
	{
		#region Construction and Destruction

		/// <summary>
		/// Erstellt ein UdpScannerobjekt.
		/// </summary>
		/// <param name="rxPort">Der Empfangsport für Antwortdaten</param>
		/// <param name="txPort">Der Zu verwendende Anforderungsport.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">rxPort oder txPort ist kleiner oder gleich null</exception>
		public UdpScanner(int rxPort, int txPort)
		{
			// Zero and negative ports are rejected, but values above 65535 are not checked here;
			// the socket fails on them later.
			if ((rxPort <= 0) || (txPort <= 0))
			{ throw new ArgumentOutOfRangeException(); }

			// Init der Defaultwerte
			RequestRetry = 3;
			// The default is 3 attempts with a 2000 ms wait each, so an interface can take about 6
			// seconds.
			RequestWait = 2000;

			_rxPort = rxPort; // Empfangsport
			_txPort = txPort; // Anfordungsport
		}

		#endregion

		#region Properties

		/// <summary>
		/// Die Anzahl der Anforderungsversuche für einen Adressbereich
		/// </summary>
		public int RequestRetry
		{
			get
			{
				// Nicht Synchron: value Type
				return _requestRetry;
			}
			set
			{
				if (value <= 0)
				{ throw new ArgumentOutOfRangeException("Retry"); }

				// These settings are read by the request thread without locking, so they are
				// locked against change while it is running.
				if ((_doRequestThread != null)
					 && _doRequestThread.IsAlive)
				{ throw new InvalidOperationException("Retry"); }

				// Nicht Synchron: Intern nicht verwendet,
				// wird nur beim Programmstart gesetzt
				_requestRetry = value;
			}
		}

		/// <summary>
		/// Wartezeit nachdem ein Datenwert gesendet wird
		/// </summary>
		public int RequestWait
		{
			get
			{
				// Nicht Synchron: value Type
				return _requestWait;
			}
			set
			{
				if (value < 0)
				{ throw new ArgumentOutOfRangeException("RequestWait"); }

				if ((_doRequestThread != null)
					 && _doRequestThread.IsAlive)
				{ throw new InvalidOperationException("RequestWait"); }

				// Nicht Synchron: Intern nicht verwendet,
				// wird nur beim Programmstart gesetzt
				_requestWait = value;
			}
		}

		/// <summary>
		/// enthält den zu sendenden Broadcast-Request.
		/// </summary>
		public byte[] BroadcastRequest
		{
			get
			{
				// Nicht Synchron
				// => bei Kommunikation ist bereits der Request erzeugt
				return _broadcastRequest;
			}
			set
			{
				if (value == null)
				{ throw new ArgumentNullException("BroadcastRequest"); }

				if ((_doRequestThread != null)
					 && _doRequestThread.IsAlive)
				{ throw new InvalidOperationException("BroadcastRequest"); }

				_broadcastRequest = value;
			}
		}

		/// <summary>
		/// Parser für empfangene Antwortdaten.
		/// </summary>
		public IUdpResponseParser ResponseParser
		{
			get
			{
				// Nicht Synchron => da nur im Konstruktor gesetzt
				return _responseParser;
			}
			set
			{
				if (value == null)
				{ throw new ArgumentNullException("ResponseParser"); }

				if ((_doRequestThread != null)
					 && _doRequestThread.IsAlive)
				{ throw new InvalidOperationException("ResponseParser"); }

				_responseParser = value;
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Wird ausgelöst sobald eine gültige Antwort empfangen wurde.
		/// </summary>
		public event EventHandler<UdpResponseEventArgs> Response;

		private void OnResponse(UdpResponseEventArgs e)
		{
			EventHandler<UdpResponseEventArgs> handler = Response;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Wird ausgelöst sobald der Scanvorgang abgeschlossen ist.
		/// </summary>
		public event EventHandler<UdpScanFinishedEventArgs> ScanFinished;

		private void OnRequestDevFinished(UdpScanFinishedEventArgs e)
		{
			EventHandler<UdpScanFinishedEventArgs> handler = ScanFinished;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Stoppt den Scanvorgang.
		/// </summary>
		public void StopRequest()
		{
			if (_doRequestThread != null)
			{
				_abortEvent.Set();
				_doRequestThread.Join();
				_doRequestThread = null;
			}
		}

		/// <summary>
		/// Startet den Scanvorgang.
		/// </summary>
		/// <exception cref="ArgumentNullException">BroadcastRequest oder ResponseParser
		/// sind null.</exception>
		public void StartRequest()
		{
			if (BroadcastRequest == null)
			{ throw new ArgumentNullException("BroadcastRequest"); }

			if (ResponseParser == null)
			{ throw new ArgumentNullException("ResponseParser"); }

			// Any running scan is stopped and joined first, so only one request thread uses the
			// rxPort binding at a time.
			StopRequest();
			_abortEvent.Reset();
			_doRequestThread = new Thread(DoRequestThread);
			_doRequestThread.IsBackground = true;
			_doRequestThread.Start();
		}

		#endregion


		#region private member fields

		private int _rxPort = 0; // Empfangsport für gültige Antwort.
		private int _txPort = 0;

		// synchronisierter Zugriff: write only Anwendung
		private int _requestRetry = 0;
		private int _requestWait = 0;

		// synchronisierter Zugriff: write only Anwendung
		private byte[] _broadcastRequest = new byte[0];
		// synchronisierter Zugriff: write nur  Anwendung
		private IUdpResponseParser _responseParser = null;

		// synchronisierter Zugriff: Lesend und schreibend auf Anwendungs-
		// und RequestThread
		private Thread _doRequestThread;

		// Synchronisierter Zugriff: write only Anwendung
		private AutoResetEvent _abortEvent = new AutoResetEvent(false);

		#endregion

		#region Private Methods

		private void DoRequestThread()
		{
			UdpScanFinishedEventArgs finishedArgs = new UdpScanFinishedEventArgs(UdpScanResult.Success);

			// Alle Netzwerkinterfaces holen
			foreach (NetworkInterface networkInterface in
				NetworkInterface.GetAllNetworkInterfaces())
			{
				// Scanner wurde vorzeitig abgebrochen
				if (_abortEvent.WaitOne(0)) return;

				// Einzelnen Interfaces deren IP Adressbereiche abrufen
				if (networkInterface.OperationalStatus != OperationalStatus.Up)
				{ continue; }
					
				foreach (UnicastIPAddressInformation ip in
					 networkInterface.GetIPProperties().UnicastAddresses)
				{

					// Scanner wurde vorzeitig abgebrochen
					if (_abortEvent.WaitOne(0)) return;

					// IP-V4 gefunden:
					if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						try
						{
							// Fehlerbehafteter Verbindungsversuch stoppt alle Verbindungsversuche
							// raus aus der Schleife
							if (!DoRequest(ip.Address))
							{
								return;
							}

							// Interface erfolgreich abgefragt, weiter mit dem nächsten
							break;
						}
                        catch (SocketException e)
						{						
							// Fehlermeldung bis Scanvorgang abgeschlossen ist zurückhalten
							finishedArgs.Result = UdpScanResult.Error;
							string str = string.Format("IP {0}\r\nError {1}\r\n{2}\r\n",
								 ip.Address.ToString(),
								 e.ErrorCode,
								 e.Message);
							// Errors are collected and reported only once, in ScanFinished, with
							// Result set to Error.
							finishedArgs.ErrMessage.Add(str);
						}
					}
				}
			}

			// Scanvorgang abgeschlossen
			OnRequestDevFinished(finishedArgs);
		}

		private bool DoRequest(IPAddress localIp)
		{
			// local copies sicherstellung
			int retryCount = 0;
			// The request is copied locally because the property could change between retries.
			byte[] request = this.BroadcastRequest;

			// Binding to localIp sends the broadcast out of that interface. It fails with a
			// SocketException if rxPort is already in use.
			using (UdpClient _udpClient = new UdpClient(new IPEndPoint(localIp, _rxPort)))
			{
				IPEndPoint txEndPnt = new IPEndPoint(IPAddress.Broadcast, _txPort);
				IPEndPoint rxEndPnt = new IPEndPoint(IPAddress.Any, 0);

				// repeat as long data can be send
				while (retryCount < this.RequestRetry)
				{
					// Wurde abgebrochen
					if (_abortEvent.WaitOne(0))
					{ return false; }

					// Anforderungsversuch von neuem starten
					retryCount++;

					// Versuch an für die local IP auszuführendes Netzbereich zu senden
					_udpClient.Send(request, request.Length, txEndPnt);

					// warte die gewünschte Wartezeit ab
					Thread.Sleep(RequestWait);

					// Received all data at once
					while ((_udpClient.Available > 0))
					{
						// Auf empfangen warten
						byte[] rxBytes = _udpClient.Receive(ref rxEndPnt);

						// Antwort auswerten
						this.HandleResponse(rxBytes);
					}
				}
				return true;
			}
		}

		private void HandleResponse(byte[] rxBytes)
		{
			if (ResponseParser.Parse(rxBytes))
			{
				// Response is raised on the request thread and not on the UI thread.
				OnResponse(ResponseParser.Response);            
			}
		}
		#endregion
	}
}
