/*
 * Acts as one view's client of a shared ComChannelManager. It registers channels by integer key,
 * connects them either directly or on thread-pool threads, and starts protocol transmissions once
 * the manager grants the channels they need. Work that arrives on other threads is posted back to
 * the dispatcher thread that owns this object before it touches dialogs, the per-key info or
 * events. The state shared across threads is the per-key ComChannelInfo map, the tx queue, the
 * active-protocol list and the failed-key list. A transmission runs from Transmit or
 * HandleRequestedComChannel into ProcessTransmitItem, then through the protocol's Finished event
 * into HandleComFinished, which reports the result, raises TransmissionCompleted and releases the
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;        // for Dispatcher
using System.Resources;
using DispManager.Dialogs;

namespace DispManager.Communication {

   /// <summary>
   /// Deriving from DispatcherObject binds the instance to the thread that creates it. Every
   /// Dispatcher.CheckAccess test below treats that thread as the UI thread.
   /// </summary>
   public class ViewComChannelClient : DispatcherObject, IComChannelClient {
      /// <summary>
      /// Bookkeeping for one channel key: whether manager registration succeeded, the creator
      /// needed to retry it, the last state reported through HandleConnectionStateChanged, and the
      /// text shown when registration failed.
      /// </summary>
      private class ComChannelInfo {
         public bool Registered { get; set; }
         public IComChannelCreator ComChannelCreator { get; set; }
         public bool Connected { get; set; }
         public string RegisterError { get; set; }

         public ComChannelInfo() {
            Registered = false;
            ComChannelCreator = null;
            Connected = false;
            RegisterError = "";
         }
      }
      /// <summary>
      /// Keyed by the caller's comChannelKey. Entries are added only by InitComChannel and removed
      /// only by DeregisterComChannel, so Connect and the explicit IsConnected throw
      /// KeyNotFoundException for a key that was never initialised.
      /// </summary>
      private Dictionary<int, ComChannelInfo> _comChannelInfo = new Dictionary<int, ComChannelInfo>();
      private ComChannelManager _comChannelManager;

      #region "Connection Handling"
      /// <summary>
      /// Passed as AsyncState through BeginInvoke, so the completion callback can call EndInvoke on
      /// the same delegate and learn which key finished and how many connects the batch started.
      /// </summary>
      private class ConnectAsyncInfo {
         public Func<int, bool> Caller { get; private set; }
         public int ComChannelKey { get; private set; }
         public int TotalConnections { get; private set; }
         public ConnectAsyncInfo(Func<int, bool> caller, int comChannelKey, int totalConnections) {
            Caller = caller;
            ComChannelKey = comChannelKey;
            TotalConnections = totalConnections;
         }
      }
      private ConnectDlg _connectDlg = null;
      /// <summary>
      /// Counts finished callbacks of one multi-key ConnectAsync. It is incremented with
      /// Interlocked because callbacks run concurrently on pool threads, and it is reset only in
      /// ConnectAsync(int[]).
      /// </summary>
      private int _asyncConnectionsDone = 0;
      
      #endregion

      #region "Transmission"
      /// <summary>
      /// Pairs a protocol with the caller's choice of showing the transmit dialog, so a queued
      /// request keeps that choice until its channels are granted.
      /// </summary>
      private class TransmitItem {
         public IComProtocolEx ComProtocol { get; private set; }
         public bool TxDlg { get; private set; }
         public TransmitItem(IComProtocolEx comProtocol, bool txDlg) {
            ComProtocol = comProtocol;
            TxDlg = txDlg;
         }
      }
      /// <summary>
      /// Holds requests whose channels were not all granted at once. Every access is under
      /// _syncTxQueue, because Transmit and HandleRequestedComChannel can run on different threads.
      /// </summary>
      private List<TransmitItem> _txQueue = new List<TransmitItem>();
      private object _syncTxQueue = new object();
      private TxDataDlg _txDlg = null;

      private DispatcherTimer _timerProgress = new DispatcherTimer();

      /// <summary>
      /// Set by SetAutoDisconnectTimer. When it is true, the end of the transmission tied to the
      /// dialog starts _timerAutoDisconnect.
      /// </summary>
      private bool _autoDisconnect = false;
      private DispatcherTimer _timerAutoDisconnect = new DispatcherTimer();
      #endregion

      #region "Constructors"
      public ViewComChannelClient(ComChannelManager comChannelManager) {
         if (comChannelManager == null) {
            throw new ArgumentNullException("comChannelManager");
         }
         ClientName = "";

         _comChannelManager = comChannelManager;

         // With REFRESH_TIMER_PROGRESS_BAR_SEC at 0.5, the progress bar is polled every 500 ms
         // while the timer runs.
         _timerProgress.Interval = TimeSpan.FromSeconds(REFRESH_TIMER_PROGRESS_BAR_SEC);
         _timerProgress.Tick += new EventHandler(TimerProgress_Tick);

         // No interval is set here; SetAutoDisconnectTimer supplies it before the timer can be
         // started.
         _timerAutoDisconnect.Tick += new EventHandler(TimerAutoDisconnect_Tick);
      }
      #endregion

      public string ClientName { get; set; }

      #region "Connection Handling and ComChannel Management"
      /// <summary>
      /// Creates the info entry if needed, then deregisters first, so calling again for a
      /// registered key re-registers it with the new creator. The creator is stored before
      /// RegisterClient, which lets Connect retry registration after a failure.
      /// InvalidOperationException from the manager returns false after a message box; any other
      /// exception propagates, leaving Registered false and the generic error text.
      /// </summary>
      public bool InitComChannel(int comChannelKey, IComChannelCreator comChannelCreator) {
         if (comChannelCreator == null) {
            throw new ArgumentNullException("comChannelCreator");
         }

         // setup _comChannelInfo for the new comChannel
         if (!_comChannelInfo.ContainsKey(comChannelKey)) {
            _comChannelInfo.Add(comChannelKey, new ComChannelInfo());
         }

         // deregister comChannel from ComChannelManager
         // if already registered
         _comChannelManager.DeregisterClient(this, comChannelKey);

         // register comChannel to the ComChannelManager
         _comChannelInfo[comChannelKey].Registered = false;
         _comChannelInfo[comChannelKey].ComChannelCreator = comChannelCreator;
         // This placeholder survives only if RegisterClient throws something other than
         // InvalidOperationException, so ShowConnectError still has text for the key.
         _comChannelInfo[comChannelKey].RegisterError = "Unknown ComChannel Register Error";
         try {
            _comChannelManager.RegisterClient(this, comChannelCreator, comChannelKey);
            _comChannelInfo[comChannelKey].Registered = true;
            _comChannelInfo[comChannelKey].RegisterError = "";
         }
         catch (InvalidOperationException) {
            // Builds the error text from the description the creator supplies, not from the
            // manager.
            string comChannelDescr = comChannelCreator.GetComChannel().Description;
            string msg = String.Format(_res.GetString("msgErrInterfaceUsed"), comChannelDescr);
            _comChannelInfo[comChannelKey].RegisterError = msg;
            MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Returns false both for unknown keys and for keys whose last registration attempt failed.
      /// TryGetValue avoids the exception the indexer would throw.
      /// </summary>
      public bool IsComChannelRegistered(int comChannelKey) {
         ComChannelInfo cInfo;
         bool ret = _comChannelInfo.TryGetValue(comChannelKey, out cInfo);
         return (ret && cInfo.Registered);
      }

      /// <summary>
      /// Prefers the manager's description. When the manager throws InvalidOperationException, it
      /// falls back to the stored creator, which requires the key to be present in _comChannelInfo.
      /// </summary>
      public string GetComChannelDescription(int comChannelKey) {
         try {
            return _comChannelManager.ComChannelDescription(this, comChannelKey);
         }
         catch (InvalidOperationException) {
            return _comChannelInfo[comChannelKey].ComChannelCreator.GetComChannel().Description;
         }
      }

      /// <summary>
      /// Aborts the first active protocol using this key, then deregisters and drops the info
      /// entry. After this, Connect on the key throws until InitComChannel is called again.
      /// </summary>
      public void DeregisterComChannel(int comChannelKey) {
         IComProtocolEx activeProtocol = GetActiveComProtocol(comChannelKey);
         if (activeProtocol != null) {
            activeProtocol.Abort();
         }
         _comChannelManager.DeregisterClient(this, comChannelKey);
         _comChannelInfo.Remove(comChannelKey);
      }

      /// <summary>
      /// Runs directly and also on pool threads through ConnectAsync. Registration is retried
      /// through Dispatcher.Invoke, so InitComChannel and its message box run on the dispatcher
      /// thread. A failed retry raises ConnectionStateChanged(false) there as well and returns
      /// false without calling the manager's Connect.
      /// </summary>
      public bool Connect(int comChannelKey) {
         // try to register it to the ComChannelManager
         if (!_comChannelInfo[comChannelKey].Registered) {
            Func<int, IComChannelCreator, bool> init = InitComChannel;
            if (!(bool)Dispatcher.Invoke(init, comChannelKey, _comChannelInfo[comChannelKey].ComChannelCreator)) {
               Dispatcher.Invoke(new Action<bool, int>(OnConnectionStateChanged), false, comChannelKey);
               return false;
            }
         }

         // try to connect
         try {
            // When the manager reports failure, ComChannelConnectError is called and its returned
            // text is discarded; ShowConnectError asks for it again when building the message.
            bool connected = _comChannelManager.Connect((IComChannelClient)this, comChannelKey);
            if (!connected) {
               _comChannelManager.ComChannelConnectError(this, comChannelKey);
            }
            return connected;
         }
         catch (InvalidOperationException) {
            // The manager's InvalidOperationException counts as a failed connect and is reported
            // as a disconnected state on the dispatcher thread.
            Dispatcher.Invoke(new Action<bool, int>(OnConnectionStateChanged), false, comChannelKey);
            return false;
         }
      }

      /// <summary>
      /// Connects every key in turn. Returns true if all connected; the descriptions of the
      /// channels that failed are handed back.
      /// </summary>
      public bool Connect(int[] comChannelKeys, out List<string> failedComDescriptions) {
         // Every key is tried, even after a failure. With keys {1,2,3} where only 2 fails, the
         // result is false and the list holds only key 2's description. An empty array returns
         // true with an empty list.
         failedComDescriptions = new List<string>();
         foreach (int key in comChannelKeys) {
            if (!Connect(key)) {
               failedComDescriptions.Add(GetComChannelDescription(key));
            }
         }
         return failedComDescriptions.Count == 0;
      }


      /// <summary>
      /// With the dialog enabled, a second call while the dialog is open throws; without the dialog
      /// no such check is made, so single connects can overlap. ShowConnectDlg creates a window
      /// owned by the main window, so this call belongs on the dispatcher thread.
      /// </summary>
      public void ConnectAsync(int comChannelKey, bool enableConnectDlg) {
         // show ConnectDlg
         if (enableConnectDlg) {
            // check if ConnectAync is already in progress
            if (_connectDlg != null) {
               throw new InvalidOperationException("ConnectAsync already in progress");
            }
            ShowConnectDlg(new int[] { comChannelKey });
         }

         Func<int, bool> caller = Connect;
         ConnectAsyncInfo info = new ConnectAsyncInfo(caller, comChannelKey, 1);
         // Delegate BeginInvoke runs Connect on a thread-pool thread, and ConnectAsyncDone then
         // runs on that pool thread with info as its state.
         caller.BeginInvoke(comChannelKey, new AsyncCallback(ConnectAsyncDone), info);
      }

      /// <summary>
      /// All keys connect in parallel on pool threads. The shared counter and the failed-key list
      /// let only the last callback close the dialog, report every failure in one message and raise
      /// ConnectAsyncCompleted once. With an empty array no callback runs, so neither the dialog
      /// close nor the event is reached from this call.
      /// </summary>
      public void ConnectAsync(int[] comChannelKeys) {
         // check if ConnectAync is already in progress
         if (_connectDlg != null) {
            throw new InvalidOperationException("ConnectAsync already in progress");
         }

         // initialize
         _failedConnectionKeys.Clear();
         // Reset before any callback of this batch starts, so counts from an earlier batch do not
         // reach the new TotalConnections early.
         _asyncConnectionsDone = 0;

         // show ConnectDlg
         ShowConnectDlg(comChannelKeys);

         // start asynchron connecting to comChannels
         foreach (var key in comChannelKeys) {
            Func<int, bool> caller = Connect;
            // TotalConnections is the batch size. For example, with 3 keys each info carries 3,
            // and the callback whose increment yields 3 finishes the batch.
            ConnectAsyncInfo info = new ConnectAsyncInfo(caller, key, comChannelKeys.Length);
            caller.BeginInvoke(key, new AsyncCallback(ConnectAsyncDoneEx), info);
         }
      }

      /// <summary>
      /// When closeComChannel is true the manager's DisconnectAll is used, otherwise its
      /// Disconnect. InvalidOperationException from either call is ignored, so the call returns
      /// without reporting anything.
      /// </summary>
      public void Disconnect(int comChannelKey, bool closeComChannel) {
         try {
            if (closeComChannel) {
               _comChannelManager.DisconnectAll(this, comChannelKey);
            }
            else {
               _comChannelManager.Disconnect(this, comChannelKey);
            }
         }
         catch (InvalidOperationException) {
         }
      }

      /// <summary>
      /// Asks the manager, unlike the explicit IComChannelClient.IsConnected, which reads the
      /// cached Connected flag.
      /// </summary>
      public bool IsConnected(int comChannelKey) {
         return _comChannelManager.IsConnected(this, comChannelKey);
      }


      /// <summary>
      /// Runs on the pool thread. EndInvoke returns Connect's result or rethrows its exception.
      /// CloseConnectDlg and ShowConnectError post themselves to the dispatcher, but
      /// ConnectAsyncCompleted is raised on this pool thread, so its handlers must dispatch before
      /// touching UI.
      /// </summary>
      private void ConnectAsyncDone(IAsyncResult ar) {
         ConnectAsyncInfo info = (ConnectAsyncInfo)ar.AsyncState;
         try {
            bool connected = info.Caller.EndInvoke(ar);
            CloseConnectDlg();
            if (!connected) {
               ShowConnectError(new int[] { info.ComChannelKey });
            }

            // raise the finished event
            OnConnectAsyncCompleted();
         }
         catch (Exception e) {
            throw e;
         }
      }

      /// <summary>
      /// This is the batch counterpart of ConnectAsyncDone: each callback records its failure, and
      /// only the one that completes the count finishes the batch.
      /// </summary>
      private void ConnectAsyncDoneEx(IAsyncResult ar) {
         ConnectAsyncInfo info = (ConnectAsyncInfo)ar.AsyncState;
         try {
            bool connected = info.Caller.EndInvoke(ar);
            if (!connected) {
               // Connection failed...
               lock (_failedConnectionKeys) {
                  // Locked because several pool-thread callbacks may add failures at the same
                  // moment.
                  _failedConnectionKeys.Add(info.ComChannelKey);
               }
            }
            // Increment returns the new value, so exactly one callback sees the total. With 2
            // keys, the first sees 1 and returns, and the second sees 2 and finishes the batch.
            // Each callback adds its failure before incrementing, so the list is complete by then.
            if (System.Threading.Interlocked.Increment(ref _asyncConnectionsDone) == info.TotalConnections) {
               CloseConnectDlg();
               lock (_failedConnectionKeys) {
                  if (_failedConnectionKeys.Count != 0) {
                     // ToArray hands over a copy, because ShowConnectError may run later on the
                     // dispatcher after a BeginInvoke.
                     ShowConnectError(_failedConnectionKeys.ToArray());
                  }
               }
               // raise the finished event
               OnConnectAsyncCompleted();
            }
         }
         catch (Exception e) {
            throw e;
         }
      }

      /// <summary>
      /// Builds the message in two passes. For keys {1,2} the lines are the header, desc1, desc2,
      /// err1, err2. A key missing from _comChannelInfo leaves an empty error line. From other
      /// threads the call is re-posted with BeginInvoke, and the caller does not wait for the
      /// message box.
      /// </summary>
      private void ShowConnectError(int[] comChannelKeys) {
         if (Dispatcher.CheckAccess()) {
            // run on this thread
            string msg = _res.GetString("msgErrConnectionFailed");
            StringBuilder strbuilder = new StringBuilder(msg);
            // first add all interface descriptions
            foreach (var key in comChannelKeys) {
               strbuilder.AppendLine();
               strbuilder.Append(GetComChannelDescription(key));
            }
            // then all error messages
            ComChannelInfo cInfo;
            foreach (var key in comChannelKeys) {
               strbuilder.AppendLine();
               if (_comChannelInfo.TryGetValue(key, out cInfo)) {
                  // Registered keys get the manager's last connect error; unregistered keys get
                  // the text InitComChannel stored.
                  if (cInfo.Registered) {
                     // get last connect error description
                     strbuilder.Append(_comChannelManager.ComChannelConnectError(this, key));
                  }
                  else {
                     strbuilder.Append(cInfo.RegisterError);
                  }
               }
            }
            MessageBox.Show(strbuilder.ToString(), 
               App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else {
            // run on dispatcher thread
            Action<int[]> action = new Action<int[]>(ShowConnectError);
            Dispatcher.BeginInvoke(action, comChannelKeys);
         }
      }
      #endregion

      #region "IComChannelClient Implementation"
      /// <summary>
      /// Returns the flag cached by HandleConnectionStateChanged. It throws for a key that was
      /// never initialised.
      /// </summary>
      bool IComChannelClient.IsConnected(int comChannelKey) {
         return _comChannelInfo[comChannelKey].Connected;
      }
      /// <summary>
      /// May be called from any thread. Off the dispatcher thread it re-posts itself with
      /// BeginInvoke, so the caller is not blocked; the flag update and the event then run on the
      /// dispatcher thread, in that order.
      /// </summary>
      void IComChannelClient.HandleConnectionStateChanged(bool connected, int comChannelKey) {
         if (Dispatcher.CheckAccess()) {
            // handle call on this thread (dispatcher thread)
            _comChannelInfo[comChannelKey].Connected = connected;

            // raise the connection state changed event
            OnConnectionStateChanged(connected, comChannelKey);
         }
         else {
            // handle call on other thread
            IComChannelClient thisInterface = this;
            Action<bool, int> action = new Action<bool, int>(thisInterface.HandleConnectionStateChanged);
            // invoke
            Dispatcher.BeginInvoke(action, connected, comChannelKey);
         }
      }

      /// <summary>
      /// The granted channels are attached to the first queued item whose key list equals
      /// comChannelKeys, and that item is then processed. When no item matches, nothing happens
      /// here.
      /// </summary>
      void IComChannelClient.HandleRequestedComChannel(ComJobDispatcher[] comChannels, int[] comChannelKeys) {
         // find the next TransmitItem from the txQueue for requested keys
         TransmitItem protocol = GetNextTransmitItem(comChannelKeys);
         if (protocol != null) {
            // attach comChannel to comProtocol aggregation...
            protocol.ComProtocol.SetComChannels(comChannels);

            // process transmitItem
            ProcessTransmitItem(protocol);
         }
      }
      #endregion

      #region "Transmission"
      // public interface
      public void Transmit(IComProtocolEx comProtocol, int packetSize, bool txDlg) {
         // The packet size is set before the channels are requested, so it applies to every
         // aggregated channel.
         if (comProtocol == null) {
            throw new ArgumentNullException("comProtocol");
         }

         // initialize - same packet size for all aggregated comChannels
         comProtocol.PacketSize = packetSize;

         // try to request access to the needed comChannel(s)
         ComJobDispatcher[] requestedComChannels = 
            _comChannelManager.RequestComChannel(this, comProtocol.ComChannelKeys);
         // An empty array means not all channels were granted, and the item waits in the queue for
         // HandleRequestedComChannel. Otherwise it starts at once on the caller's thread, and
         // ProcessTransmitItem moves it to the dispatcher if needed.
         if (requestedComChannels.Length != 0) {
            // all requested comChannel(s) available
            comProtocol.SetComChannels(requestedComChannels);

            // create and process new TransmitItem
            TransmitItem item = new TransmitItem(comProtocol, txDlg);
            ProcessTransmitItem(item);
         }
         else {
            // no one or only some comChannel(s) available
            // => insert comProtocol with requested keys to the tx queue
            lock (_syncTxQueue) {
               // insert new TxItem to TxQueue and Process it later
               TransmitItem item = new TransmitItem(comProtocol, txDlg);
               _txQueue.Add(item);
            }
         }
      }


      // private method handling internal transmission process
      private void ProcessTransmitItem(TransmitItem transmitItem) {
         // updating of txDlg directly via dispatcher on main thread
         if (Dispatcher.CheckAccess()) {
            // work on this thread (main thread)
            _comFinished = false;

            // On the dispatcher thread, _comFinished is cleared, Finished is subscribed before
            // Start so a finish during Start is still seen, and the protocol is then tracked as
            // active.
            IComProtocolEx comProtocol = transmitItem.ComProtocol;
            // add a handler to the Finished event and...
            comProtocol.Finished += new EventHandler<EventArgs>(ComProtocol_Finished);
            // ...then start the protocol
            transmitItem.ComProtocol.Start();
            // store ComProtocol in internal list
            AddActiveComProtocol(transmitItem.ComProtocol);

            // If the protocol already finished on this thread during Start, _comFinished is true
            // and no dialog is shown. With progress, the maximum is BytesToTransmit and the timer
            // polls; without it, -1 is passed. ShowDialog blocks here in a nested message loop
            // until HandleComFinished closes the dialog.
            if (transmitItem.TxDlg && !_comFinished) {
               if (_txDlg != null) {
                  throw new InvalidOperationException("TxDlg always shown");
               }
               if (comProtocol.ProgressAvailable) {
                  _txDlgComProtocol = comProtocol;
                  _autoDisconnectComProtocol = comProtocol;
                  _timerProgress.Start();
                  ShowTxDlg(comProtocol.BytesToTransmit, ClientName);
               }
               else {
                  _txDlgComProtocol = comProtocol;
                  _autoDisconnectComProtocol = comProtocol;
                  ShowTxDlg(-1, ClientName);
               }
            }
         }
         else {
            // ensuring synchronous access in situations where
            // TransmitItem calls thread works faster than the
            // "else-case" process has finished
            lock (_syncProcessTransmit) {
               // but BeginInvoke if we must work on the GUI thread
               // because no one else will do the work
               if (_processTransmitOp != null) {
                  // From a worker thread, the call first waits until the previously posted
                  // operation has run on the dispatcher, so posted items start one after another
                  // in posting order; the posting thread blocks for that time.
                  _processTransmitOp.Wait();
               }
               Action<TransmitItem> action = new Action<TransmitItem>(ProcessTransmitItem);
               _processTransmitOp = Dispatcher.BeginInvoke(action, DispatcherPriority.Normal, transmitItem);
            }
         }
      }
      /// <summary>
      /// The last operation posted by the worker-thread branch, read and replaced only under
      /// _syncProcessTransmit.
      /// </summary>
      private DispatcherOperation _processTransmitOp = null;
      private Object _syncProcessTransmit = new Object();


      // event handler for the comProtocol finished event
      private void ComProtocol_Finished(object sender, EventArgs e) {
         // sender is a comProtocol
         IComProtocolEx comProtocol = (IComProtocolEx)sender;

         // remove it from the list of active comProtocols
         RemoveActiveComProtocol(comProtocol);

         // wait until the TranmitItem has been processed
         HandleComFinished(comProtocol);
      }

      // this method will really handle the transmission finished event
      // comProtocol may be null if transmission completion cannot be handled directly
      private void HandleComFinished(IComProtocolEx comProtocol) {
         // Setting _comFinished lets ProcessTransmitItem skip the dialog when the finish came
         // during Start. Only the protocol tied to the dialog stops the timer, closes the dialog
         // and may start auto-disconnect. The result message, TransmissionCompleted and channel
         // release follow in that order, so handlers run before the channels go back to the
         // manager.
         if (Dispatcher.CheckAccess()) {
            _comFinished = true;

            if (comProtocol == _txDlgComProtocol) {
               _timerProgress.Stop();
               _txDlgComProtocol = null;
               if (_txDlg != null) {
                  CloseTxDlg();
               }
               if (_autoDisconnect) {
                  _timerAutoDisconnect.Start();
               }
            }

            ProcessComResult(comProtocol);
            OnTransmissionCompleted(comProtocol);
            ReleaseComChannel(comProtocol);
         }
         else {
            Action<IComProtocolEx> hndlComFinished = new Action<IComProtocolEx>(HandleComFinished);
            Dispatcher.BeginInvoke(hndlComFinished, DispatcherPriority.Normal, comProtocol);
         }
      }


      // this method gets the next TransmitItem from the tx queue
      // for the requested comChannelKeys
      private TransmitItem GetNextTransmitItem(int[] comChannelKeys) {
         // Keys are compared element by element in order, so requested {1,2} matches an item with
         // {1,2} but not {2,1}. The first match in insertion order is taken and removed under the
         // same lock, so two callers cannot receive the same item.
         lock (_syncTxQueue) {
            // search first item in tx queue with the same comChannelKeys
            TransmitItem found = null;
            foreach (TransmitItem item in _txQueue) {
               int[] itemKeys = item.ComProtocol.ComChannelKeys;
               if (itemKeys.Length == comChannelKeys.Length) {
                  // compare per digit
                  bool fitting = true;
                  for (int i = 0; i < comChannelKeys.Length; i++) {
                     if (itemKeys[i] != comChannelKeys[i]) {
                        fitting = false;
                        break;
                     }
                  }
                  if (fitting) {
                     found = item;
                     break;
                  }
               }
            }
            // remove found item from queue
            if (found != null) {
               _txQueue.Remove(found);
            }
            // return found item, if no one was found found = null
            return found;
         }
      }

      // this method handles release of comChannel used by the delivered comProtocol
      private void ReleaseComChannel(IComProtocolEx comProtocol) {
         // check if a disconnect is required
         if (comProtocol.DisconnectRequired) {
            // When the protocol asks for it, each of its keys is fully closed through
            // DisconnectAll before the granted channels are handed back to the manager.
            foreach (int key in comProtocol.ComChannelKeys) {
               Disconnect(key, true);
            }
         }
         // release all comChannels
         foreach (ComJobDispatcher comChannel in comProtocol.ComChannels) {
            _comChannelManager.ReleaseComChannel(comChannel);
         }
      }

      // this method evaluates the result of the transmission
      private void ProcessComResult(IComProtocolEx comProtocol) {
         // Only the six results tested here produce a message; any other result shows nothing. The
         // caption appends ClientName, and TransmissionErr also names the channel that was active
         // in the protocol.
         TransferResult comResult = comProtocol.Result;
         string caption = App.Resx.GetString("appName") + " " + ClientName;
         if (comResult == TransferResult.RxInvalidData) {
            MessageBox.Show(_res.GetString("msgErrRxDataInvalid"), caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else if (comResult == TransferResult.TxAckErr) {
            MessageBox.Show(_res.GetString("msgErrRxDataAckErr"), caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else if (comResult == TransferResult.ToutErr) {
            MessageBox.Show(_res.GetString("msgErrRxTout"), caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else if (comResult == TransferResult.TransmissionErr) {
            string comChannelDescr = comProtocol.ActiveComChannel.ComChannel.Description;
            string msg = comChannelDescr + "\r\n" + _res.GetString("msgErrTransmissionErr");
            MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else if (comResult == TransferResult.IntAborted) {
            string msg = _res.GetString("msgErrInternalProtocolErr");
            MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
         else if (comResult == TransferResult.ExtAborted) {
            string msg = _res.GetString("msgErrTransmissionAborted");
            MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }
      #endregion

      #region "Active comProtocols"
      private void AddActiveComProtocol(IComProtocolEx comProtocol) {
         // Locked because removal happens in ComProtocol_Finished, on whatever thread raises
         // Finished.
         lock (_activeComProtocols) {
            _activeComProtocols.Add(comProtocol);
         }
      }
      private void RemoveActiveComProtocol(IComProtocolEx comProtocol) {
         lock (_activeComProtocols) {
            _activeComProtocols.Remove(comProtocol);
         }
      }
      /// <summary>
      /// Returns the first active protocol whose key list contains comChannelKey, or null when none
      /// does.
      /// </summary>
      private IComProtocolEx GetActiveComProtocol(int comChannelKey) {
         IComProtocolEx found;
         lock (_activeComProtocols) {
            found = _activeComProtocols.Find(
               delegate(IComProtocolEx p) {
                  foreach (var key in p.ComChannelKeys) {
                     if (key == comChannelKey) {
                        return true;
                     }
                  }
                  return false;
               }
            );
         }
         return found;
      }
      #endregion

      #region "Events and Raisers"
      // connection state changed
      public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
      /// <summary>
      /// Handlers run synchronously on the calling thread. The local copy keeps an unsubscribe
      /// between the null check and the call from causing a null invocation.
      /// </summary>
      protected virtual void OnConnectionStateChanged(bool connected, int comChannelKey) {
         ConnectionStateEventArgs e = new ConnectionStateEventArgs(connected, comChannelKey);
         EventHandler<ConnectionStateEventArgs> connectionStateChanged = ConnectionStateChanged;
         if (connectionStateChanged != null) {
            connectionStateChanged(this, e);
         }
      }

      // transmission completed
      public event EventHandler<TransmissionCompletedEventArgs> TransmissionCompleted;
      /// <summary>
      /// Raised on the dispatcher thread from HandleComFinished, before the protocol's channels are
      /// released.
      /// </summary>
      protected virtual void OnTransmissionCompleted(IComProtocolEx comProtocol) {
         TransmissionCompletedEventArgs e = new TransmissionCompletedEventArgs(comProtocol);
         EventHandler<TransmissionCompletedEventArgs> transmissionCompleted = TransmissionCompleted;
         if (transmissionCompleted != null) {
            transmissionCompleted(this, e);
         }
      }

      // connect async finished
      public event EventHandler<EventArgs> ConnectAsyncCompleted;
      /// <summary>
      /// Raised from the pool thread that finished the connect, not from the dispatcher thread.
      /// </summary>
      protected virtual void OnConnectAsyncCompleted() {
         EventHandler<EventArgs> connectAsyncFinished = ConnectAsyncCompleted;
         if (connectAsyncFinished != null) {
            connectAsyncFinished(this, EventArgs.Empty);
         }
      }
      #endregion

      #region "Dialogs"
      /// <summary>
      /// Descriptions are joined by line breaks with no trailing break; keys {1,2} give desc1, a
      /// break, then desc2, inserted into the resource format. Show does not block, so the caller
      /// goes on to start the connects. Setting _connectDlg here is what makes a second
      /// ConnectAsync throw.
      /// </summary>
      private void ShowConnectDlg(int[] comChannelKeys) {
         _connectDlg = new ConnectDlg();
         _connectDlg.Owner = Application.Current.MainWindow;
         // prepare message
         StringBuilder strbuilder = new StringBuilder();
         for (int i = 0; i < comChannelKeys.Length; i++) {
            strbuilder.Append(GetComChannelDescription(comChannelKeys[i]));
            if (i != comChannelKeys.Length - 1) {
               strbuilder.AppendLine();
            }
         }
         string msg = String.Format(_res.GetString("msgTryConnect"), strbuilder.ToString());
         _connectDlg.Message = msg;
         _connectDlg.Topmost = true;
         // show dlg, but do not block
         _connectDlg.Show();
      }
      /// <summary>
      /// Can be called from pool threads, in which case it posts itself to the dispatcher. The null
      /// check makes repeated calls harmless, and clearing the field allows the next ConnectAsync.
      /// </summary>
      private void CloseConnectDlg() {
         if (Dispatcher.CheckAccess()) {
            // run on this thread
            if (_connectDlg != null) {
               _connectDlg.Close(); 
               _connectDlg = null;
            }
         }
         else {
            // BeginInvoke to the Dispatcher for executing the delegate
            Action action = new Action(this.CloseConnectDlg);
            Dispatcher.BeginInvoke(action, DispatcherPriority.Normal, null);
         }
      }


      /// <summary>
      /// ShowDialog blocks until CloseTxDlg closes the window. The Abort handler turns the dialog's
      /// abort into _txDlgComProtocol.Abort.
      /// </summary>
      private void ShowTxDlg(int progressMaxBytes, string description) {
         _txDlg = new TxDataDlg();
         _txDlg.Owner = Application.Current.MainWindow;
         _txDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
         _txDlg.Abort += new EventHandler<EventArgs>(_txDlg_Abort);
         _txDlg.ProgressMax = progressMaxBytes;
         _txDlg.Description = description;
         _txDlg.ShowDialog();
      }
      private void CloseTxDlg() {
         if (_txDlg != null) {
            _txDlg.CloseDlg();
            // Unsubscribing with a new delegate works because delegate equality compares target
            // and method.
            _txDlg.Abort -= new EventHandler<EventArgs>(_txDlg_Abort);
            _txDlg = null;
         }
      }
      private void _txDlg_Abort(object sender, EventArgs e) {
         _txDlgComProtocol.Abort();
      }
      #endregion

      #region "Internals"
      private const double REFRESH_TIMER_PROGRESS_BAR_SEC = 0.5;

      /// <summary>
      /// Shared by all instances; each GetString call looks up the current UI culture.
      /// </summary>
      private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.ViewComChannelClientRes", typeof(App).Assembly);
      #endregion

      // timers and event handler for progress timer and auto disconnect timer
      private void TimerProgress_Tick(object sender, EventArgs e) {
         // Runs on the dispatcher thread, like the dialog, and pushes the protocol's transmitted
         // byte count into the progress bar. The timer starts only when progress is available and
         // stops in HandleComFinished.
         int bytes = _txDlgComProtocol.BytesTransmitted;
         if (_txDlg != null) {
            _txDlg.ProgressVal = bytes;
         }
      }

      /// <summary>
      /// Zero or a negative value disables auto-disconnect and stops the timer. A positive value
      /// such as 30 sets a 30 s interval, but the timer only starts when a dialog-tracked
      /// transmission finishes.
      /// </summary>
      public void SetAutoDisconnectTimer(int seconds) {
         if (seconds <= 0) {
            _autoDisconnect = false;
            _timerAutoDisconnect.Stop();
         }
         else {
            _autoDisconnect = true;
            _timerAutoDisconnect.Interval = TimeSpan.FromSeconds(seconds);
         }
      }
      private void TimerAutoDisconnect_Tick(object sender, EventArgs e) {
         // The timer is stopped first, so it fires once per start. Every key of the last
         // dialog-tracked protocol is then fully closed.
         _timerAutoDisconnect.Stop();
         foreach (int key in _autoDisconnectComProtocol.ComChannelKeys) {
            bool closeComChannel = true;
            Disconnect(key, closeComChannel);
         }
      }


      private List<IComProtocolEx> _activeComProtocols = new List<IComProtocolEx>();
      private List<int> _failedConnectionKeys = new List<int>();

      /// <summary>
      /// Protocol whose progress the dialog shows and whose Abort the dialog's abort calls; it is
      /// cleared when that protocol finishes.
      /// </summary>
      private IComProtocolEx _txDlgComProtocol = null;     // comProtocol for TxDlg
      /// <summary>
      /// Not cleared on finish, so the auto-disconnect tick can still read the keys of the last
      /// dialog-tracked protocol.
      /// </summary>
      private IComProtocolEx _autoDisconnectComProtocol = null;   // comProtocol for auto disconnect
      /// <summary>
      /// Set by HandleComFinished and read right after Start in ProcessTransmitItem, to tell
      /// whether the protocol finished during Start.
      /// </summary>
      private bool _comFinished = false;
   }
}
