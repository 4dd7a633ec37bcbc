/*
 * Drives an AT-command modem through a SerialCom port and presents it as a communication channel.
 * Connect opens the port, then Dial sends one combined init-and-dial command, checks its echo and
 * waits for a CONNECT line; on failure it hangs up and leaves the reason in ConnectError. Incoming
 * bytes arrive through the SerialCom RxData event and collect in a shared byte list under
 * _syncRxData. Before connection they wake the command waits; after connection they are passed on
 * through RxData and scanned for NO CARRIER, which closes the port and raises
 * ClosedByRemoteStation. A one-shot threading timer and two manual-reset events supply the
 * timeouts, and Eot from the port is forwarded only while connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;

namespace DispManager.Communication
{
    //<----------------------------------------------------------------->
    // ModemCom : IComChannel
    //-------------------------------------------------------------------

    class ModemCom : IComChannel, IDisposable
    {
        //<-----------------------------------------------------|-------->
        //                 Properties
        //<-----------------------------------------------------|-------->
        public int ConnectTimeout {get;set;}
        /// <summary>
        /// Both timeouts are milliseconds fed to the one-shot timer: ModemResponseTimeout bounds
        /// the wait for the first line after the dial command, ConnectTimeout the wait for the
        /// following line.
        /// </summary>
        public int ModemResponseTimeout {get;set;}
        /// <summary>
        /// Appended unchanged after the dial letter; Dial throws on null, and an empty string sends
        /// the dial letter with no number.
        /// </summary>
        public string CallNumber {get;set;}
        /// <summary>
        /// Inserted between "AT" and InitCmd in the dial command.
        /// </summary>
        public string ModemInitExt {get; set;}


        //<-----------------------------------------------------|-------->
        //                 Initialization
        //<-----------------------------------------------------|-------->
        #region Initiaization

        bool _disposed;
        /// <summary>
        /// Separate locks for ConnectError and State, because both are read and written from the
        /// caller thread and from SerialCom event threads.
        /// </summary>
        Object _syncErrMsg = new Object();
        Object _syncModemState = new Object();

        /// <summary>
        /// The handlers are hooked before InitSerialCom applies line settings, and the
        /// single-argument Timer constructor creates the timer disarmed, so no timeout fires until
        /// SetTimeOut arms it.
        /// </summary>
        public ModemCom()
        {
            ConnectError = "";
            State = ModemState.Idle; 
            CallNumber = "";
            ModemInitExt = "M0";
            ConnectTimeout = 60000;     // 60 seconds
            ModemResponseTimeout = 1000;  // 1 second
            //
            _serialCom = new SerialCom();
            _serialCom.Eot += Handle_SerialCom_Eot;
            _serialCom.RxData += Handle_SerialCom_RxData;
            InitSerialCom();
            //
            _threadTimerTout = new System.Threading.Timer(ThreadTimerToutTick);
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        void Dispose(bool disposing)
        {
            // _disposed is set only on the disposing path, so a second Dispose does nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_serialCom != null)
                        _serialCom.Dispose();
                    if (_threadTimerTout != null)
                        _threadTimerTout.Dispose();
                    _toutEvent.Dispose();
                    _modemResponseEvent.Dispose();
                    _threadTimerTout = null;
                    _disposed = true;
                }
            }
        }
        #endregion

        //<-----------------------------------------------------|-------->
        //                 IComChannel Public Methods
        //<-----------------------------------------------------|-------->
        #region IComChannel 

        public bool IsConnected   // interface IComChannel
        {
            // Follows modem state rather than port state: true only from a CONNECT reply until
            // HangUp or NO CARRIER returns the state to Idle.
            get{return this.State == ModemState.Connected;}
        }

        public bool IsBusy // interface IComChannel
        {
            get { return _serialCom.IsBusy; }
        }

        public string Description // interface IComChannel; port
        {
            get 
            { 
                String desc = "Modem " +
                               "Port " + _serialCom.PortName;
                return desc;
            }
        }

        /// <summary>
        /// Dial reports its own failures: HandleErrMsg has already set ConnectError and hung up, so
        /// only the port close remains here. Dial's precondition exceptions are not caught and
        /// reach the caller.
        /// </summary>
        public bool Connect()   // interface IComChannel
        {

            if (!_serialCom.Connect())
            {
                // Propagate SerialCom Connect Error
                ConnectError = _serialCom.ConnectError;
                return false;
            }
            if (!Dial())
            {
                _serialCom.Close();
                return false;
            }
            return true;
        }


        public void Disconnect() // interface IComChannel
        {
            this.Close();
        }

        public void TransmitAsync(byte[] buffer, int offset, int count) // interface IComChannel
        {
            // Instead of throwing, failure is reported through Eot on the calling thread, so a
            // caller waiting for Eot still gets one.
            if (!this.IsConnected)
            {
                ComChannelEotResultEventArgs eotArgs = new ComChannelEotResultEventArgs(false, "Not Connected");
                this.OnEot(eotArgs);
                return;
            }
            _serialCom.TransmitAsync(buffer, offset, count);
        }

        public byte[] Read()
        {
            // Hands over all collected bytes and empties the list; returns an empty array when
            // nothing is waiting.
            return ReadRxData();
        }

        public void ClearReadBuffer()
        {
            // Both buffers are cleared: the port's and the bytes already moved into _rxData.
            _serialCom.ClearReadBuffer();
            ClearRxData();
        }
 
        #endregion

        //
        // Comm events
        //

        public event EventHandler<ComChannelEotResultEventArgs> Eot;
        public event EventHandler<EventArgs> RxData;
        public event EventHandler<ComChannelClosedEventArgs> ClosedByRemoteStation;

        void OnEot(ComChannelEotResultEventArgs e) 
        {
            if (e == null) throw new ArgumentNullException("e");
            // The delegate is copied first so an unsubscribe between the null check and the call
            // cannot leave a null handler.
            EventHandler<ComChannelEotResultEventArgs> handler = this.Eot;
            if (handler != null) handler(this, e);
        }
            
        void OnRxData() 
        {
            EventHandler<EventArgs> handler = this.RxData;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        void OnClosedByRemoteStation (ComChannelClosedEventArgs e) 
        {
            EventHandler<ComChannelClosedEventArgs> handler = this.ClosedByRemoteStation;
            if (handler != null) handler(this, e);
        }


        //<-----------------------------------------------------|-------->
        //                 Private Methods
        //<-----------------------------------------------------|-------->
        #region private 

        static readonly string CmdSuffix = "\r\n";
        /// <summary>
        /// The dial command is built as AtCmd + ModemInitExt + InitCmd + DialCmd + CallNumber; with
        /// the defaults and CallNumber "123" that gives "ATM0E1Q0V1X4D123" followed by CmdSuffix.
        /// </summary>
        static readonly string InitCmd = "E1Q0V1X4"; 
        static readonly string ModemEsc = "+++";
        static readonly string AtCmd = "AT";
        static readonly string DialCmd = "D";
        static readonly string HangUpCmd = "H0";
        static readonly string RespOk = "OK";
        static readonly string RespError = "ERROR";
        static readonly string RespRing = "RING";
        static readonly string RespConnect = "CONNECT";
        static readonly string RespNoCarrier = "NO CARRIER";
        static readonly string RespNoDialTone = "NO DIALTONE";
        static readonly string RespBusy = "BUSY";
        static readonly string RespDialLocked = "DIAL LOCKED";
        static readonly string RespNoAnswer = "NO ANSWER";
        static readonly string RespDelayed = "DELAYED";  // For CompuServe
        // Lines from modem that include a preceeding CR & LF, and end with a CR & LF
        static readonly string NoCarrierMsg = "\r\n" + RespNoCarrier + "\r\n";

        /// <summary>
        /// Moves Idle, then Dial, WaitConnect and Connected during Dial; HangUp and a detected NO
        /// CARRIER return it to Idle, and Dial refuses to start from any other state.
        /// </summary>
        enum ModemState {Idle, Dial, WaitConnect, Connected};  
        SerialCom _serialCom;   // contains serial port methods
        System.Threading.Timer _threadTimerTout;
        Object _syncRxData = new Object();
        ModemState _modemState;
        /// <summary>
        /// _toutEvent is set by the timer tick; _modemResponseEvent by each chunk received while
        /// not connected. WaitModemLine blocks on both.
        /// </summary>
        ManualResetEvent _toutEvent = new ManualResetEvent(false);
        ManualResetEvent _modemResponseEvent = new ManualResetEvent(false);
        /// <summary>
        /// All received bytes are held here until ReadRxData or ClearRxData empties it; every
        /// access goes through _syncRxData.
        /// </summary>
        List<byte> _rxData = new List<byte>();
        /// <summary>
        /// Holds the last command without its suffix so GetModemResponse can recognise the modem's
        /// echo of it.
        /// </summary>
        String _modemCmd = string.Empty;
        String _modemResponse = string.Empty;


        public string ConnectError     // thread safe method
        {
            get
            {
                bool lockTaken = false;
                Object lockObj = _syncErrMsg;
                try 
                {
                    // Monitor.Enter with lockTaken is the expanded form of a lock statement: Exit
                    // runs only if the lock was actually acquired.
                    Monitor.Enter(lockObj, ref lockTaken); // syncronize instance
                    return _connectError;
                }
                finally { if (lockTaken) Monitor.Exit(lockObj);}
            }
            private set
            {
                bool lockTaken = false;
                Object lockObj = _syncErrMsg;
                try 
                {
                    Monitor.Enter(lockObj, ref lockTaken); // syncronize instance
                    _connectError = value;
                }
                finally { if (lockTaken) Monitor.Exit(lockObj);}
            }
        }

        ModemState State     // thread safe 
        {
            get
            {
                bool lockTaken = false;
                Object lockObj = _syncModemState;
                try
                {
                    Monitor.Enter(lockObj, ref lockTaken);
                    return _modemState;
                }
                finally { if (lockTaken) Monitor.Exit(lockObj);}
            }
            set
            {
                bool lockTaken = false;
                Object lockObj = _syncModemState;
                try 
                {
                    Monitor.Enter(lockObj, ref lockTaken); // syncronize instance
                    _modemState = value;
                }
                finally { if (lockTaken) Monitor.Exit(lockObj);}
            }
        }

        // properties of _serialCom

        public String PortName
        {
            // These forward straight to SerialCom. InitSerialCom writes defaults in the
            // constructor, so values set afterwards replace them.
            get { return _serialCom.PortName; }
            set { _serialCom.PortName = value; }
        }
        public int BaudRate
        {
            get { return _serialCom.BaudRate; }
            set { _serialCom.BaudRate = value; }
        }
        public Parity Parity
        {
            get { return _serialCom.Parity; }
            set { _serialCom.Parity = value; }
        }
        public int DataBits
        {
            get { return _serialCom.DataBits; }
            set { _serialCom.DataBits = value; }
        }
        public StopBits StopBits
        {
            get { return _serialCom.StopBits; }
            set { _serialCom.StopBits = value; }
        }
        public Handshake Handshake
        {
            get { return _serialCom.Handshake; }
            set { _serialCom.Handshake = value; }
        }
        public Boolean RtsEnable
        {
            get { return _serialCom.RtsEnable; }
            set { _serialCom.RtsEnable = value; }
        }
        public int ReadTimeout
        {
            get { return _serialCom.ReadTimeout; }
            set { _serialCom.ReadTimeout = value; }
        }
        public int WriteTimeout
        {
            get { return _serialCom.WriteTimeout; }
            set { _serialCom.WriteTimeout = value; }
        }

        void Close()
        {
            // Hangs up only when the port is open; HangUp's three one-second sleeps make this
            // block for about three seconds.
            if (_serialCom != null && _serialCom.IsConnected)
            {
                HangUp();
                _serialCom.Close();
            }
        }
  
        void InitSerialCom()
        {
            this.BaudRate = 115200;
            this.Parity = Parity.None;
            this.DataBits = 8;
            this.StopBits = StopBits.One;
            // Dial switches this RTS/CTS handshake off only while the dial command is sent, then
            // restores it.
            this.Handshake = Handshake.RequestToSend;
        }

        void Handle_SerialCom_RxData(object sender, EventArgs e)
        {
            // Before connection, every chunk is treated as modem output: it is queued, the pending
            // timeout is disarmed, and the waiting command loop is woken to check for a full line.
            if (this.State != ModemState.Connected)
            {
                // unsolicited modem output (ring, etc.)
                byte[] rxData = _serialCom.Read();
                AddRxData(rxData,rxData.Length);
                this.ResetTimeOut();
                _modemResponseEvent.Set();
                return;
            }
            // in connected state
            bool noCarrier;
            // Reading, appending and scanning happen under one lock, so ReadRxData on another
            // thread cannot take part of the buffer between the append and the NO CARRIER check.
            lock (_syncRxData)
            {
                byte[] rxData = _serialCom.Read();
                AddRxData(rxData,rxData.Length);
                noCarrier = this.NoCarrier();
            }
            if (noCarrier) // check for "no carrier" message
            {
                // NoCarrier has already removed the message, so the RxData raised next lets
                // listeners read any data that arrived before it. ClosedByRemoteStation follows.
                _serialCom.Close();
                this.State = ModemState.Idle;
                this.OnRxData();
                this.OnClosedByRemoteStation(new ComChannelClosedEventArgs(true));
                return;
            }
            this.OnRxData();
        }

        void Handle_SerialCom_Eot(object sender, ComChannelEotResultEventArgs e)
        {
            // Transmits made while dialing or after HangUp has set Idle produce no Eot for
            // listeners.
            if (this.State == ModemState.Connected)
                this.OnEot(e);
        }


        //----------------------------------------- ModemCom
        //
        // Dial the call number and wait for the connection
        //------------------------------------------------------
        bool Dial()
        {
            if (this.CallNumber == null)
                throw new ArgumentNullException("CallNumber == null");
            if (this.State != ModemState.Idle)
                throw new InvalidOperationException("Modem not Idle");

            this.State = ModemState.Dial;

            // Disable flow control
            Handshake saveHandshake = this.Handshake;
            this.Handshake = System.IO.Ports.Handshake.None;
            // send dial command
            string cmd = ModemCom.AtCmd + this.ModemInitExt + ModemCom.InitCmd + ModemCom.DialCmd + this.CallNumber;
            if (!SendModemCmd(cmd))
            {
                HandleErrMsg("Not Responding");
                this.Handshake = saveHandshake;
                return false;
            }
            this.Handshake = saveHandshake;

            bool rxEcho;
            // An echo is required. The response is the line right after the echo, or empty if the
            // echo was the last line: "cmd\r\nERROR\r\n" gives "ERROR" and fails, "cmd\r\n" gives
            // "" and continues. Without an echo, the error is "Echo Incorrect".
            string response = GetModemResponse(ReadRxData(), out rxEcho); 
            if (rxEcho == false)
            {
                HandleErrMsg("Echo Incorrect");
                return false;
            }
            if (response != "")
            {
                HandleErrMsg(response);
                return false;
            }
            this.State = ModemState.WaitConnect;
            // Any complete line of modem output ends this wait, not only CONNECT, so the text is
            // checked below.
            // ConnectTimeout is 60000 ms by default.
            if (!WaitModemConnect())
            {
                HandleErrMsg("Connection Timeout");
                return false;
            }
            // The echo is normally gone by now, so the result is the last line received. IndexOf
            // accepts any line containing CONNECT, such as one followed by a speed; any other
            // line, such as BUSY, becomes ConnectError.
            response = GetModemResponse(ReadRxData(), out rxEcho); 
            if (response.IndexOf(ModemCom.RespConnect) >= 0)
            {
                this.State = ModemState.Connected;
                ConnectError = "";
                return true;
            }
            HandleErrMsg(response);
            return false;
        }

 
        /// <summary>
        /// Returns true as soon as one complete line arrives within ModemResponseTimeout; the
        /// content is judged later by GetModemResponse.
        /// </summary>
        bool SendModemCmd(String cmd)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            _modemCmd = cmd;
            cmd += ModemCom.CmdSuffix;  // "\r\n"
            byte[] txData = Encoding.ASCII.GetBytes(cmd);
            // The response event is reset and the port buffer cleared before transmitting, so
            // earlier modem output cannot satisfy the wait. The wait ends once a complete line has
            // been received.
            _modemResponseEvent.Reset();
            _serialCom.ClearReadBuffer();
            _serialCom.TransmitAsync(txData,0,txData.Length);
            return WaitModemLine(ModemResponseTimeout);
        }

        /// <summary>
        /// Lines are split on CR and LF with empty ones removed. rxEcho becomes true when a line
        /// equals _modemCmd, and the loop stops one line later. Null input gives "" with rxEcho
        /// false.
        /// </summary>
        string GetModemResponse(byte[] rxData, out bool rxEcho)
        {
            String rsp = String.Empty;
            rxEcho = false;
 
            if (rxData == null)
                return rsp;  // empty string
            
            String rxStr = Encoding.ASCII.GetString(rxData); 
            String[] strArray = rxStr.Split(new char[]{'\r','\n'},StringSplitOptions.RemoveEmptyEntries);
            foreach (String str in strArray)
            {
                rsp = str;
                if (str == _modemCmd)
                {
                    rxEcho = true;
                    rsp = "";  // overwrite echo response with empty string (a good response)
                }
                else if (rxEcho)
                    break;  // discard the rest of responses after the command echo response
            }
            return rsp;
        }

        bool WaitModemConnect()
        {
            return WaitModemLine(ConnectTimeout);
        }

        /// <summary>
        /// Each received chunk disarms the timer, so it is armed again for every wait.
        /// </summary>
        bool WaitModemLine(int timeout)
        {
            // Index 0 is the timeout. Every chunk rearms the full timeout on the next pass, so the
            // limit measures silence since the last chunk: with ConnectTimeout 60000, chunks every
            // 50 seconds without a full line keep the wait going.
            WaitHandle[] waitH = {_toutEvent, _modemResponseEvent};
            int index;
            do
            {
                SetTimeOut(timeout);
                index = WaitHandle.WaitAny(waitH);
                // Resetting after each wake makes the next WaitAny block until new data or the
                // timeout arrives.
                _modemResponseEvent.Reset();
            } while (index != 0 && !RxLineReceived());
            this.ResetTimeOut();
            // Index 0 is _toutEvent, so false means no complete line arrived within the timeout.
            return (index == 0)? false : true;
        }

        bool RxLineReceived()
        {
            lock (_syncRxData)
            {
                // Leading CR/LF is trimmed, so a terminator must follow at least one character:
                // "\r\nOK" gives false, "\r\nOK\r\n" gives true. Nothing is consumed.
                String rxStr = Encoding.ASCII.GetString(_rxData.ToArray()).TrimStart('\r', '\n');
                return rxStr.IndexOfAny(new char[]{'\r','\n'}) > 0;
            }
        }

        /// <summary>
        /// Callers hold _syncRxData. ASCII decoding yields one char per byte, so the string index
        /// is also the byte index for RemoveRange. Only the first occurrence is removed.
        /// </summary>
        bool NoCarrier()
        {
            bool noCarrier = false;
            String rxStr = Encoding.ASCII.GetString(_rxData.ToArray());
            int index = rxStr.IndexOf(ModemCom.NoCarrierMsg);
            if (index >= 0)
            {
                // delete the no carrier message
                _rxData.RemoveRange(index, ModemCom.NoCarrierMsg.Length);
                noCarrier = true;
            }
            return noCarrier;
        }

        void HangUp()
        {
            // Setting Idle first sends later incoming bytes down the unconnected path and keeps
            // this method's own transmits from raising Eot.
            this.State = ModemState.Idle;
            // "+++" goes out alone with a second of silence before and after it (the modem's guard
            // time), or an online modem takes it as data; then "ATH0\r\n". The last 1 second sleep
            // gives the modem time to act before the port is closed by the caller.
            byte[] escData = Encoding.ASCII.GetBytes(ModemCom.ModemEsc);
            System.Threading.Thread.Sleep(1000);
            _serialCom.TransmitAsync(escData, 0, escData.Length);
            System.Threading.Thread.Sleep(1000);
            string cmd = ModemCom.AtCmd + ModemCom.HangUpCmd + ModemCom.CmdSuffix;
            byte[] txData = Encoding.ASCII.GetBytes(cmd);
            _serialCom.TransmitAsync(txData,0,txData.Length);
            System.Threading.Thread.Sleep(1000);
        }

        void ThreadTimerToutTick(Object state)
        {
            try
            {
                // Disarming before signalling keeps the one-shot timer off until SetTimeOut arms
                // it again.
                ResetTimeOut();
                _toutEvent.Set();
            }
            catch(Exception e) { throw e;}
        }

        //<--------------------------------------------------------|----->
        //                      Timeout Handling
        //<--------------------------------------------------------|----->

        void SetTimeOut(int tout)
        {
            // The lock on the timer orders Change calls from the waiting thread against
            // ResetTimeOut calls from the receive handler. Resetting _toutEvent first stops an
            // earlier timeout from ending the new wait; a period of -1 makes the timer fire once.
            lock (_threadTimerTout)
            {
                _toutEvent.Reset();
                _threadTimerTout.Change(tout, -1);
            }
        }

        void ResetTimeOut()
        {
            lock(_threadTimerTout)
            { 
                _threadTimerTout.Change(-1,-1);
            }
        }

        /// <summary>
        /// Copies only the first count bytes, so a buffer longer than the data adds nothing extra.
        /// </summary>
        void AddRxData(byte[] buffer, int count)
        {
            byte[] dat;
            lock (_syncRxData) 
            {
                dat = new byte[count];
                Array.Copy(buffer, dat, count);
                _rxData.AddRange(dat);
            }
        }

        void ClearRxData()
        {
            lock (_syncRxData)
            {
                _rxData.Clear();
            }
        }

        byte[] ReadRxData()
        {
            byte[] data;
            // Copying and clearing under one lock means bytes appended concurrently land either in
            // this result or in the next read, never lost between.
            lock (_syncRxData)
            {
                data = _rxData.ToArray();
                _rxData.Clear();
            }
            return data;
        }

        private string _connectError = "";

        /// <summary>
        /// Leaves the modem Idle after hang-up; closing the port is left to Connect.
        /// </summary>
        void HandleErrMsg(String errMsg)
        {
            ConnectError = errMsg;
            HangUp();
            return;
        }      


        #endregion

    } 
}
