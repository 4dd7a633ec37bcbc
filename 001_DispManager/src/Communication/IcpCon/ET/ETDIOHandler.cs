/*
 * Runs the connection and polling for one ET digital I/O module over TCP. It owns a TcpCom and a
 * ModuleIOHandler and copies its own settings into them when StartAsync is called. StartAsync
 * connects on a thread-pool thread and then starts polling, reporting the outcome through
 * StartDIOHandlerDoneEvent. A transmission error triggers a blocking reconnect loop, and Stop
 * coordinates with that loop through two auto-reset events and a lock. Responses and timeouts are
 * forwarded to this class's own events.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;

namespace DispManager.Communication.IcpCon.ET {
    internal class ETDIOHandler {
        private ModuleIOHandler _moduleIOHandler;
        private TcpCom _tcpCom;
        /// <summary>
        /// True from StartAsync until the connect attempt has finished; while true, a second
        /// StartAsync returns silently and Stop throws.
        /// </summary>
        private bool _startInProgress;
        private bool _reconnectInProgress;
        private int _tryReconnectCount;
        /// <summary>
        /// Stop sets this to ask a running reconnect loop to quit; the loop checks it between
        /// attempts and answers through _reconnectAbortedEvent, which Stop waits on.
        /// </summary>
        private AutoResetEvent _abortReconnectEvent = new AutoResetEvent(false);
        private AutoResetEvent _reconnectAbortedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Pairs the reading of _reconnectInProgress with the abort signal, so Stop either sees the
        /// loop still running and gets an answer, or sees it finished and does not wait.
        /// </summary>
        private readonly object _reconnectLock = new object();

        public ETDIOHandler(String id) {
            if (id == null) {
                throw new ArgumentNullException("id");
            }

            // The switch's field initializer has already run, so it exists here; this overrides
            // whatever level it was created with.
            _traceSwitch.Level = TraceLevel.Info;

            ID = id;
            Port = 502;

            PollSleepMS = 0;
            MaxToutCycles = 3;
            MaxRetryFailedCmd = 3;
            ToutMS = 3000;
            MaxTryReconnect = 3;
            ReconnectWaitTimeMS = 3000;

            _tcpCom = new TcpCom();
            // Host starts from TcpCom's own host name and is only written back to TcpCom by
            // InitTcpCom during StartAsync.
            Host = _tcpCom.HostName;
            _tcpCom.ClosedByRemoteStation += HandleClosedByRemoteStation;

            _moduleIOHandler = new ModuleIOHandler(_tcpCom, ID);
            _moduleIOHandler.TransmissionErrorEvent += HandleTransmissionErrorEvent;
            _moduleIOHandler.IOToutEvent += HandleIOToutEvent;
            _moduleIOHandler.IOResponseEvent += HandleIOResponseEvent;

            DIOModule = new ETModule7050(12, 6);
            InitCmdGenerator = new InitCmdListDefault{DIOModule = DIOModule};
            // IO command ids start right after the init list's ids, so a late init reply cannot
            // pass for a poll reply.
            IOCmdGenerator = new CounterLatchHighCmdList {DIOModule = DIOModule,
                StartCmdId = Convert.ToUInt16(InitCmdGenerator.StartCmdId + InitCmdGenerator.CmdList.Count)};
        }

        public string ID {
          get;
          private set;
        }
        public int PollSleepMS {
            get;
            set;
        }
        public int MaxToutCycles {
          get;
          set;
        }
        public int MaxRetryFailedCmd {
          get;
          set;
        }
        public int ToutMS {
          get;
          set;
        }

        public ICmdListGenerator InitCmdGenerator {
          get;
          set;
        }

        public ICmdListGenerator IOCmdGenerator {
          get;
          set;
        }

        public IETModule DIOModule {
            get;
            set;
        }

        public bool IsRunning {
          get { return _moduleIOHandler.IsRunning;}
        }

        public string Host {
            get;
            set;
        }

        public int Port {
            get;
            set;
        }

        public int MaxTryReconnect {
            get;
            set;
        }

        public int ReconnectWaitTimeMS {
            get;
            set;
        }

        public bool ExtCmd(global::DispManager.Communication.IcpCon.ET.Command.MbCmd cmd, int toutms) {
            return _moduleIOHandler.ExtCmd(cmd, toutms);
        }

        public event EventHandler<StartDIOHandlerEventArgs> StartDIOHandlerDoneEvent;

        /// <summary>
        /// Settings are copied into the ModuleIOHandler and TcpCom only here, so property changes
        /// made after a start take effect at the next StartAsync.
        /// </summary>
        public void StartAsync() {
            if (_moduleIOHandler.IsRunning) {
                throw new InvalidOperationException("Already Running");
            }

            // A call while a connect is pending is ignored; the pending attempt still raises
            // StartDIOHandlerDoneEvent.
            if (_startInProgress) {
                return;
            }

            _startInProgress = true;

            InitModuleIOHandler();
            InitTcpCom();

            _tryReconnectCount = 0;
            _reconnectInProgress = false;

            Func<bool> tcpConnect = _tcpCom.Connect;
            tcpConnect.BeginInvoke (StartAsyncDone, null);
        }

        /// <summary>
        /// If a reconnect loop is running, Stop tells it to abort and blocks until it confirms, and
        /// only then stops polling and disconnects.
        /// </summary>
        public void Stop() {
            if (_startInProgress) {
                throw new InvalidOperationException("Start in progress");
            }

            bool waitForAbort;
            lock (_reconnectLock) {
                waitForAbort = _reconnectInProgress;
                if (waitForAbort) {
                    _abortReconnectEvent.Set();
                }
            }
            if (waitForAbort) {
                _reconnectAbortedEvent.WaitOne();
            }

            _moduleIOHandler.Stop();
            _tcpCom.Disconnect();
        }

        private void StartAsyncDone(IAsyncResult ar) {
            var connectOk = ((Func<bool>)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);

            if (connectOk) {
                _moduleIOHandler.Start(true);
            }

            // This is cleared before the event is raised, so a done-event subscriber may call Stop
            // without it throwing.
            _startInProgress = false;

            var errStr = connectOk ? "" : _tcpCom.ConnectError;

            var args = new StartDIOHandlerEventArgs(connectOk, errStr);
            OnStartDIOHandlerDone(args);
        }

        private void HandleIOResponseEvent(object sender, ETModuleEventArgs e) {
            OnIOResponse (e);
        }

        private void HandleIOToutEvent(object sender, ETModuleToutEventArgs e) {
            OnIOTout (e);
        }

        /// <summary>
        /// Runs on whatever thread raises the transmission error and blocks it until the connection
        /// is back or the attempts run out.
        /// </summary>
        private void HandleTransmissionErrorEvent(object sender, EventArgs e) {
            _reconnectInProgress = true;

            // Connect refuses while the broken connection is still held.
            _tcpCom.Disconnect();
            // With MaxTryReconnect 3 and ReconnectWaitTimeMS 3000, four failed connects and three
            // 3-second waits (about 9 s) pass before failure is reported.
            while (!_tcpCom.Connect()) {
                _tryReconnectCount++;

                // When giving up, an abort already requested is answered, and the failure event is
                // then skipped.
                if (_tryReconnectCount > MaxTryReconnect) {
                    lock (_reconnectLock) {
                        _tryReconnectCount = 0;
                        _reconnectInProgress = false;

                        if (_abortReconnectEvent.WaitOne(0))
                        {
                            _reconnectAbortedEvent.Set();
                            return;
                        }
                    }

                    var args = new StartDIOHandlerEventArgs(false, _tcpCom.ConnectError);
                    OnStartDIOHandlerDone(args);

                    return;
                }

                // This wait doubles as the pause between attempts; an abort signaled during it
                // ends the loop at once.
                if (_abortReconnectEvent.WaitOne(ReconnectWaitTimeMS))
                {
                    _reconnectAbortedEvent.Set();
                    return;
                }
            }

            lock (_reconnectLock) {
                _tryReconnectCount = 0;
                _reconnectInProgress = false;

                _moduleIOHandler.Start(_moduleIOHandler.InitModuleActive);

                // An abort that arrived while the connect succeeded is still answered, so a
                // waiting Stop is released.
                if (_abortReconnectEvent.WaitOne(0))
                {
                    _reconnectAbortedEvent.Set();
                }
            }
        }

        private void HandleClosedByRemoteStation(object sender, ComChannelClosedEventArgs e) {
        }

        public event EventHandler<ETModuleEventArgs> IOResponseEvent;

        private void OnIOResponse(ETModuleEventArgs moduleArgs) {
          if (moduleArgs == null) {
            throw new ArgumentNullException("moduleArgs");
          }

          var hndlr = IOResponseEvent;

          if (hndlr != null) {
            hndlr ( this, moduleArgs);
          }
        }

        public event EventHandler<ETModuleToutEventArgs> IOToutEvent;

        /// <summary>
        /// With no subscriber, the continue event is set here, so the args are signaled even though
        /// nobody handles the timeout.
        /// </summary>
        private void OnIOTout(ETModuleToutEventArgs args) {
            if (args == null) {
                throw new ArgumentNullException("args");
            }

            var hndlr = IOToutEvent;

            if (hndlr != null) {
                hndlr (this, args);
            } else {
                args.ToutContinueEvent.Set ();
            }
        }

        private void OnStartDIOHandlerDone(StartDIOHandlerEventArgs args) {
            if (args == null) {
                throw new System.ArgumentNullException("args");
            }

            var hndlr = StartDIOHandlerDoneEvent;

            if (hndlr != null) {
                hndlr(this, args);
            }
        }

        private void InitModuleIOHandler() {
            _moduleIOHandler.PollSleepMS = PollSleepMS;
            _moduleIOHandler.MaxToutCycles = MaxToutCycles;
            _moduleIOHandler.MaxRetryFailedCmd = MaxRetryFailedCmd;
            _moduleIOHandler.ToutMS = ToutMS;
            _moduleIOHandler.DIOModule = DIOModule;
            _moduleIOHandler.InitCmdGenerator = InitCmdGenerator;
            _moduleIOHandler.IOCmdGenerator = IOCmdGenerator;
        }

        private void InitTcpCom() {
            _tcpCom.HostName = Host;
            _tcpCom.Port = Port;
        }

        private TraceSwitch _traceSwitch = new TraceSwitch("ETDIOHandler.TraceLevelSwitch", "ETDIOHandler Trace Switch");
    }
}
