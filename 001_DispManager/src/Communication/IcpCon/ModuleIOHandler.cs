/*
 * Drives an event-based polling loop for a list of DCON modules on one IComChannel. Start sends
 * the sequence's first command. Each reply arrives through the channel's RxData and Eot events, is
 * parsed into the current module and raises IOResponseEvent when data changed; NextCommand then
 * asks the sequence for the next state, and ReadModule transmits again. A one-shot timer covers
 * missing or partial replies by retrying and finally raising IOToutEvent. SetOutput and
 * ClearDICounter slip a one-off command in between polls through shared interrupt fields, blocking
 * their caller until it finishes or their timeout ends.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using Pelmeto.SXTools;

namespace DispManager.Communication.IcpCon
{
    internal class ModuleIOHandler : IDisposable
    {
        #region Constructor
        
        /// <summary>
        /// Defaults are a 1000 ms reply timeout, 3 timeout retries, 3 retries of a failed command,
        /// and CounterLatchedHighLowSequ as the sequence. IOModules has no default and must be set
        /// before Start, because the module walk reads its Length.
        /// </summary>
        public ModuleIOHandler(IComChannel comChannel, string id)
        {
            if (comChannel == null)
            {
                throw new ArgumentNullException("comChannel");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (id == "")
            {
                throw new ArgumentOutOfRangeException("Empty id");
            }

            ComChannel = comChannel;
            ID = id;
            // Created disarmed, with an infinite due time and period; TriggerTout arms it for one
            // shot per wait.
            _toutTimer = new Timer(new TimerCallback(ToutTimer), null, Timeout.Infinite, Timeout.Infinite);
            ResponseToutms = 1000;
            MaxToutCycles = 3;
            MaxRetryFailedCmd = 3;
            CmdSequence = new CounterLatchedHighLowSequ();
        }
        
        #endregion
        #region Properties

        public IComChannel ComChannel { get; private set; }
        public string ID { get; private set; }
        public IcpConModule[] IOModules
        {
            private get { return _ioModules; }
            set
            {
                if (_running)
                {
                    throw new InvalidOperationException("IO Operations already running");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("IOModules");
                }
                _ioModules = value;
            }
        }

        public bool IsRunning
        {
            get { return _running; }
        }
        /// <summary>
        /// Assigning a sequence registers this handler's private channel, module and state setters
        /// on it, so the sequence steers the loop through them. Like IOModules, it cannot be
        /// replaced while running.
        /// </summary>
        public IDconCmdSequence CmdSequence
        {
            private get
            { 
                return _cmdSequence;
            }
            set
            {
                if(IsRunning)
                {
                    throw new InvalidCastException("IO Operations already running");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("CmdSequence");
                }
                _cmdSequence = value;

                _cmdSequence.NextDIChannelMethod(GetNextDIChannel);
                _cmdSequence.NextIOModuleMethod(GetNextIOModule);
                _cmdSequence.SetCurDIChannelMethod(SetCurDIChannel);
                _cmdSequence.SetCmdStateMethod(SetCmdState);
                _cmdSequence.SetCurIOModuleMethod(SetCurIOModule);
            }
        }
        public int ResponseToutms { get; set; }
        public int MaxToutCycles { get; set; }
        public int MaxRetryFailedCmd { get; set; }

        #endregion
        #region Public Methods
                
        /// <summary>
        /// Resets the per-run bookkeeping, subscribes to the channel, selects module 0 (index -1
        /// advances to 0) and sends the sequence's initial command. With no modules it returns
        /// after subscribing, leaving IsRunning true and sending nothing.
        /// </summary>
        public void Start()
        {
            if (_running)
            {
                throw new InvalidOperationException("Already Running");
            }
            if (_disposed)
            {
                throw new ObjectDisposedException("ModuleIOHandler");
            }
            _running = true;

            _stopEvent.Reset();
            _curIOModuleIndex = -1;
            _interruptedCmdState = DconCmdState.None;
            _cmdFailedCount = 0;
            _toutRaised = 0;

            AttachComChannel(ComChannel);

            _curIOModule = GetNextIOModule();
            if (_curIOModule == null)
            {
                return;
            }
            _curDIChannel = DIChannelMax;
            
            _cmdState = CmdSequence.InitialCmdState;
            
            ReadModule(); 
        }

        /// <summary>
        /// The stop event makes the next NextCommand switch to None, so ReadModule sends nothing
        /// and the loop comes to rest. Disarming the timer and unsubscribing cut off the other two
        /// ways the loop is driven. Does nothing after Dispose.
        /// </summary>
        public void Stop()
        {
            if (_disposed)
            {
                return;
            }
            _stopEvent.Set();
            StopTout();
            DetachComChannel(ComChannel);
            _running = false;
        }

        /// <summary>
        /// Stores the requested bits on the module at adr, publishes an Output interrupt and blocks
        /// for up to toutms until the loop has run it. Returns the command's result, or false if
        /// the wait times out, for example when the handler is not running. An unknown adr, or an
        /// output array of the wrong size, throws before anything is published.
        /// </summary>
        public bool SetOutput(int adr, byte[] output, int toutms)
        {
            bool result = false;

            _interruptCmdState = DconCmdState.Output;
            _interruptIOModule = GetIOModule(adr);
            _interruptIOModule.SetDigitalOutput(output);

            _interruptResult = false;
            _interruptCompletedEvent.Reset();
            _interruptEvent.Set();
            
            if (_interruptCompletedEvent.WaitOne(toutms))
            {
                result = _interruptResult;
            }

            // Withdraws an interrupt the loop has not yet picked up, so a timed-out request is not
            // sent later.
            _interruptEvent.Reset();
            _interruptCompletedEvent.Reset();
            return result;
        }

        public bool ClearDICounter(int adr, int index, int toutms)
        {
            bool result = false;

            _interruptCmdState = DconCmdState.ClearInputCounter;
            _interruptIOModule = GetIOModule(adr);
            _interruptIOModule.DICounterToClear = index;
            

            _interruptResult = false;
            _interruptCompletedEvent.Reset();
            _interruptEvent.Set();

            if (_interruptCompletedEvent.WaitOne(toutms))
            {
                result = _interruptResult;
            }

            _interruptEvent.Reset();
            _interruptCompletedEvent.Reset();
            return result;
            
        }
        
        private IcpConModule GetIOModule(int adr)
        {
            for (int i = 0; i < IOModules.Length; i++)
            {
                if (IOModules[i].Adr == adr)
                {
                    return IOModules[i];
                }
            }
            throw new ArgumentOutOfRangeException("adr");
        }
        
        #endregion
        #region Private Methods

        /// <summary>
        /// Round-robin over IOModules that also rewinds the DI channel for each newly selected
        /// module. With 3 modules, index 2 is reset to -1 and the recursive call returns module 0.
        /// An empty array returns null, which Start treats as nothing to poll.
        /// </summary>
        private IcpConModule GetNextIOModule()
        {
            if (IOModules.Length == 0)
            {
                return null;
            }
            if (_curIOModuleIndex + 1 < IOModules.Length)
            {
                _curIOModuleIndex ++;
                _curDIChannel = DIChannelMax;
                return IOModules[_curIOModuleIndex];
            }
            _curIOModuleIndex = -1;
            return GetNextIOModule();
        }

        /// <summary>
        /// Gives the next input channel of the current module. DIChannelMax (-1) means both before
        /// the first channel and after the last: with 4 inputs, -1 gives 0, then 1, 2 and 3, and
        /// after 3 it gives -1 again. DIChannelNone is returned when no module is selected or the
        /// module has no inputs.
        /// </summary>
        private int GetNextDIChannel()
        {
            if (_curIOModuleIndex == -1)
            {
                return DIChannelNone;
            }
            int inputs = IOModules[_curIOModuleIndex].Inputs;
            if (inputs == 0)
            {
                return DIChannelNone;
            }
            if (_curDIChannel + 1 < inputs)
            {
                return _curDIChannel + 1;
            }
            return DIChannelMax;
        }

        private void SetCurDIChannel(int diChannel)
        {
            _curDIChannel = diChannel;

        }

        private void SetCmdState(DconCmdState cmdState)
        {
            _cmdState = cmdState;
        }

        private void SetCurIOModule(IcpConModule ioModule)
        {
            _curIOModule = ioModule;
        }

        /// <summary>
        /// Sends the command that matches _cmdState to the current module. There is one shared
        /// object per command kind, so its Arguments are overwritten on every send. LatchedDIHigh
        /// and LatchedDILow share one object with "1" or "0". None sends nothing, which is how the
        /// loop comes to rest after a stop; any unknown state throws.
        /// </summary>
        private void ReadModule()
        {
            switch (_cmdState)
            {
                case DconCmdState.LatchedDIHigh:
                    _curCmd = _readLatchedDIStatus;
                    _curCmd.Arguments = new string[] { "1" };
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.LatchedDILow:
                    _curCmd = _readLatchedDIStatus;
                    _curCmd.Arguments = new string[] { "0" };
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.LatchedDIEx:
                    _curCmd = _readLatchedDIStatusEx;
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.IOStatus:
                    _curCmd = _readIOStatus;
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.InputCounter:
                    _curCmd = _readInputCounter;
                    _curCmd.Arguments = new string[] { _curDIChannel.ToString() };
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.ClearLatchedDI:
                    _curCmd = _clearLatchedInput;
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.ClearInputCounter:
                    _curCmd = _clearInputCounter;
                    _curCmd.Arguments = new string[] { _curIOModule.DICounterToClear.ToString() };
                    TransmitCommand(_curCmd, _curIOModule);
                    break;

                case DconCmdState.Output:
                    _curCmd = _setOuput;
                    _curCmd.Arguments = new string[] { _curIOModule.FormatSetDigitalOutput() };
                    TransmitCommand(_curCmd, _curIOModule);
                    break;
                case DconCmdState.None:
                    break;
                default:
                    throw new InvalidOperationException("ModuleIOHandler.ReadModule CmdState");
            }
        }

        /// <summary>
        /// Chooses what ReadModule sends after a command finished with cmdResult. It first waits up
        /// to 10 ms for a stop or an interrupt; WaitAny reports the lowest signalled index, so a
        /// stop wins over a pending interrupt. Otherwise a just-finished interrupt is wound back,
        /// or a failed command is resent unchanged. With MaxRetryFailedCmd 3, failures 1 to 3
        /// resend the same command, and the 4th resets the count and lets the sequence move on.
        /// </summary>
        private void NextCommand(bool cmdResult)
        {
            WaitHandle[] waitHandles = new WaitHandle[]{_stopEvent,_interruptEvent};
            int handle = WaitHandle.WaitAny(waitHandles, 10);
            if (handle == 0)
            {
                _cmdState = DconCmdState.None;                
                return;
            }
            if (handle == 1)
            {
                // The event is manual-reset, so it must be cleared here; otherwise the same
                // interrupt would be entered again after every command.
                _interruptEvent.Reset();
                SetInterruptCommand(cmdResult);
                return;
            }

            if (ResetInterruptCommand(cmdResult))
            {
                return;
            }
            
            if (!cmdResult)
            {
                _cmdFailedCount ++;
                if (_cmdFailedCount <= MaxRetryFailedCmd)
                {                  
                    return;
                }
                _cmdFailedCount = 0;
            }
            else
            {
                _cmdFailedCount = 0;
            }

            if (CmdSequence.NextCommand(_cmdState, cmdResult))
            {
                // Sequence triggert RedoIOModule
                NextCommand(true);
            }
        }

        /// <summary>
        /// Saves the state, module and result of the command that just finished, then points the
        /// loop at the interrupt's module and command. The saved result is replayed when the
        /// interrupt is wound back.
        /// </summary>
        private void SetInterruptCommand(bool cmdResult)
        {
            _interruptedCmdState = _cmdState;
            _interruptedIOModule = _curIOModule;
            _interruptedCmdResult = cmdResult;
            _curIOModule = _interruptIOModule;
            _cmdState =_interruptCmdState;
        }

        /// <summary>
        /// A saved state other than None means the command that just finished was the interrupt.
        /// Its result goes to the waiting caller, the saved state and module return, and the normal
        /// NextCommand runs with the saved result. Returning true makes the caller skip retry
        /// handling for the interrupt's own result.
        /// </summary>
        private bool ResetInterruptCommand(bool cmdResult)
        {
            if (_interruptedCmdState != DconCmdState.None)
            {
                _interruptResult = cmdResult;
                _interruptCompletedEvent.Set();
                
                _cmdState = _interruptedCmdState;
                _interruptedCmdState = DconCmdState.None;
                _curIOModule = _interruptedIOModule;               
                NextCommand(_interruptedCmdResult);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the command text for the module's address and wraps it in a job that ends on the
        /// command's terminator character and carries the reply timeout. _dataReceived and the Eot
        /// event are cleared, and the read buffer emptied, before sending, so stale bytes or an
        /// earlier Eot cannot count for this command.
        /// </summary>
        private void TransmitCommand(DconCmd dconCmd, IcpConModule ioModule)
        {
            string responseString = dconCmd.Format(ioModule.Adr);
            byte[] response = Encoding.ASCII.GetBytes(responseString);
            EotResponseComJob comJob = new EotResponseComJob(response);
            comJob.ResponseEot = Encoding.ASCII.GetBytes(new char[] { dconCmd.ResponseEot });
            comJob.ResponseToutms = ResponseToutms;

            _curComJob = comJob;
            _dataReceived = false;
            _eotCompleteEvent.Reset();
            ComChannel.ClearReadBuffer();
            ComChannel.TransmitAsync(comJob.Data, 0, comJob.Data.Length);
        }

        private bool CheckCommandResponse()
        {
            string response = Encoding.ASCII.GetString(_curComJob.Response);
            bool result = _curCmd.ParseResponse(response, _curIOModule);
            return result;
        }
        #endregion
        #region Timeout Handling

        /// <summary>
        /// Runs on the timer thread when a reply, or its next part, is late. Starting from zero
        /// counts with the defaults, and with no stop or interrupt pending, timeouts 1 to 3 each
        /// count as a failed command and resend it. The 4th resets the timeout count, raises
        /// IOToutEvent and blocks until ToutContinueEvent is set; NextCommand(false) then takes the
        /// failure count to 4, and the sequence moves on.
        /// </summary>
        private void ToutTimer(object state)
        {
            Interlocked.Increment(ref _toutRaised);
            StopTout();

            // No DataTout --> retry command
            if (_toutRaised <= MaxToutCycles)
            {
                NextCommand(false);
                ReadModule();
                return;
            }

            // Event are not constantly rised by timeout, but need a clearet event on the eventargs
            _toutRaised = 0;

            // Timeout ---> Raise Timeout event and wait for clear
            IOModuleToutEventArgs args = new IOModuleToutEventArgs(_curIOModule.Adr, ID);

            OnIOTout(args);
            args.ToutContinueEvent.WaitOne();
            args.ToutContinueEvent.Close();

            NextCommand(false);
            ReadModule();
        }

        /// <summary>
        /// The lock keeps Change calls from the channel event handlers and from the timer callback
        /// from interleaving.
        /// </summary>
        private void StopTout()
        {
            lock (_syncToutTimer)
            {
                _toutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void TriggerTout(int toutIntervalms)
        {
            lock (_syncToutTimer)
            {
                _toutTimer.Change(toutIntervalms, Timeout.Infinite);
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if ((!(_disposed) & (disposing)))
            {
                //Dispose managed resources here
                Stop();
                _disposed = true;
                ComChannel.Disconnect();
                if (_toutTimer != null)
                {
                    _toutTimer.Dispose();
                }
            }
        }

        #endregion
        #region ComChannel Handling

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
        /// Runs when the channel reports that the send finished. A failed send stops the loop,
        /// releases an RxData handler that may be waiting on this event, and raises
        /// TransmissionError. After a successful send, a zero reply timeout means no reply is
        /// awaited, so the loop advances at once as a success. Otherwise the timer is armed, unless
        /// reply data already arrived ahead of this event.
        /// </summary>
        private void HandleComChannelEot(object sender, ComChannelEotResultEventArgs e)
        {
            if (!e.Result)
            {
                // Transmission error
                Stop();
                _eotCompleteEvent.Set();
                OnTransmissionError();
                return;
            }

            _eotCompleteEvent.Set();
            if (_curComJob.ResponseToutms == 0)
            {
                // No response expected, send next cmd
                if (_curIOModule.DataChanged)
                {
                    OnIOResponse(_curIOModule);
                }
                NextCommand(true);
                ReadModule();
            }
            else
            {
                // Response was faster than eot event
                if (!_dataReceived)
                {
                    TriggerTout(_curComJob.ResponseToutms);
                }
            }
        }

        /// <summary>
        /// Each chunk disarms the timer and is appended to the job. Once the reply is complete, the
        /// handler waits without a time limit for the send's Eot, so the next command never goes
        /// out while the current one is still being sent. It then parses, clears the timeout count
        /// on success, reports changes and moves on. An incomplete reply re-arms the timer for the
        /// next chunk; with a zero reply timeout, incoming data is read and dropped.
        /// </summary>
        private void HandleComChannelRxData(object sender, EventArgs e)
        {
            // Response or error from DCon module
            _dataReceived = true;

            StopTout();
            byte[] response = ComChannel.Read();

            if (_curComJob.ResponseToutms != 0)
            {
                // Expecting asynchron response
                _curComJob.AddToResponse(response);
                if (_curComJob.CheckResponseComplete())
                {
                    if (_eotCompleteEvent.WaitOne())
                    {
                        bool cmdResult = CheckCommandResponse();
                        if (cmdResult)
                        {
                            _toutRaised = 0;
                        }
                        if (cmdResult && _curIOModule.DataChanged)
                        {
                            OnIOResponse(_curIOModule);
                        }
                        NextCommand(cmdResult);
                        ReadModule();
                    }
                }
                else
                {
                    // Response not complete, trigger timeout for wait on next part of response
                     TriggerTout(_curComJob.ResponseToutms);
                }
            }
        }
        #endregion
        #region EventHandling

        public event EventHandler<IcpConModuleEventArgs> IOResponseEvent;
        /// <summary>
        /// Builds the snapshot from copies and clears DataChanged, then runs the subscribers
        /// synchronously on the thread that handled the reply, so a slow subscriber delays the next
        /// command.
        /// </summary>
        private void OnIOResponse(IcpConModule ioModule)
        {
            if (ioModule == null)
            {
                throw new ArgumentNullException("ioModule");
            }

            IcpConModuleEventArgs args = new IcpConModuleEventArgs()
            {
                IOHandlerID = this.ID,
                Adr = ioModule.Adr,
                Inputs = ioModule.Inputs,
                Outputs = ioModule.Outputs,
                DigitalInput = ioModule.GetInputState(),
                DigitalOutput = ioModule.GetOutputState(),
                InputCounter = ioModule.GetInputCounter()
            };

            ioModule.DataChanged = false;
            var handler = IOResponseEvent;
            if(handler != null)
            {
                handler(this, args);
            }
        }


        public event EventHandler<IOModuleToutEventArgs> IOToutEvent;
        /// <summary>
        /// With no subscriber, the continue event is set here so ToutTimer does not block. A
        /// subscriber must call Set on ToutContinueEvent itself; otherwise the timer thread waits
        /// forever and polling stays halted.
        /// </summary>
        void OnIOTout(IOModuleToutEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            var handler = IOToutEvent;
            if (handler != null)
            {
                handler(this, args);
            }
            else
            {
                args.ToutContinueEvent.Set();
            }
        }

        public event EventHandler<EventArgs> TransmissionError;
        private void OnTransmissionError()
        {
            var handler = TransmissionError;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// DIChannelMax (-1) marks the position before the first and after the last input channel;
        /// DIChannelNone (-2) means there is no channel to read.
        /// </summary>
        private const int IOModuleNone = -1;
        public const int DIChannelNone = -2;
        public const int DIChannelMax = -1;

        private object _syncToutTimer = new object();
        private Timer _toutTimer;
        private int _toutRaised;

        private ManualResetEvent _eotCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private ManualResetEvent _interruptEvent = new ManualResetEvent(false);
        private ManualResetEvent _interruptCompletedEvent = new ManualResetEvent(false);

        private bool _disposed;
        private bool _running;
        private bool _dataReceived;
        private DconCmd _curCmd;
        private IcpConModule _curIOModule;
        private DconCmdState _cmdState;
        private ComJob _curComJob;
        private int _cmdFailedCount;

        /// <summary>
        /// The first three interrupt fields describe the requested one-off command. The
        /// _interrupted fields hold the poll it displaced, and _interruptedCmdState None means no
        /// interrupt is in progress.
        /// </summary>
        private IcpConModule _interruptIOModule;
        private bool _interruptResult;
        private DconCmdState _interruptCmdState = DconCmdState.None;
        private IcpConModule _interruptedIOModule;
        private bool _interruptedCmdResult;
        private DconCmdState _interruptedCmdState = DconCmdState.None;

        private ClearInputCounterCmd _clearInputCounter = new ClearInputCounterCmd();
        private ClearLatchedInputCmd _clearLatchedInput = new ClearLatchedInputCmd();
        private ReadInputCounterCmd _readInputCounter = new ReadInputCounterCmd();
        private ReadIOStatusCmd _readIOStatus = new ReadIOStatusCmd();
        private ReadLatchedDIStatusCmd _readLatchedDIStatus = new ReadLatchedDIStatusCmd();
        private ReadLatchedDIStatusExCmd _readLatchedDIStatusEx = new ReadLatchedDIStatusExCmd();
        private SetOutputCmd _setOuput = new SetOutputCmd();
        
        private IcpConModule[] _ioModules;
        private int _curIOModuleIndex = IOModuleNone;
        private int _curDIChannel = DIChannelNone;
        private IDconCmdSequence _cmdSequence;

        #endregion
    }
}
