/*
 * Drives one request-reply exchange at a time over an IComChannel and cycles endlessly through the
 * IO command list, optionally running the init list once first. TransmitCommand queues a thread
 * pool step that sends the current command. The RxData handler assembles and parses the reply,
 * picks the next command and queues the next send. The Eot handler and a one-shot timer cover
 * failed sends and missing replies. Parsed values land in the IETModule, and IOResponseEvent
 * reports them when the module flags a change. ExtCmd lets another thread slip one command into
 * this loop and wait for its result.
 */
using DispManager.Communication.IcpCon.ET.Command;
using DispManager.Communication.Modbus;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace DispManager.Communication.IcpCon.ET
{
	internal class ModuleIOHandler
	{
		#region Attributes
		/// <summary>
		/// Set when the channel reports the end of a send. Reply handling waits on it so the next
		/// command is not chosen before the current send has finished.
		/// </summary>
		private ManualResetEvent _eotCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signalled by the queued send step when it sees the stop request.
        /// </summary>
        private ManualResetEvent _stopedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Guards each Change call on the timeout timer, which is armed and disarmed from both
        /// channel and timer threads.
        /// </summary>
        private Object _syncToutTimer = new Object();
		/// <summary>
		/// Auto-reset, so each ExtCmd signal is consumed by a single send step.
		/// </summary>
		private System.Threading.AutoResetEvent _extCmdEvent = new AutoResetEvent(false);
		private System.Threading.ManualResetEvent _extCmdCompletedEvent = new System.Threading.ManualResetEvent(false);
        private System.Diagnostics.TraceSwitch _traceSwitch = new System.Diagnostics.TraceSwitch("ModuleIOHandler.TraceLevelSwitch", "ModuleIOHandler Trace Switch");
		private bool _running;
		private bool _initModule;
		private bool _dataReceived;
		private List<MbCmd> _ioCmdList;
		private List<MbCmd> _initCmdList;
		/// <summary>
		/// Walks the init list first and then the IO list. When the IO list ends, a new enumerator
		/// restarts it.
		/// </summary>
		private List<MbCmd>.Enumerator _cmdListEnumerator;
        private MbCmd _curCmd;
        private System.Threading.Timer _toutTimer;
        /// <summary>
        /// Counts timeouts since Start or since the last IOToutEvent. A good reply does not reset
        /// it.
        /// </summary>
        private int _toutRaised;
        private int _cmdFailedCount;
		private MbCmd _extCmd;
		/// <summary>
		/// The polled command that an external command replaced, restored once the external reply
		/// is handled.
		/// </summary>
		private MbCmd _interruptedCmd;
		private bool _extCmdResult;
        private ICmdListGenerator _initCmdGenerator;
        private ICmdListGenerator _ioCmdGenerator;
		private IETModule _dioModule;
		/// <summary>
		/// Holds a reply that may arrive in several reads. It is cleared before each send and after
		/// a full ADU is parsed.
		/// </summary>
		private List<byte> _rxData = new List<byte>();
        #endregion

		#region Constructors
		public ModuleIOHandler(IComChannel comChannel, string id)
		{
            if (comChannel == null)
                throw new ArgumentNullException("comChannel");

            if (id == null)
                throw new ArgumentNullException("id");

            if (id == "")
                throw new ArgumentOutOfRangeException("Empty id");

            _traceSwitch.Level = TraceLevel.Info;
		    ComChannel = comChannel;
		    ID = id;
			PollSleepMS = 0;
            // Created disarmed. TriggerTout arms it only after a send completes without a reply,
            // or after a partial reply.
            _toutTimer = new System.Threading.Timer(ToutTimer, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            MaxToutCycles = 3;
            MaxRetryFailedCmd = 3;
            ToutMS = 3000;
		}
		#endregion

		#region Properties
        public IComChannel ComChannel { get; private set; }
        public string ID { get; private set; }

        /// <summary>
        /// The three configuration setters throw while running and reject null.
        /// </summary>
        public ICmdListGenerator InitCmdGenerator
        {
            get
            {
                return _initCmdGenerator;
            }
            set
            {
                if (_running)
                    throw new InvalidOperationException("IO Operations already running");

                if (value == null)
                throw new ArgumentNullException();

                _initCmdGenerator = value;
            }
        }
        public ICmdListGenerator IOCmdGenerator
        {
            get
            {
                return _ioCmdGenerator;
            }
            set
            {
                if (_running)
                    throw new InvalidOperationException("IO Operations already running");

                if (value == null)
                    throw new ArgumentNullException();

                _ioCmdGenerator = value;
            }
        }
        public IETModule DIOModule
        {
            get
            {
                return _dioModule;
            }
            set
            {
                if (_running)
                    throw new InvalidOperationException("IO Operations already running");

                if (value == null)
                    throw new ArgumentNullException();

                _dioModule = value;
            }
        }
		public bool IsRunning { get { return _running; } }
		public int PollSleepMS { get; set; }
		public int MaxToutCycles { get; set; }
        public int MaxRetryFailedCmd { get; set; }
        /// <summary>
        /// Milliseconds to wait for a reply after a send completes, and again after each partial
        /// read.
        /// </summary>
        public int ToutMS { get; set; }
		/// <summary>
		/// True while the init list is being sent. ExtCmd returns false during that time.
		/// </summary>
		public bool InitModuleActive { get { return _initModule; } }
		#endregion

		#region Methods
        /// <summary>
        /// Checks the configuration, takes fresh lists from both generators, hooks the channel
        /// events and sends the first command. doInit chooses whether the init list runs before the
        /// IO list.
        /// </summary>
        public void Start(bool doInit)
        {
            if (_running == true)
                throw new InvalidOperationException("Already Running");

            // Some checks before setting IsRunning
			if (DIOModule == null)
				throw new ArgumentNullException("DIOModule");

			if (InitCmdGenerator == null)
				throw new ArgumentNullException("InitCmdGenerator");

			if (IOCmdGenerator == null)
				throw new ArgumentNullException("IOCmdGenerator");

			// The IO list is fetched and checked before _running is set, so an empty list leaves
			// the handler stopped.
			_ioCmdList = IOCmdGenerator.CmdList;

            // Looks stupid, but cmd list may change between two Start() calls. So better to make
            // sure that _ioCmdList is actual not empty
			if (_ioCmdList.Count == 0)
				throw new InvalidOperationException("_ioCmdList.Count == 0");

            _running = true;
            _initModule = false;
            _stopEvent.Reset();
            _stopedEvent.Reset();
            _cmdFailedCount = 0;
            _toutRaised = 0;
			_initCmdList = InitCmdGenerator.CmdList;

			// Handlers are attached before the first send so its Eot and reply are caught.
			AttachComChannel(ComChannel);
            InitCmdEnumerator(doInit);
            TransmitCommand();
        }
        /// <summary>
        /// Disarms the timer, signals stop and waits at most PollSleepMS for the send step to
        /// acknowledge. With the default 0 it does not wait, and the events are detached right
        /// after.
        /// </summary>
        public void Stop()
        {
            StopTout();
            _stopEvent.Set();
            _stopedEvent.WaitOne(Convert.ToInt32(PollSleepMS));

			DetachComChannel(ComChannel);
			_running = false;
        }
		// Block calling thread until extCmd is transmited and result is accessible.
		// Return true if command sucessfully processed, otherwise return false
		// NOTE: Ext Cmd can't be transmited when module initialization is still on process and will
		//		 return false. After module was initialize you can Transmit Ext Cmd in a safe
		//		 way using InitModuleActive 
		public bool ExtCmd(MbCmd cmd, int toutms)
		{
			if(cmd == null)
				throw new ArgumentNullException("cmd");

			if(InitModuleActive)
				return false;

			bool result = false;

			_extCmdResult = false;
			_extCmd = cmd;
			_extCmdCompletedEvent.Reset();
			// The send step picks the command up on its next cycle, after the current reply or
			// timeout has been handled.
			_extCmdEvent.Set();

			// Wait event with Tout or until extCmd  was transmitted. Just in case TransmitCommand()
			// was not ignore the ExtCmd. Else wait until Cmd was processed.
			if (_extCmdCompletedEvent.WaitOne(toutms))
				result = _extCmdResult;

			_extCmdCompletedEvent.Reset();
			return result;
		}
        #endregion

        #region private functions
        /// <summary>
        /// Selects the starting list and command. With doInit, a non-empty init list sets
        /// _initModule, so ExtCmd refuses requests until that list ends. An empty init list falls
        /// through to the IO list, which Start has checked is not empty.
        /// </summary>
        private void InitCmdEnumerator(bool doInit)
        {
          if (doInit)
		  {
              //Start with init command list
              _cmdListEnumerator = _initCmdList.GetEnumerator();
              if (_cmdListEnumerator.MoveNext())
              {
                  _initModule = true; // To a avoid ext cmd transmission
              }
              else
              {
                  // If init cmd list is empty we already initialized
                  _initModule = false;
                  _cmdListEnumerator = _ioCmdList.GetEnumerator();
                  _cmdListEnumerator.MoveNext();
              }
		  }
		  else
		  {
              //Start with IOCmd
              _initModule = false;
              _cmdListEnumerator = _ioCmdList.GetEnumerator();
              _cmdListEnumerator.MoveNext();
		  }

          _curCmd = _cmdListEnumerator.Current;
          
        }
        /// <summary>
        /// Queues one send on the thread pool, waiting up to 10 ms for stop (index 0) or an
        /// external command (index 1). A WaitAny timeout also goes on to send the current command.
        /// </summary>
        private void TransmitCommand()
        {
            ThreadPool.QueueUserWorkItem(s =>
            {
                int wait = ManualResetEvent.WaitAny(new WaitHandle[] { _stopEvent, _extCmdEvent }, 10);

                if (wait == 0)
                {
                    _stopedEvent.Set();
                }
                else
                {
                    // Transmit Ext command if extCmdEvent was signaled
                    if (wait == 1)
                    {
                        SetExtCmd();
                    }

                    // The sleep between commands sets the polling rate.
                    Thread.Sleep(PollSleepMS);
                    // Reset before the send so the reply handler waits for this send's Eot and not
                    // an earlier one.
                    _eotCompleteEvent.Reset();

                    _dataReceived = false;
                    _rxData.Clear();

                    byte[] txData = _curCmd.ToArray();
                    ComChannel.TransmitAsync(txData, 0, txData.Length);
                }
            });
          }
          // Based on cmdResult, update the enumerator. Command will be repited if !cmdResult
          private void NextCommand(bool cmdResult)
          {
                // A failure keeps the same command while the count stays within MaxRetryFailedCmd.
                // With the default 3, failures 1 to 3 resend it and the fourth moves on.
                if (!cmdResult)
                {
                    _cmdFailedCount++;
                    if (_cmdFailedCount <= MaxRetryFailedCmd)
                        return;
                }

                _cmdFailedCount = 0;

                // Is initial command list finished?
                if (_initModule)
                {
                    // Matching the last init command clears _initModule as the enumerator leaves
                    // the init list, so ExtCmd is accepted again.
                    if (_cmdListEnumerator.Current == _initCmdList.Last())
                    {
                        _initModule = false;
                    }
                }

                // At the end of either list, polling wraps to the start of the IO list.
                if (!_cmdListEnumerator.MoveNext())
                {
                    _cmdListEnumerator = _ioCmdList.GetEnumerator();
                    _cmdListEnumerator.MoveNext();
                }

                _curCmd = _cmdListEnumerator.Current;
        }
		/// <summary>
		/// Only _curCmd is swapped. The enumerator stays put, so polling resumes with the
		/// interrupted command.
		/// </summary>
		private void SetExtCmd()
		{
			_interruptedCmd = _curCmd;
			_curCmd = _extCmd;
		}
		// Reset extCmd back to curCmd
		private void ResetExtCmd(bool cmdResult)
		{
			if (_extCmd == null)
				return;

			_extCmdResult = cmdResult;
			_curCmd = _interruptedCmd;
			_interruptedCmd = null;
			_extCmd = null;
			// Wakes the thread blocked in ExtCmd, which then reads _extCmdResult set above.
			_extCmdCompletedEvent.Set();
		}
        private void AttachComChannel(IComChannel comChannel)
        {
            comChannel.Eot += HandleComChannelEot;
            comChannel.RxData += HandleComChannelRxData;
        }
        private void DetachComChannel(IComChannel comChannel)
        {
            comChannel.Eot -= HandleComChannelEot;
            comChannel.RxData -= HandleComChannelRxData;
        }
        /// <summary>
        /// A failed send stops the handler and raises TransmissionErrorEvent. The Eot event is
        /// still set so a waiting reply handler is released. On success, if no reply bytes have
        /// arrived yet, the timer is armed to catch a missing reply.
        /// </summary>
        private void HandleComChannelEot(object sender, ComChannelEotResultEventArgs e)
        {
            // Handle transmission error
            if (e.Result == false)
            {
                Stop();
                _eotCompleteEvent.Set();
                OnTransmissionError();
            }
            else
            {
                _eotCompleteEvent.Set();

                //In case the Cmd receive timeout, transmit next cmd from Timer..
                if (_dataReceived == false)
                    TriggerTout();
            }

        }
        private void HandleComChannelRxData(object sender, EventArgs e)
        {
            _dataReceived = true;

            StopTout();

            // A reply may come in several reads; the parts are kept until the whole ADU is there,
            // and the timeout is armed again to wait for the rest.
            _rxData.AddRange(ComChannel.Read());
            ResponseADU responseAdu = new ResponseADU();

            using (MemoryStream ms = new MemoryStream(_rxData.ToArray()))
            {
                // Header 7 bytes, use [MBAP/Header].Length to get PDU length
                if (ms.Length - ms.Position < 7)
                {
                    TriggerTout();
                    return;
                }

                // In Modbus TCP the 7-byte header holds transaction id, protocol id, length and
                // unit id, and the length counts the unit id plus the PDU. A one-register read
                // reply has Length 5, so 4 PDU bytes must follow the header.
                responseAdu.DeserializeHeader(ms);

                // -1 length includes unitID which is already on Header!
                if (ms.Length - ms.Position < responseAdu.Header.Length - 1)
                {
                    TriggerTout();
                    return;
                }
                responseAdu.DeserializePDU(ms);
            }
            _rxData.Clear();

            ResponsePDU responsePdu = responseAdu.PDU;

            // A reply for another transaction counts as a failed command and is not parsed.
            bool cmdResult = (_curCmd.TransactionID == responseAdu.Header.TransactionID);

            if (cmdResult)
                cmdResult = _curCmd.ParseResponse(responseAdu, _dioModule);

            // Blocks until this send's Eot has been seen, then reports changed data, advances or
            // restores the command, and queues the next send.
            if (_eotCompleteEvent.WaitOne())
            {
				if (cmdResult && _dioModule.DataChanged)
                    OnIOResponse();

                if (_curCmd == _extCmd)
					ResetExtCmd(cmdResult);
				else
					NextCommand(cmdResult);

                TransmitCommand();
            }
        }
        /// <summary>
        /// Runs on a timer thread when a reply is missing. Up to MaxToutCycles timeouts count as
        /// failed commands and polling goes on. The next timeout resets the count, raises
        /// IOToutEvent and blocks until ToutContinueEvent is set; with the default 3, the fourth
        /// timeout raises the event.
        /// </summary>
        private void ToutTimer(object state)
        {
            Interlocked.Increment(ref _toutRaised);
            StopTout();

            // A pending stop ends the cycle here, so no new send is queued after Stop.
            if (_stopEvent.WaitOne(10))
                return;

            if (_toutRaised <= MaxToutCycles)
            {
                NextCommand(false);
                TransmitCommand();
                return;
            }

			_toutRaised = 0;
			ETModuleToutEventArgs args = new ETModuleToutEventArgs();
            
			OnIOTout(args);

			args.ToutContinueEvent.WaitOne();
			args.ToutContinueEvent.Close();

            NextCommand(false);
			TransmitCommand();
        }
        private void StopTout()
        {
            lock (_syncToutTimer)
            {
                _toutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
        private void TriggerTout()
        {
            lock (_syncToutTimer)
            {
                _toutTimer.Change(ToutMS, Timeout.Infinite);
            }
        }
        #endregion

		#region Events
		/// <summary>
		/// Raised on the channel's thread after a failed send, once the handler has already
		/// stopped.
		/// </summary>
		public event EventHandler<EventArgs> TransmissionErrorEvent;
		private void OnTransmissionError()
		{
			EventHandler<EventArgs> handler = TransmissionErrorEvent;

			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		// Raised when new Value at address was parsed
		public event EventHandler<ETModuleEventArgs> IOResponseEvent;
		/// <summary>
		/// Takes a snapshot of every module value, then clears DataChanged before calling the
		/// handler, so the flag is ready for the next parsed change.
		/// </summary>
		private void OnIOResponse()
		{
			ETModuleEventArgs args = new ETModuleEventArgs();
			// First extract all server info from parsed PDU
			args.BootCount = _dioModule.GetBootCount();
			args.CounterEnableState = _dioModule.GetCounterEnableState();
			args.CounterPresetValues = _dioModule.GetCounterPresetValues();
			args.CounterValues = _dioModule.GetCounterValues();
			args.DIHighLatchState = _dioModule.GetDIHighLatchState();
			args.DILowLatchState = _dioModule.GetDILowLatchState();
			args.DINb = _dioModule.DINb;
			args.DIState = _dioModule.GetDIState();
			args.DONb = _dioModule.DONb;
			args.DOPowerOnState = _dioModule.GetDOPowerOnState();
			args.DOSafeValueState = _dioModule.GetDOSafeValueState();
			args.DOState = _dioModule.GetDOState();
			args.EnableDILatch = _dioModule.GetEnableDILatch();
			args.HostWatchDogTout = _dioModule.GetHostWatchDogTout();
			args.WDTEventCount = _dioModule.GetWDTEventCount();

			// Then reset data changed
			_dioModule.DataChanged = false;

			// Finally invoke handler
			EventHandler<ETModuleEventArgs> handler = IOResponseEvent;
			if(handler != null)
				handler(this, args);
		}
		public event EventHandler<ETModuleToutEventArgs> IOToutEvent;
		/// <summary>
		/// Without a subscriber the continue event is set here, since ToutTimer waits on it.
		/// </summary>
		private void OnIOTout(ETModuleToutEventArgs args)
		{
			if(args == null)
				throw new ArgumentNullException("args");

			// If no Event Handler resume execution
			EventHandler<ETModuleToutEventArgs> handler = IOToutEvent;
			if (handler != null)
				handler(this, args);
			else
				args.ToutContinueEvent.Set();
		}
		#endregion
    }
}
