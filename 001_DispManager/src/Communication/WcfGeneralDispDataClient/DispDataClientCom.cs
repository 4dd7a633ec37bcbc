/*
 * Adapts a display-data service proxy to the byte-stream channel interface used by the
 * communication layer. The constructor subscribes to the proxy's Closed, Received and Eot events,
 * which are passed on as this channel's ClosedByRemoteStation, RxData and Eot events. Connect
 * enters a session using the ClientInfo and size limit set beforehand, normally by
 * DispDataServiceConnectionInit.Init. TransmitAsync runs an allocate-then-write sequence on the
 * proxy in the background and reports failures through Eot. Received bytes collect in a locked
 * list until Read or ClearReadBuffer empties it.
 */
using System;
using System.Collections.Generic;
using DispManager.Communication.WcfGeneralDispDataClient;

namespace DispManager.Communication.WcfGeneralDispDataClient
{
    /// <summary>
    /// Implements the IComChannel interface
    /// </summary>
    internal class DispDataClientCom : IReleasableComChannel, IComChannel, IDispDataServiceConnection
    {
        #region fields
        /// <summary>
        /// One proxy serves the channel for its whole life: every connection, write and release
        /// goes through it, and its events are wired once in the constructor.
        /// </summary>
        private DispDataServiceProxy _proxy = new DispDataServiceProxy();
        /// <summary>
        /// Received bytes in arrival order, touched only under _syncRxData so appends from
        /// HandleProxyDataReceived and the drain in Read never interleave.
        /// </summary>
        private List<byte> _rxData = new List<byte>();
        private Object _syncRxData = new object();
        /// <summary>
        /// Defaults to 65536 bytes, the smallest value the property setter accepts.
        /// </summary>
        private long _maxReceivedMessageSize = 64 * 1024;
        private IAsyncResult _arWriteAsync;

        private DispDataService.DataContract.ClientDispInfo _clientInfo;
        /// <summary>
        /// True from the start of WriteAsync until its completion callback runs; Connect also
        /// resets it to false.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Holds the proxy's error text from the last failed Connect; a successful Connect leaves
        /// it unchanged.
        /// </summary>
        private string _connectError = "";
        #endregion

        #region ctor
        public DispDataClientCom()
		{
            _proxy.Closed += this.HandleProxyClosed;
            _proxy.Received += this.HandleProxyDataReceived;
            _proxy.Eot += this.HandleProxyEot;
        } 
        #endregion

        #region Properties
        /// <summary>
        /// The name of this client. This name is appended to the generated client id.
        /// </summary>
        public string ClientName
        {
            get { return _proxy.ClientName; }
            set { _proxy.ClientName = value; }
        }

        /// <summary>
        /// Host Name of the server
        /// </summary>
        public string HostName
        {
            get { return _proxy.HostName; }
            set { _proxy.HostName = value; }
        }

        /// <summary>
        /// Port of server.
        /// </summary>
        public int Port
        {
            get { return _proxy.Port; }
            set { _proxy.Port = value; }
        }

        public DispDataService.DataContract.ClientDispInfo ClientInfo
        {
            get { return _clientInfo; }
            set { _clientInfo = value; }
        }

        public TimeSpan BindingInactivityTout
        {
            get { return _proxy.BindingInactivityTout; }
            set { _proxy.BindingInactivityTout = value; }
        }

        /// <summary>
        /// Max package size in bytes.
        /// Must be greater or equal to 64KB.
        /// </summary>
        public long MaxReceivedMessageSize
        {
            get { return _maxReceivedMessageSize; }
            set
            {
                // Example: 65535 throws, while 65536 and above are stored; the value reaches the
                // proxy only when Connect runs.
                if (value < 64 * 1024)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _maxReceivedMessageSize = value;
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Does nothing when no session is entered; otherwise asks the proxy to release the
        /// display.
        /// </summary>
        public void Release()
        {
            if (!_proxy.IsSessionEntered)
            {
                return;
            }

            _proxy.ReleaseDisplay();
        }
        #endregion

        #region IComChannel.Members

        public bool IsConnected
        {
            get
            {
                return _proxy.IsSessionEntered;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
        }


        public string Description
        {
            get
            {
                // ClientInfo must be set, as Init does, or reading this property throws
                // NullReferenceException.
                return string.Format("Server: {0}:{1} - Display: {2}:{3}",
                    HostName, Port, ClientInfo.IpAdr, ClientInfo.Port);
            }
        }

        public string ConnectError
        {
            get { return _connectError; }
        }

        /// <summary>
        /// Returns false without touching ConnectError when a session already exists. Otherwise the
        /// size limit is copied to the proxy before EnterSession, and on failure the proxy's Error
        /// text is kept for ConnectError.
        /// </summary>
        public bool Connect()
        {
            if (_proxy.IsSessionEntered)
            {
                return false;
            }

            _isBusy = false;
            _proxy.MaxReceivedMessageSize = MaxReceivedMessageSize;
            bool retVal = _proxy.EnterSession(ClientInfo);

            if (!retVal)
            {
                _connectError = _proxy.Error;
            }

            return retVal;
        }

        public void Disconnect()
        {
            if (!_proxy.IsSessionEntered)
            {
                return;
            }

            _proxy.ExitSession();
        }

        public void TransmitAsync(Byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset < 0");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count < 0");
            }
            if (offset + count > buffer.Length)
            {
                throw new ArgumentException("offset + count > buffer.Length");
            }

            // The caller buffer is sent as is only when offset is zero and count equals its length.
            // Otherwise the count bytes are copied out.
            Byte[] arr = buffer;
            if (offset > 0 || count < buffer.Length)
            {
                // Example: with a length of 10, offset 2 and count 5, indices 2 to 6 are copied
                // into a new 5-byte array; with offset 0 and count 10, the caller's array itself
                // goes to the background write.
                arr = new Byte[count];
                Array.Copy(buffer, offset, arr, 0, count);
            }
            this.WriteAsync(arr);
        }

        public byte[] Read()
        {
            // Returns every byte buffered since the last Read or clear and empties the buffer; the
            // array is empty when nothing has arrived.
            return this.ReadRxData();
        }

        public event EventHandler<ComChannelEotResultEventArgs> Eot;

        /// <summary>
        /// Called both by HandleProxyEot and by the WriteAsync completion callback for failed
        /// writes, so handlers may run on the callback thread.
        /// </summary>
        protected virtual void OnEot(ComChannelEotResultEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (this.Eot != null)
            {
                this.Eot(this, e);
            }
        }

        public event EventHandler<EventArgs> RxData;

        /// <summary>
        /// Carries no data; subscribers call Read to fetch the bytes.
        /// </summary>
        protected virtual void OnRxData()
        {

            if (this.RxData != null)
            {
                this.RxData(this, EventArgs.Empty);
            }
        }

        public event EventHandler<ComChannelClosedEventArgs> ClosedByRemoteStation;

        private void OnClosedByRemoteStation(ComChannelClosedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (this.ClosedByRemoteStation != null)
            {
                this.ClosedByRemoteStation(this, e);
            }
        }

        public void ClearReadBuffer()
        {
            this.ClearRxData();
        }
        #endregion

        #region eventhandler
        /// <summary>
        /// Translates the proxy's EotResult into the channel's argument type, copying its success
        /// flag and error text.
        /// </summary>
        private void HandleProxyEot(object sender, EotEventArgs e)
        {
            var res = e.Result;
            var args = new ComChannelEotResultEventArgs(res.Result, res.Error);
            this.OnEot(args);
        }

        private void HandleProxyDataReceived(object sender, ReceiveEventArgs e)
        {
            // The bytes are buffered before notifying, so a handler that calls Read already sees
            // them.
            this.AddRxData(e.Buffer);
            this.OnRxData();
        }

        private void HandleProxyClosed(object sender, EventArgs e)
        {
            // Always reports the close as caused by the remote station.
            var args = new ComChannelClosedEventArgs(true);
            this.OnClosedByRemoteStation(args);
        }
        #endregion

        #region internal
        /// <summary>
        /// Asynchron Ausgabe
        /// </summary>
        /// <param name="buffer"></param>
        private void WriteAsync(Byte[] buffer)
        {
            // Set before the background call starts, so IsBusy reads true as soon as TransmitAsync
            // returns.
            this._isBusy = true;
            Func<Byte[], string> fnc = this.WriteToProxy;
            // BeginInvoke on the delegate runs WriteToProxy on a thread-pool thread; the lambda is
            // its completion callback.
            this._arWriteAsync = fnc.BeginInvoke(buffer,
                (ar) =>
                    {
                        try
                        {
                            _isBusy = false;
                            // EndInvoke returns WriteToProxy's error text or rethrows whatever it
                            // threw, which the catch turns into a failed Eot. An empty string
                            // means success and raises nothing here.
                            var error = fnc.EndInvoke(ar);
                            if (error != "")
                            {
                                var args = new ComChannelEotResultEventArgs(false, error);
                                this.OnEot(args);
                            }
                        }
                        catch (Exception err)
                        {
                           var args = new ComChannelEotResultEventArgs(false, err.Message);
                            this.OnEot(args);
                        }
                     }, null);
        }

        /// <summary>
        /// Every write first allocates the display and then writes, returning the text of the first
        /// failing step; an empty string means both steps passed. Allocation results other than the
        /// three checked fall through to the write.
        /// </summary>
        private string WriteToProxy(Byte[] buffer)
        {
            string error = "";

            if (!this._proxy.IsSessionEntered)
            {
                error = "Not connected!";
                return error;
            }

            AllocDispResult resAlloc = this._proxy.AllocateDisplay();

            if (resAlloc == AllocDispResult.communicationErr)
            {
                error = _proxy.Error;
                return error;
            }

            if (resAlloc == AllocDispResult.busy)
            {
                error = "Display currently not available";
                return error;
            }

            if (resAlloc == AllocDispResult.connectionFailed)
            {
                error = "Connection to display failed.";
                return error;
            }

            WriteResult resWrte = this._proxy.Write(buffer);

            if (resWrte == WriteResult.communicationErr)
            {
                error = _proxy.Error;
                return error;
            }

            if (resWrte == WriteResult.notAllocatedErr)
            {
                error = "Display not allocated.";
                return error;
            }

            return error;
        }

        #region RxData
        private void AddRxData(Byte[] buffer)
        {
            // A copy of the buffer is appended under the lock; ReceiveEventArgs guarantees the
            // buffer is not null.
            lock (this._syncRxData)
            {
                Byte[] arr = new Byte[buffer.Length];
                Array.Copy(buffer, arr, buffer.Length);
                this._rxData.AddRange(arr);
            }
        }

        private void ClearRxData()
        {
            lock (this._syncRxData)
            {
                this._rxData.Clear();
            }
        }

        private Byte[] ReadRxData()
        {
            lock (this._syncRxData)
            {
                // Copying and clearing inside one lock means bytes added meanwhile land in either
                // this result or the next, never lost or duplicated.
                Byte[] retVal = this._rxData.ToArray();
                this._rxData.Clear();
                return retVal;
            }
        } 
        #endregion
        #endregion
    }
}
