using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace DispManager.Communication {
  /// <summary>
  /// Implementation of the IComChannel interface for transmission/reception over TCP.
  /// </summary>
  class TcpCom : IDisposable, IComChannel {

    // Constants


    //---------------------------------------------------------------------------------------
    private const int DEF_PORT = 8000;

    //---------------------------------------------------------------------------------------
    private const string DEF_HOST_NAME = "127.0.0.1";



    // Data Members


    //---------------------------------------------------------------------------------------
    private bool _disposed;

    //---------------------------------------------------------------------------------------
    private TcpClient _tcpClient;

    //---------------------------------------------------------------------------------------
    private NetworkStream _netStream;

    //---------------------------------------------------------------------------------------
    private IAsyncResult _arWriteAsync;

    //---------------------------------------------------------------------------------------
    private byte[] _rxBuffer;

    //---------------------------------------------------------------------------------------
    private bool _isBusy;

    //---------------------------------------------------------------------------------------
    private List<byte> _rxData = new List<byte>();

    //---------------------------------------------------------------------------------------
    private object _syncRxData = new object();

    //---------------------------------------------------------------------------------------
    private string _hostName = DEF_HOST_NAME;

    //---------------------------------------------------------------------------------------
    private int _port = DEF_PORT;

    //---------------------------------------------------------------------------------------
    private int _readBuffSize = 1024;

    //---------------------------------------------------------------------------------------
    private string _connectError = "";



    /// <summary>
    /// Creates a TCP channel.
    /// </summary>
    public TcpCom() {
    }



    #region IComChannel Members


    /// <summary>
    /// Gets/sets the host name/ip address to connect to.
    /// </summary>
    public string HostName {
      get { return _hostName; }
      set {
        if (value == null) {
          throw new ArgumentNullException("HostName");
        }
        _hostName = value;
      }
    }


    /// <summary>
    /// Gets/sets the port to use for transmission.
    /// </summary>
    public int Port {
      get { return _port; }
      set {
        // Valid TCP port range is 1 to 65535; 0 is rejected here even though the socket layer
        // would accept it as any free port.
        if (value < 1 || value > 65535) {
          throw new ArgumentOutOfRangeException("Port");
        }
        _port = value;
      }
    }


    /// <summary>
    /// Gets/sets the buffer size (in bytes) for data reception.
    /// </summary>
    public int ReadBuffSize {
      get { return _readBuffSize; }
      set {
        // Used as the size of the receive buffer allocated in Connect, so a change only takes
        // effect on the next connection.
        if (value < 1) {
          throw new ArgumentOutOfRangeException("ReadBuffSize");
        }
        _readBuffSize = value;
      }
    }


    /// <summary>
    /// Returns true, if a connection has been established.
    /// </summary>
    public bool IsConnected {
      get {
        if (_tcpClient == null) {
          return false;
        }
        // Reflects the state of the last socket operation, so a remote close may not show up here
        // until a read or write notices it.
        return _tcpClient.Connected;
      }
    }


    /// <summary>
    /// Returns true, if data transmission (over LAN) is still going on.
    /// </summary>
    public bool IsBusy {
      get { return _isBusy; }
    }


    /// <summary>
    /// Returns a description of this communication channel, i.e. the host adress and port.
    /// </summary>
    public string Description {
      get {
        string desc = HostName + ":" + Port;
        return desc;
      }
    }


    /// <summary>
    /// Tries to connect to the specified destination, which has been configured in the properties above.
    /// Returns false on failure.
    /// </summary>
    /// <returns>Returns true on success, false otherwise</returns>
    public bool Connect() {
      // A second Connect while a client exists returns false instead of reconnecting; Close must
      // run first, which sets the client back to null.
      if (_tcpClient != null) {
        return false;
      }

      try {
        // Resets the flag so that a channel closed earlier can be connected again and later
        // disposed again.
        _disposed = false;
        _isBusy = false;

        _tcpClient = new TcpClient();
        // Blocks the calling thread until the connection succeeds or fails.
        _tcpClient.Connect(HostName, Port);
        _netStream = _tcpClient.GetStream();

        // setup and start asynchronous reception
        _rxBuffer = new byte[ReadBuffSize];
        ClearRxData();
        // Reception runs continuously from here on; each completion re-arms itself in
        // NetStreamReadDone until the stream closes.
        _netStream.BeginRead(_rxBuffer, 0, _rxBuffer.Length, new AsyncCallback(NetStreamReadDone), _netStream);

        _connectError = "";
        return true;
      } catch (SocketException ex) {
        // Only socket errors are caught; other exceptions, such as an invalid host argument,
        // propagate to the caller and leave the client object set.
        _connectError = ex.Message;
        // Releases the half-built client so that a later Connect is not refused by the null check
        // above.
        Close();
        return false;
      }
    }


    /// <summary>
    /// Disconnects the specified connection.
    /// </summary>
    public void Disconnect() {
      Close();
    }


    /// <summary>
    /// Initiates asynchronous transmission of the given data. After the data has been transmitted, a
    /// 'Eot' event is generated.
    /// </summary>
    public void TransmitAsync(byte[] buffer, int offset, int count) {
      if (buffer == null) {
        throw new ArgumentNullException("buffer");
      }
      if (offset < 0) {
        throw new ArgumentOutOfRangeException("offset < 0");
      }
      if (count < 0) {
        throw new ArgumentOutOfRangeException("count < 0");
      }
      if (offset + count > buffer.Length) {
        throw new ArgumentException("offset + count > buffer.Length");
      }

      // When not connected, failure is reported through the Eot event rather than an exception, so
      // callers get a single completion path.
      if (_tcpClient == null || _netStream == null) {
        ComChannelEotResultEventArgs eotEvtArgs = new ComChannelEotResultEventArgs(false, "Not Connected");
        OnEot(eotEvtArgs);
        return;
      }

      // Wait for previous transmission to end (if any).
      if (_arWriteAsync != null) {
        // Serialises writes: a new BeginWrite only starts after the previous one has completed, so
        // blocks are never interleaved on the stream.
        _arWriteAsync.AsyncWaitHandle.WaitOne();
      }

      // Now start transmission of new data
      WriteAsync(buffer, offset, count);
    }


    /// <summary>
    /// Tries to read received data. If available, the oldest received data block is provided.
    /// Returns null, if no data available.
    /// </summary>
    public byte[] Read() {
      // Returns everything received since the last read as one array and empties the store; when
      // nothing has arrived the result is an empty array.
      return ReadRxData();
    }


    /// <summary>
    /// Deletes all received data read until now, i.e. it clears the internal receive buffer.
    /// </summary>
    public void ClearReadBuffer() {
      ClearRxData();
    }


    /// <summary>
    /// Returns the error which occured during last connect attemp.
    /// </summary>
    public string ConnectError { get { return _connectError; } }



    //-----------------------------------------------------------------------------------
    private EventHandler<ComChannelEotResultEventArgs> EotEvent;

    /// <summary>
    /// Occurs when all data has been transmitted.
    /// </summary>
    public event EventHandler<ComChannelEotResultEventArgs> Eot {
      add { EotEvent += value; }
      remove { EotEvent -= value; }
    }


    //-----------------------------------------------------------------------------------
    private EventHandler<EventArgs> RxDataEvent;

    /// <summary>
    /// Occurs when some data has received.
    /// </summary>
    public event EventHandler<EventArgs> RxData {
      add { RxDataEvent += value; }
      remove { RxDataEvent -= value; }
    }


    //-----------------------------------------------------------------------------------
    private EventHandler<ComChannelClosedEventArgs> ClosedEvent;

    /// <summary>
    /// Occurs when the remote station closed the connection.
    /// </summary>
    public event EventHandler<ComChannelClosedEventArgs> ClosedByRemoteStation {
      add { ClosedEvent += value; }
      remove { ClosedEvent -= value; }
    }



    #endregion IComChannel Members



    #region IDisposable interface

    /// <summary>
    /// Cleans up all resources allocated. 
    /// </summary>
    public void Dispose() {
      Dispose(true);
    }

    /// <summary>
    /// Do cleanup.
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing) {
      // Guards against closing twice, since Close can be reached from both the caller and the read
      // callback.
      if (!_disposed) {
        if (disposing) {
          // Dropping the pending write result keeps TransmitAsync from waiting on an operation of
          // a closed stream.
          _arWriteAsync = null;
          if (_netStream != null) {
            _netStream.Close();
            _netStream = null;
          }
          if (_tcpClient != null) {
            _tcpClient.Close();
            _tcpClient = null;
          }

          _disposed = true;
        }
      }
    }

    #endregion


    /// <summary>
    /// Closes the connection
    /// </summary>
    public void Close() {
      Dispose(true);
    }


    /// <summary>
    /// Called on the I/O callback thread while Read may run on another, hence the lock around every
    /// access to the receive list.
    /// </summary>
    private void AddRxData(byte[] buffer, int count) {
      bool lockTaken = false;

      try {
        Monitor.Enter(_syncRxData, ref lockTaken);
        // copy received data
        byte[] data = new byte[count];
        // Copies only the bytes actually received; the shared receive buffer is overwritten by the
        // next BeginRead.
        Array.Copy(buffer, data, count);
        _rxData.AddRange(data);
      } finally {
        if (lockTaken) {
          Monitor.Exit(_syncRxData);
        }
      }
    }


    private void ClearRxData() {
      bool lockTaken = false;
      try {
        Monitor.Enter(_syncRxData, ref lockTaken);
        _rxData.Clear();
      } finally {
        if (lockTaken) {
          Monitor.Exit(_syncRxData);
        }
      }
    }


    private byte[] ReadRxData() {
      byte[] data;
      bool lockTaken = false;

      try {
        Monitor.Enter(_syncRxData, ref lockTaken);
        // copy received data
        data = _rxData.ToArray();
        _rxData.Clear();
        // provide received data to the caller
        return data;
      } finally {
        if (lockTaken) {
          Monitor.Exit(_syncRxData);
        }
      }
    }


    //-----------------------------------------------------------------------------------
    // Callback for asynchronous receive.
    // It stores the data received, raises the RxData event and starts reading
    // the next data.
    //-----------------------------------------------------------------------------------
    private void NetStreamReadDone(IAsyncResult ar) {

      try {
        NetworkStream ns = (NetworkStream)ar.AsyncState;
        int count = 0;
        try {
          count = ns.EndRead(ar);
          // A read of zero bytes means the remote side shut down its end; reading is not
          // restarted.
          if (count == 0) {
            // This can happen, if the remote station closed the connection
            // (while we were listening for incoming data)
            Close();
            OnClosedByRemoteStation(new ComChannelClosedEventArgs(true));

          } else {
            // Copy new received data
            AddRxData(_rxBuffer, count);

            // Notify new received data
            OnRxData();


            // Initiate reading of next data
            _netStream.BeginRead(_rxBuffer, 0, _rxBuffer.Length, new AsyncCallback(NetStreamReadDone), _netStream);
          }
        } catch (IOException) {
          // Captured before Close, because Close sets the flag; true means the channel had already
          // been closed locally when the read failed.
          bool eotReceived = _disposed;

          // When reading asynchronously, an IOException gets thrown when trying to read, 
          // although this usually ISN'T an error!
          Close();
          OnClosedByRemoteStation(new ComChannelClosedEventArgs(eotReceived));
        } catch (ObjectDisposedException) {
        } catch (Exception) {
        }
      } catch (Exception outerEx) {
        throw outerEx;
      }
    }



    //-----------------------------------------------------------------------------------
    // Initiates an asynchronous write operation.
    //----------------------------------------------------------------------------------- 
    private void WriteAsync(byte[] buffer, int offset, int count) {
      // Cleared again in NetStreamWriteDone, or stays set if BeginWrite throws.
      _isBusy = true;

      try {
        _arWriteAsync = _netStream.BeginWrite(buffer, offset, count, new AsyncCallback(NetStreamWriteDone), _netStream);
      } catch (Exception ex) {
        ComChannelEotResultEventArgs eotEvtArgs = new ComChannelEotResultEventArgs(false, ex.Message);
        OnEot(eotEvtArgs);
      }
    }


    //-----------------------------------------------------------------------------------
    // Callback for completion of asynchronous write operation.
    //-----------------------------------------------------------------------------------
    private void NetStreamWriteDone(IAsyncResult ar) {
      try {
        NetworkStream ns = (NetworkStream)ar.AsyncState;
        ComChannelEotResultEventArgs eotEvtArgs;
        try {
          // Cleared before EndWrite, so IsBusy is false even when the write ends with an error.
          _isBusy = false;
          ns.EndWrite(ar);
          eotEvtArgs = new ComChannelEotResultEventArgs(true, "");
        } catch (IOException ioEx) {
          eotEvtArgs = new ComChannelEotResultEventArgs(false, ioEx.Message);
        } catch (ObjectDisposedException odEx) {
          eotEvtArgs = new ComChannelEotResultEventArgs(false, odEx.Message);
        } catch (Exception ex) {
          eotEvtArgs = new ComChannelEotResultEventArgs(false, ex.Message);
        }
        // Raised on the I/O completion thread, not on the UI thread; handlers touching WPF
        // controls must marshal back.
        OnEot(eotEvtArgs);
      } catch (Exception outerEx) {
        throw outerEx;
      }
    }


    //-----------------------------------------------------------------------------------
    // Raises the Eot event.
    //-----------------------------------------------------------------------------------
    private void OnEot(ComChannelEotResultEventArgs e) {
      // Handlers are copied to a local first so an unsubscribe on another thread cannot null the
      // delegate between the check and the call.
      if (e == null) {
        throw new ArgumentNullException("e");
      }

      EventHandler<ComChannelEotResultEventArgs> ceh = this.EotEvent;
      if (ceh != null) {
        ceh(this, e);
      }
    }


    //-----------------------------------------------------------------------------------
    // Raises the RxData event.
    //-----------------------------------------------------------------------------------
    private void OnRxData() {
      EventHandler<EventArgs> ceh = this.RxDataEvent;
      if (ceh != null) {
        ceh(this, EventArgs.Empty);
      }
    }



    //-----------------------------------------------------------------------------------
    // Raises the ClosedEvent event.
    //-----------------------------------------------------------------------------------
    private void OnClosedByRemoteStation(ComChannelClosedEventArgs e) {
      if (e == null) {
        throw new ArgumentNullException("e");
      }

      EventHandler<ComChannelClosedEventArgs> ceh = this.ClosedEvent;
      if (ceh != null) {
        ceh(this, e);
      }
    }



  }
}
