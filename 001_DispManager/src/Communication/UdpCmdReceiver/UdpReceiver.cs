using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DispManager.Components.ShiftPlanning;

namespace DispManager.Communication.UdpCmdReceiver
{
    /// <summary>
    /// Receives UDP command packets on a background thread, passes them to Parser, and raises
    /// CmdReceived for each packet it parses.
    /// </summary>
    class UdpReceiver
    {
        #region construction and desctruction

        public UdpReceiver()
        {
            // sets all the default values
            TxPort      = 7710;
            RxPort      = 7720;
            // By default it listens only on loopback, so packets from other hosts are not received
            // until LocalIP is changed.
            LocalIP     = IPAddress.Parse("127.0.0.1");
        }

        #endregion

        #region public properties

        /// <summary>
        /// Sets the used port to which the received commands is send to.
        /// Needed for the UdpClient. The Port is only used to directly send the data,
        /// the receiving port has nothing to do with this.
        /// </summary>
        public int TxPort { get; set; }

        /// <summary>
        /// Sets the inbound port, the port on which the UdpReceiver expects to receive the
        /// command messages.
        /// </summary>
        public int RxPort { get; set; }

        /// <summary>
        /// Local IP on which the udp receiver will listen.
        /// </summary>
        public IPAddress LocalIP { get; set; }

        /// <summary>
        /// Sets or gets the parser which translates bytes into corresponding commands.
        /// </summary>
        public IUdpRxCmdParser Parser
        {
            get { return this._parser; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Parser");
                }
                // The parser cannot be swapped while the receive thread is running, because that
                // thread reads Parser without locking.
                if (this._doReceiveThread != null && this._doReceiveThread.IsAlive)
                {
                    throw new InvalidOperationException("Parser");
                }
                this._parser = value;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Stops receiving data via UdpClient.
        /// </summary>
        public void Stop()
        {
            if (this._doReceiveThread != null)
            {
                this._abortEvent.Set();
                this._doReceiveThread.Join();
                this._doReceiveThread = null;
            }
        }

        /// <summary>
        /// Start receiving commands via UdpClient, the commands are interpreted with the
        /// set parser.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Parser ist null</exception>
        public void Start()
        {
            if (Parser == null)
            { throw new ArgumentNullException("Parser"); }
            // Stop runs first so that at most one receive thread exists. Reset then clears any
            // abort signal left over before the new thread starts.
            Stop();
            _abortEvent.Reset();
            _doReceiveThread = new Thread(DoReceiveThread);
            _doReceiveThread.IsBackground = true;
            _doReceiveThread.Start();
        }
        #endregion

        #region Events
		
		/// <summary>
		/// Wird ausgelöst sobald ein Fehler <see cref="DoReceiveThread"/> beim Empfangen von Daten
		/// passiert.
		/// </summary>
        public event EventHandler<GenericValueEventArgs<string>> Error;

		/// <summary>
		/// Löst das <see cref="Error"/>-Ereignis aus
		/// </summary>
		/// <param name="args">EventArgs für das Error-Ereignis</param>
        protected virtual void OnError(GenericValueEventArgs<string> args)
        {
            EventHandler<GenericValueEventArgs<string>> tempEvent = Error;
            if (tempEvent != null)
            {
                // fire event
                tempEvent(this, args);
            }
        }

        public event EventHandler<UdpRxCmdEventArgs> CmdReceived;
        private void OnCmdReceived(UdpRxCmdEventArgs e)
        {
            EventHandler<UdpRxCmdEventArgs> handler = this.CmdReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region private methods

        private void DoReceiveThread()
        {
            IPEndPoint listenIP = new IPEndPoint(this.LocalIP, this.RxPort);
            try
            {
                using (UdpClient udpClient = new UdpClient(listenIP))
                {
                    IPEndPoint rxEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    while (true)
                    {
                        // The abort flag is polled every 500 ms, so Stop can wait up to about half
                        // a second, and received packets are handled with up to that much delay.
                        if (this._abortEvent.WaitOne(500))
                        { break; }
                        while (udpClient.Available > 0)
                        {
                            byte[] rxBytes = udpClient.Receive(ref rxEndPoint);
                            TraceBytes(rxBytes);
                            HandleReceivedBytes(rxBytes);
                        }
                    }
                }
            }
            catch(SocketException e)
            {
                string exceptionString = "UdpReceiver could not be started!" + "\n" + e;
                OnError(new GenericValueEventArgs<string>(exceptionString));
            }
        }

        private void HandleReceivedBytes(byte[] rxBytes)
        {
            if (Parser.Parse(rxBytes))
            {
                // CmdReceived is raised on the receive thread, so UI subscribers have to marshal
                // to the UI thread themselves.
                this.OnCmdReceived(this.Parser.RxCmd);
            }
        }

        private void TraceBytes(byte[] rxBytes)
        {
            string traceBuffer = "UdpReceiver Received: ";
            foreach (byte item in rxBytes)
            {
                traceBuffer += String.Format(" 0x{0:x2}", item);
            }
        }

        #endregion

        #region private member fields

        private Thread _doReceiveThread;
        private AutoResetEvent _abortEvent = new AutoResetEvent(false);
        private IUdpRxCmdParser _parser;

        #endregion
    }
}
