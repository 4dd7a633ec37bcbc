using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DispManager.Communication
{
	internal class SerialCom : IDisposable, IComChannel
	{
		//=========================================================================
		//  Public members
		//=========================================================================

		// Constructor
		public SerialCom()
		{
			// The defaults are set before the first Connect, and the receive handler is hooked up
			// once for the life of the object.
			_comPort = new SerialPort();
			SetComPortDefaults();
			// The receive buffer is only allocated in Connect, so a change here takes effect on
			// the next Connect.
			ReadBuffSize = 1024;
			_comPort.DataReceived += new SerialDataReceivedEventHandler(HandleDataReceived);
		}

		// <PortName>
		public string PortName
		{
			get
			{
				return _comPort.PortName;
			}
			set
			{
				_comPort.PortName = value;
			}
		}

		// <BaudRate>
		public int BaudRate
		{
			get
			{
				return _comPort.BaudRate;
			}
			set
			{
				_comPort.BaudRate = value;
			}
		}
		
		// <Parity>
		public Parity Parity
		{
			get
			{
				return _comPort.Parity;
			}
			set
			{
				_comPort.Parity = value;
			}
		}

		// <DataBits>
		public int DataBits
		{
			get
			{
				return _comPort.DataBits;
			}
			set
			{
				_comPort.DataBits = value;
			}
		}

		// <StopBits>
		public StopBits StopBits
		{
			get
			{
				return _comPort.StopBits;
			}
			set
			{
				_comPort.StopBits = value;
			}
		}

		// <Handshake>
		public Handshake Handshake
		{
			get
			{
				return _comPort.Handshake;
			}
			set
			{
				_comPort.Handshake = value;
			}
		}

		// <RtsEnable>
		public bool RtsEnable
		{
			get
			{
				return _comPort.RtsEnable;
			}
			set
			{
				_comPort.RtsEnable = value;
			}
		}

		// <ReadTimeout>
		public int ReadTimeout
		{
			get
			{
				return _comPort.ReadTimeout;
			}
			set
			{
				_comPort.ReadTimeout = value;
			}
		}

		// <WriteTimeout>
		public int WriteTimeout
		{
			get
			{
				return _comPort.WriteTimeout;
			}
			set
			{
				_comPort.WriteTimeout = value;
			}
		}

		// <ReadBuffSize>
		public int ReadBuffSize
		{
			get
			{
				return _readBuffSize;
			}
			set
			{
				// Zero is rejected because the buffer must have room for at least one byte per
				// read.
				if(value < 1)
				{
					throw new ArgumentOutOfRangeException("ReadBuffSize");
				}

				_readBuffSize = value;
			}
		}

		// IDisposable
		public void Dispose()
		{
			Dispose(true);
		}

		void Dispose(bool disposing)
		{
			// _disposed is only set when an open port is closed, so calling Close on a closed port
			// does nothing and leaves the flag false.
			if(!_disposed)
			{
				if(disposing)
				{
					// Release managed resources
					if(_comPort != null && _comPort.IsOpen)
					{
						_comPort.Close();
						_disposed = true;
					}
				}
			}
		}

		// COM port closed
		public void Close()
		{
			Dispose(true);
		}

		// COM port connected
		public bool IsConnected
		{
			get
			{
				return _comPort.IsOpen;
			}
		}

		// Connect to port
		public bool Connect()
		{
			// Connect clears the disposed flag so that the same object can be opened again after
			// Disconnect.
			_disposed = false;

			// A new array is allocated on every connect, so a changed ReadBuffSize applies from
			// here on.
			_rxBuffer = new byte[ReadBuffSize];

			ClearRxData();

			// NB When Connect() fails, Connect() forces M/I to Offline mode. For that reason
			// we reset <_connectError> on successful connect.
			try
			{
				_comPort.Open();
                // The error text is only cleared on success; after a failure it holds the
                // exception message of the last attempt.
                _connectError = "";                                     // Reset error
                return true;                                            // Success
			}
			catch(UnauthorizedAccessException exc)
			{
				_connectError = exc.Message;
				return false;
			}
			catch(System.IO.IOException exc)
			{
				_connectError = exc.Message;
				return false;
			}
			catch(System.InvalidOperationException exc)
			{
				_connectError = exc.Message;
				return false;
			}
		}

		// Disconnect from port
		// Implements IComChannel
		public void Disconnect()
		{
			Close();
		}

		// Transmit data asynchronously.
		public void TransmitAsync(byte[] buffer, int offset, int count)
		{
			if(buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			if(offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset < 0");
			}
			
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException("count < 0");
			}

			if((offset + count) > buffer.Length)
			{
				throw new ArgumentException("offset + count > buffer.Length");
			}

			// When the port is closed, the failure is reported through the Eot event rather than
			// by an exception, and nothing is written.
			if(!IsConnected)
			{
				// COM channel is closed by remote computer.
				ComChannelEotResultEventArgs args = new ComChannelEotResultEventArgs(false, "Not Connected");
				OnEot(args);
				return;
			}
		
			if(_arWriteAsync != null)
			{
				// We wait for the previous asynchronous transmit to end.
				// NB This should never happen since M/I does not allow new commands to be
				// posted before the previous have completed.
				_arWriteAsync.AsyncWaitHandle.WaitOne();
			}

			WriteAsync(buffer, offset, count);
		}

		// Busy flag
		public bool IsBusy
		{
			get
			{
				return _isBusy;
			}
		}

		// Description
		public string Description
		{
			get
			{
				string descr = "";
				
				// Build description string
				descr = PortName;
				
				// Return result
				return descr;
			}
		}

		// Connect Error
		public string ConnectError
		{
			get
			{
				return _connectError;
			}
		}

		// End-of-transmission event
		public event EventHandler<ComChannelEotResultEventArgs> Eot;

		// Receive data event
		public event EventHandler<EventArgs> RxData;

		// Closed by remote computer event
		public event EventHandler<ComChannelClosedEventArgs> ClosedByRemoteStation;

		// Read received data.
		public Byte[] Read()
		{
			return ReadRxData();
		}

		// Clear read buffer
		public void ClearReadBuffer()
		{
			ClearRxData();
		}

		// Discard buffers
		public void DiscardBuffers()
		{
			_comPort.DiscardInBuffer();
			_comPort.DiscardOutBuffer();
		}

		#region Async send

		// Delegate used to execute method asynchronously (Write byte buffer to COM-port asynch.)
		private delegate void AsyncWriteCaller(byte[] buffer, int offset, int count);

		// Invokes the Write method of comPort asynchronously.
		private void WriteAsync(byte[] buffer, int offset, int count)
		{
			// Set busy flag
			_isBusy = true;

			// Create a new instance of the 'AsyncWriteCaller' delegate, to hold the COM-port
			// write method.
			AsyncWriteCaller caller = new AsyncWriteCaller(_comPort.Write);

			// Call BeginInvoke asynchronously; WriteAsyncDone will be called when finished
            _arWriteAsync = caller.BeginInvoke(buffer, offset, count, 
				new AsyncCallback(WriteAsyncDone), caller);
		}

		// Executed by the callback only if BeginInvoke was called with a callback provided.
		private void WriteAsyncDone(IAsyncResult ar)
		{
			// Retrieve the delegate.
			AsyncWriteCaller caller = (AsyncWriteCaller)ar.AsyncState;
			
			try
			{
				ComChannelEotResultEventArgs args;

				try
				{
					// Clear busy flag
					_isBusy = false;

					// Call EndInvoke to retrieve results.
					caller.EndInvoke(ar);

					// Send Success result with the EOT event
					args = new ComChannelEotResultEventArgs(true, "");
				}
				catch(Exception exc)
				{
					// Send done with the EOT event
					args = new ComChannelEotResultEventArgs(false, exc.Message);
				}

				// Fire EOT event
				OnEot(args);
			}
			catch(Exception exc)
			{
				throw exc;
			}
		}
		#endregion


		//=========================================================================
        //  Member data
        //=========================================================================

		// COM data receive event handler
		private void HandleDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			int bytesRead = -1;

			try
			{
				// The loop reads until the driver buffer is empty; each pass may return fewer
				// bytes than _rxBuffer holds.
				while(_comPort.BytesToRead != 0)
				{
					// Do an explicit read, there may be more bytes to read.
					bytesRead = _comPort.Read(_rxBuffer, 0, _rxBuffer.Length);
					AddRxData(_rxBuffer, bytesRead);
				}

				// Signal the main thread
				OnRxData();
			}
			catch(TimeoutException)
			{
				// Sometimes this timeout occurs even if BytesToRead == 0
			}
			catch(Exception)
			{
				// The port was closed or removed while reading; nothing may escape the event thread.
			}
		}

		// (Re)set COM port properties to default values
		private void SetComPortDefaults()
		{
			Parity = Parity.None;
			DataBits = 8;
			StopBits = StopBits.One;
			Handshake = Handshake.None;
			RtsEnable = true;
			// -1 is SerialPort.InfiniteTimeout: reads and writes wait with no time limit.
			ReadTimeout = -1;
			WriteTimeout = -1;
		}

		// Add buffer to _rxData
		private void AddRxData(byte[] buffer, int count)
		{
			// The lock is needed because the receive thread adds data while the caller's thread
			// reads or clears it.
			lock(_syncRxData)
			{
				// Create an array from the buffer
				byte[] rxData = new byte[count];
				
				// Copy buffer to rxBytes
				Array.Copy(buffer, rxData, count);

				// Convert array to a byte List
				_rxData.AddRange(rxData);
			}
		}

		// Clear _rxData
		private void ClearRxData()
		{
			lock(_syncRxData)
			{
				_rxData.Clear();
			}
		}

		// Read _rxData
		private byte[] ReadRxData()
		{
			// Read takes the data and empties the buffer under one lock, so no received bytes are
			// lost or returned twice.
			lock(_syncRxData)
			{
				// Convert List to an array
				byte[] rxData = _rxData.ToArray();

				// Clear buffer
				_rxData.Clear();

				// Return data
				return rxData;
			}
		}

		// Fire EOT event
		private void OnEot(ComChannelEotResultEventArgs e)
		{
			if(e == null)
			{
				throw new ArgumentNullException("e");
			}

			// The handler is copied first so that a subscriber removed on another thread cannot
			// make the call hit null.
			EventHandler<ComChannelEotResultEventArgs> handler = Eot;
			if(handler != null)
			{
				handler(this, e);
			}
		}

		// OnRxData
		private void OnRxData()
		{
			EventHandler<EventArgs> handler = RxData;
			if(handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		// Stream holding serial I/O
		private SerialPort _comPort;

		// Disposed flag
		private bool _disposed;

		// Host-M/I receive buffer
		private List<byte> _rxData = new List<byte>();

		// Synchronization object for _rxData
		private Object _syncRxData = new Object();

		// Used to operate busy control
		private bool _isBusy = false;

		// Asynchronous result object for Write
		IAsyncResult _arWriteAsync;

		// Host-M/I receive buffer
		private byte[] _rxBuffer;
		
		// Host-M/I receive buffer size;
		private int _readBuffSize;

		// Error text used for the COM port connect/disconnect
		private string _connectError = "";
    }
}
