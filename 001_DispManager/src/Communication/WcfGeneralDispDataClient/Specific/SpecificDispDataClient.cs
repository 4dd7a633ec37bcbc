/*
 * Manages one session with the display data service through a DispDataServiceProxy and turns the
 * proxy's callbacks into events and virtual hooks for subclasses. Connecting goes through
 * EnterSessionAsync; HandleEnterSessionDone then either passes all current data to the
 * Raw...Updated hooks or retries, and signals _connectDone for a waiting Connect. Writing is
 * driven by a queue: subclasses call AddWriteData for each item and then Write. Write allocates
 * the display, retrying on a one-shot timer while it is busy or unreachable, and TransmitWrItem
 * then sends the items one by one, waiting for each end-of-transmission callback. Meta data goes
 * directly through the proxy, with no queue.
 */
using DispDataService.DataContract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    public abstract class SpecificDispDataClient : IDisposable, IDispDataServiceConnection
    {
        #region Fields

        /// <summary>
        /// These flags are shared between the caller's thread, thread-pool callbacks and the timer
        /// callback. They keep a second connect attempt or write cycle from starting while one is
        /// in progress.
        /// </summary>
        private bool _connecting = false;
        /// <summary>
        /// True only while HandleEnterSessionDone loads the initial data; proxy update callbacks
        /// that arrive meanwhile are dropped.
        /// </summary>
        private bool _gettingInitData = false;
        private bool _writingData = false;
        private bool _wrTimerRunning = false;

        private System.Threading.Timer _wrTimer;
        /// <summary>
        /// Retry delay in milliseconds, and the number of retries, for a busy or unreachable
        /// display allocation. With the defaults, a write gives up after the first attempt plus
        /// five retries, about 10 seconds later.
        /// </summary>
        private int _wrTimerDue = 2000;
        private int _wrTimerMaxCount = 5;
        /// <summary>
        /// Milliseconds TransmitWrItem waits for each item's end-of-transmission callback before
        /// abandoning the cycle.
        /// </summary>
        private int _transmitWrItemTout = 60000;
        private int _wrTimerCount;
        /// <summary>
        /// Counts ConnectAsync attempts, including the first. With the default of 2, a failed
        /// ConnectAsync is tried once more before ConnectErr is raised.
        /// </summary>
        private int _connectMaxCount = 2;
        private int _connectCount = 0;
        private bool _disposed = false;
        /// <summary>
        /// Copied to the proxy on every session attempt; the setter refuses values below 65536.
        /// </summary>
        private long _maxReceivedMessageSize = 102400;
        private DispDataServiceProxy _proxy = new DispDataServiceProxy();
        private ClientDispInfo _clientInfo = null;

        /// <summary>
        /// Pending items for the next write cycle. An item is only dequeued after its
        /// end-of-transmission callback succeeds, so a failed cycle leaves it at the head for the
        /// next Write.
        /// </summary>
        private Queue<RegData> _wrQueue = new Queue<RegData>();
        private Object _syncWrQueue = new Object();
        /// <summary>
        /// HandleEot sets one of these two, for a successful or a failed end of transmission, and
        /// TransmitWrItem waits on both.
        /// </summary>
        private AutoResetEvent _transmitWrItemEvent = new AutoResetEvent(false);
        private AutoResetEvent _eotFailedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Tells a blocking Connect, which has to be woken and gets the error text, apart from
        /// ConnectAsync, which retries and reports failure through ErrorEvent.
        /// </summary>
        private bool _connectSync = false;
        private AutoResetEvent _connectDone = new AutoResetEvent(false);
        private string _connectError = "";

        #endregion Fields

        /// <summary>
        /// All proxy events are wired once here. The write timer is created stopped and is only
        /// armed, as a one-shot, by StartWrTimer.
        /// </summary>
        public SpecificDispDataClient(bool persistDispData)
        {
            PersistDispData = persistDispData;

            // Subscribe to the proxy
            _proxy.Closed += new EventHandler<EventArgs>(HandleClosed);
            _proxy.Eot += new EventHandler<EotEventArgs>(HandleEot);
            _proxy.UpdatedMetaData += new EventHandler<UpdatedDataEventArgs>(HandleUpdatedMetaData);
            _proxy.UpdatedDispData += new EventHandler<UpdatedDataEventArgs>(HandleUpdatedDispData);
            _proxy.EnterSessionDone += new EventHandler<EnterSessionDoneEventArgs>(HandleEnterSessionDone);

            _wrTimer = new Timer(new TimerCallback(WrTimer), null, Timeout.Infinite, Timeout.Infinite);
        }


        #region Properties

        public string ClientID
        {
            get 
            { 
                return _proxy.ClientID; 
            }
        }

        public bool PersistDispData { get; private set; }

        public string ClientName
        {
            get
            {
                return _proxy.ClientName;
            }
            set
            {
                _proxy.ClientName = value;
            }
        }

        public string HostName
        {
            get
            {
                return _proxy.HostName;
            }
            set
            {
                _proxy.HostName = value;
            }
        }

        public int Port
        {
            get
            {
                return _proxy.Port;
            }
            set
            {
                _proxy.Port = value;
            }
        }

        public ClientDispInfo ClientInfo
        {
            get
            {
                return _clientInfo;
            }

            set
            {
                _clientInfo = value;
            }
        }

        public TimeSpan BindingInactivityTout
        {
            get
            {
                return _proxy.BindingInactivityTout;
            }
            set
            {
                _proxy.BindingInactivityTout = value;
            }
        }

        public long MaxReceivedMessageSize 
        {
            get
            {
                return _maxReceivedMessageSize;
            }
            set
            {
                if(value < 65536)
                    throw new ArgumentOutOfRangeException();

                _maxReceivedMessageSize = value;
            }
        }

        public int WriteTimerDue
        {
            get
            {
                return _wrTimerDue;
            }
            set
            {
                // Accepts -1, which Timer.Change treats as Timeout.Infinite.
                if(value < -1)
                    throw new ArgumentOutOfRangeException();

                _wrTimerDue = value;
            }
        }

        public int WriteTimerMaxCount
        {
            get
            {
                return _wrTimerMaxCount;
            }
            set
            {
                if(value < 0)
                    throw new ArgumentOutOfRangeException();

                _wrTimerMaxCount = value;
            }
        }

        public int WriteTimeOut
        {
            get
            {
                return _transmitWrItemTout;
            }
            set
            {
                if(value < 0)
                    throw new ArgumentOutOfRangeException();

                _transmitWrItemTout = value;
            }
        }

        public int ConnectMaxCount
        {
            get
            {
                return _connectMaxCount;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException();

                _connectMaxCount = value;
            }
        }

        public string Description
        {
            get
            {
                // Requires ClientInfo to be set, since its address and port are read here.
                return string.Format("Server: {0}:{1} - Display: {2}:{3}", HostName, Port, ClientInfo.IpAdr, ClientInfo.Port);
            }
        }

        public bool IsConnected
        {
            get
            {
                // Every write and meta data call checks this session state before using the proxy.
                return _proxy.IsSessionEntered;
            }
        }

        #endregion Properties


        #region Public

        /// <summary>
        /// Returns at once if a session is already entered or an attempt is running. The outcome
        /// arrives later through Connected or ErrorEvent.
        /// </summary>
        public void ConnectAsync()
        {
            if (_proxy.IsSessionEntered) return;
            if (_connecting) return;

            _connectSync = false;
            EnterSessionAsync();
        }

        /// <summary>
        /// Blocks the caller until HandleEnterSessionDone signals _connectDone, and returns true at
        /// once if a session is already entered. Unlike ConnectAsync, a failure is not retried; its
        /// error text is returned instead.
        /// </summary>
        public bool Connect(out string error)
        {
            error = "";

            if (_connecting)
            {
                error = "Connecting already in progress.";
                return false;
            }

            if (_proxy.IsSessionEntered) return true;

            // Reset before starting, so a signal left by an earlier ConnectAsync cannot release
            // the wait early.
            _connectDone.Reset();

            _connectSync = true;

            // Trigger asynchronous connecting
            EnterSessionAsync();

            // Wait here until connected
            _connectDone.WaitOne();

            error = _connectError;

            // An empty error string means the session was entered.
            return error == "";
        }

        /// <summary>
        /// Cancels any pending allocation retry before leaving the session, and does nothing if no
        /// session is entered.
        /// </summary>
        public void Disconnect()
        {
            if (_disposed)
                throw new ObjectDisposedException("SpecificDispDataClient");

            if (!_proxy.IsSessionEntered) return;

            StopWrTimer();

            _proxy.ExitSession();
        }

        /// <summary>
        /// Drops the items still waiting to be sent.
        /// </summary>
        public void ClearWriteQueue()
        {
            lock (_syncWrQueue)
            {
                _wrQueue.Clear();
            }
        }

        #endregion Public

        /// <summary>
        /// Starts one session attempt; _connectSync must be set before, since a quick failure may
        /// be handled at once.
        /// </summary>
        private void EnterSessionAsync()
        {
            // _connecting is cleared again in HandleEnterSessionDone on both success and failure.
            // _connectCount is compared against ConnectMaxCount there.
            _connecting = true;
            _connectCount++;

            _proxy.MaxReceivedMessageSize = MaxReceivedMessageSize;

            _proxy.EnterSessionAsync(ClientInfo);
        }

        #region Protected

        /// <summary>
        /// Only queues the item. Callers add all items first and then call Write once, so they are
        /// sent within one display allocation.
        /// </summary>
        protected void AddWriteData(string dataID, byte[] buffer)
        {
            if (dataID == null)
                throw new ArgumentNullException("dataID");
            
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            lock (_syncWrQueue)
            {
                RegData data = new RegData();
                data.DataId = dataID;
                data.Data = buffer;

                _wrQueue.Enqueue(data);
            }
        }


        /// <summary>
        /// Starts at most one write cycle. If a retry timer is pending or a cycle is running, the
        /// call returns and the queued items go out with that cycle.
        /// </summary>
        protected void Write()
        {
            if (_disposed)
                throw new ObjectDisposedException("SpecificDispDataClient");

            // Not being connected is reported through ErrorEvent rather than an exception, and the
            // queue is kept.
            if (!_proxy.IsSessionEntered)
            {
                OnError(new ErrorEventArgs(SpecificError.WriteErrNotConnected, ""));
                return;
            }

            // Timer running, alloc will be done by the timer event
            if (_wrTimerRunning) return;

            // New alloc, another one is already running
            if (_writingData) return;

            _writingData = true;

            // Allocate Display
            Func<AllocDispResult> AllocateDisplayFunc = _proxy.AllocateDisplay;

            // AllocateDisplay runs through the delegate's BeginInvoke, so the callback below runs
            // on a thread-pool thread, not on the caller's.
            AllocateDisplayFunc.BeginInvoke(delegate(IAsyncResult ar)
            {
                AllocDispResult result = AllocateDisplayFunc.EndInvoke(ar);

                // AllocateDisplay() failed, start timer
                if (result == AllocDispResult.busy || result == AllocDispResult.connectionFailed)
                {
                    // Cleared before arming the timer, so the timer's later Write call can start a
                    // new cycle.
                    _writingData = false;

                    // Retry
                    if (_wrTimerCount < _wrTimerMaxCount)
                    { 
                        StartWrTimer();
                        return;
                    }

                    // Max. count reached, no more retries
                    _wrTimerCount = 0;

                    // After the last retry the counter is reset, so the next Write starts a fresh
                    // series. Only the reason for the last failed attempt is reported.
                    if (result == AllocDispResult.busy)
                        OnError(new ErrorEventArgs(SpecificError.WriteErrBusy, ""));
                    
                    if (result == AllocDispResult.connectionFailed)
                        OnError(new ErrorEventArgs(SpecificError.WriteErrConnectionFailed, ""));

                    return;
                }

                // A communication error ends the cycle without a retry or an error event, and the
                // queue is left for a later Write.
                if (result == AllocDispResult.communicationErr)
                {
                    _wrTimerCount = 0;
                    _writingData = false;

                    return;
                }

                // allocate done
                _wrTimerCount = 0;
                // Both events are reset so that a callback left over from an earlier cycle cannot
                // release the first wait.
                _eotFailedEvent.Reset();
                _transmitWrItemEvent.Reset();

                TransmitWrItem();
            }, null);
        }

        /// <summary>
        /// Sends queued items on a thread-pool thread, peeking rather than dequeuing so an item
        /// stays queued until its transmission is confirmed. Each item needs a successful write
        /// call and then a successful end-of-transmission callback before the next one is taken.
        /// When the loop ends, times out or sees a failed callback, the display is released and
        /// WriteDone lists the IDs confirmed so far.
        /// </summary>
        private void TransmitWrItem()
        {
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                List<string> writtenDataIds = new List<string>();
                RegData data = null;

                lock (_syncWrQueue)
                {
                    if (_wrQueue.Count != 0)
                        data = _wrQueue.Peek();
                }

                while (data != null)
                {
                    WriteResult res;

                    // Persistent writes carry the item ID; plain writes send only the bytes.
                    if (PersistDispData)
                        res = _proxy.PersistentWrite(data.DataId, data.Data);
                    else
                        res = _proxy.Write(data.Data);

                    // A rejected write ends the loop without an ErrorEvent. The display is still
                    // released, WriteDone is raised, and the item stays queued.
                    if (res != WriteResult.success) break;

                    WaitHandle[] waiter = new WaitHandle[2];
                    waiter[0] = _transmitWrItemEvent;
                    waiter[1] = _eotFailedEvent;

                    // Index 0 means the item was acknowledged and index 1 means a failed end of
                    // transmission. WaitTimeout means neither arrived within WriteTimeOut
                    // milliseconds.
                    int handle = WaitHandle.WaitAny(waiter, _transmitWrItemTout);

                    // Timeout
                    if (handle == System.Threading.WaitHandle.WaitTimeout)
                    {
                        if (_proxy.IsSessionEntered)
                            _proxy.ReleaseDisplay();

                        _writingData = false;

                        OnWriteDone(new WriteDoneEventArgs(writtenDataIds.ToArray()));

                        OnError(new ErrorEventArgs(SpecificError.WriteErrEotTout, ""));

                        return;
                    }

                    // Failed
                    if (handle == 1)
                    {
                        if (_proxy.IsSessionEntered)
                            _proxy.ReleaseDisplay();

                        _writingData = false;

                        OnWriteDone(new WriteDoneEventArgs(writtenDataIds.ToArray()));

                        OnError(new ErrorEventArgs(SpecificError.WriteErrEotFailed, ""));

                        return;
                    }

                    // Each ID is reported once even if it was queued several times; for example,
                    // items A, B, A give WriteDone with A and B.
                    if (writtenDataIds.Contains(data.DataId) == false)
                    {
                        writtenDataIds.Add(data.DataId);
                    }


                    lock (_syncWrQueue)
                    {
                        // Count is checked because ClearWriteQueue or a new session may have
                        // emptied the queue while the item was being sent.
                        if (_wrQueue.Count != 0)
                        {
                            _wrQueue.Dequeue();
                        }

                        if (_wrQueue.Count != 0)
                            data = _wrQueue.Peek();
                        else
                            data = null;
                    }
                }

                if (_proxy.IsSessionEntered)
                    _proxy.ReleaseDisplay();

                _writingData = false;

                OnWriteDone(new WriteDoneEventArgs(writtenDataIds.ToArray()));
            }, null);
        }


        /// <summary>
        /// Sends directly through the proxy. Returns false both when not connected and when the
        /// proxy rejects the data.
        /// </summary>
        protected bool SetMetaData(string dataID, byte[] buffer)
        {
            if (!_proxy.IsSessionEntered) return false;

            if (!_proxy.SetMetaData(dataID, buffer)) return false;

            return true;
        }

        protected RegData[] GetAllDispData()
        {
            // Returns null when not connected. HandleEnterSessionDone calls this and
            // GetAllMetaData right after a session is entered.
            if (!_proxy.IsSessionEntered) return null;

            return _proxy.GetAllDispData();
        }

        protected RegData[] GetAllMetaData()
        {
            if (!_proxy.IsSessionEntered) return null;

            return _proxy.GetAllMetaData();
        }

        protected byte[] GetMetaData(string dataID)
        {
            if (!_proxy.IsSessionEntered) return null;

            return _proxy.GetMetaData(dataID);
        }

        #region Protected virtual

        /// <summary>
        /// Forwards the proxy's display data updates to the subclass hook, except during the
        /// initial load.
        /// </summary>
        protected virtual void HandleUpdatedDispData(object sender, UpdatedDataEventArgs e)
        {
            // Ignore update, when getting initial data
            if (_gettingInitData)
                return;

            RawDispDataUpdated(e.DataID, e.Data, e.SenderClientID);
        }

        protected virtual void HandleUpdatedMetaData(object sender, UpdatedDataEventArgs e)
        {
            // Ignore update, when getting initial data
            if(_gettingInitData)
                return;

            RawMetaDataUpdated(e.DataID, e.Data, e.SequenzNb, e.SenderClientID);
        }

        protected virtual void HandleEot(object sender, EotEventArgs e)
        {
            // A false result wakes TransmitWrItem through _eotFailedEvent, anything else through
            // _transmitWrItemEvent. Being AutoResetEvents, each wakes a single wait.
            if(e.Result.Result == false)
            {
                _eotFailedEvent.Set();
                return;
            }

            _transmitWrItemEvent.Set();
        }

        protected virtual void HandleClosed(object sender, EventArgs e)
        {
            // Runs when the proxy reports the connection closed; a pending allocation retry is
            // cancelled before Closed is raised.
            StopWrTimer();

            OnClosed();
        }

        protected virtual void HandleEnterSessionDone(object sender, EnterSessionDoneEventArgs e)
        {
            // Ends one connect attempt. On success, all current display and meta data are passed
            // to the hooks with an empty sender and sequence number 0. On failure, ConnectAsync
            // retries until ConnectMaxCount attempts are used up, while a blocking Connect just
            // receives the error text. _connectDone is set in every case.
            _connectError = "";
            _connecting = false;

            if (e.IsSessionEntered)
            {
                // Items queued before the session was entered are discarded, so nothing left from
                // an earlier session is sent.
                lock (_syncWrQueue)
                {
                    _wrQueue.Clear();
                }

                _connectCount = 0;

                // Set before OnConnected, so proxy updates arriving during the initial load are
                // ignored rather than mixed in with it.
                _gettingInitData = true;

                OnConnected();

                RegData[] dispData = GetAllDispData();
                RegData[] metaData = GetAllMetaData();

                RawDispDataUpdated(GetDataId(dispData), dispData, "");
                RawMetaDataUpdated(GetDataId(metaData), metaData, 0, "");

                _gettingInitData = false;
            }
            else
            {
                if(!_connectSync)
                {
                    if (_connectCount < _connectMaxCount)
                    {
                        ConnectAsync();
                    }
                    else
                    {
                        _connectCount = 0;

                        OnError(new ErrorEventArgs(SpecificError.ConnectErr, e.Error));
                    }

                }
                else
                {
                    _connectError = e.Error;
                }
            }

            _connectDone.Set();
        }



        /// <summary>
        /// Empty hooks that subclasses override to decode the raw items. They receive both live
        /// updates and the initial load; the initial load has an empty sender ID.
        /// </summary>
        protected virtual void RawDispDataUpdated(string[] dataID, RegData[] dispData, string senderClientID) { }

        protected virtual void RawMetaDataUpdated(string[] dataID, RegData[] metaData, int sequenzNb, string senderClientID) { }

        #endregion Protected virtual

        #endregion Protected

        #region Events

        // Use this event, when Connect()/Disconnect() is called in a background thread!!!
        public event EventHandler<ErrorEventArgs> ErrorEvent;
        /// <summary>
        /// May run on the caller's thread, a thread-pool thread or the timer thread, depending on
        /// where the error was detected.
        /// </summary>
        protected virtual void OnError(ErrorEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException("args");

            EventHandler<ErrorEventArgs> handler = ErrorEvent;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        // Use this event, when Connect() is called in a background thread!!!
        public event EventHandler Connected;
        protected virtual void OnConnected()
        {
            EventHandler handler = Connected;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler Closed;
        protected virtual void OnClosed()
        {
            EventHandler handler = Closed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<WriteDoneEventArgs> WriteDone;
        /// <summary>
        /// Raised at the end of every write cycle that got an allocated display, even a failed one,
        /// with the IDs confirmed up to that point.
        /// </summary>
        protected virtual void OnWriteDone(WriteDoneEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException("args");

            EventHandler<WriteDoneEventArgs> handler = WriteDone;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion Events

        private void WrTimer(object state)
        {
            // Clears the running flag first; otherwise Write would return at once as if a retry
            // were still pending.
            StopWrTimer();

            Write();
        }

        private void StartWrTimer()
        {
            _wrTimerRunning = true;
            _wrTimerCount++;

            // The period is Infinite, so each failed allocation arms exactly one retry. It also
            // raises the count that Write compares with WriteTimerMaxCount.
            _wrTimer.Change(_wrTimerDue, Timeout.Infinite);
        }

        private void StopWrTimer()
        {
            _wrTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _wrTimerRunning = false;
        }

        // IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // The derived class overloads this function to clean up its own resources.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Leaves the session before the timer is disposed; Disconnect stops the timer
                    // itself first.
                    Disconnect();

                    // Dispose managed resources.
                    _wrTimer.Dispose();
                    _wrTimer = null;
                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        private string[] GetDataId(RegData[] regData)
        {
            // Builds the ID array that the Raw...Updated hooks take alongside the items, in the
            // same order as the items.
            string[] dataId = new string[regData.Length];

            for (int i = 0; i < regData.Length; i++)
            {
                dataId[i] = regData[i].DataId;
            }

            return dataId;
        }
    }
}
