/*
 * Drives a digital IO module over a serial port (9600 baud, no handshake) and keeps its last
 * reported inputs in a five-element bool array. StartCom/Start connect the port named by SerPort,
 * reset the array and build a fresh ModuleIOHandler with one Module7051 at address 1 and a
 * LatchedHighSequ command sequence, then start it; StopCom/Stop stop that handler and disconnect.
 * Response events copy inputs into the array under a lock and raise DIOUpdatedEvent, while
 * GetDioState hands out a copy under the same lock. Timeout events show a message box on the
 * dispatcher thread and then set the event's ToutContinueEvent.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

using DispManager.Communication.IcpCon;
using DispManager.Components.Interfaces;

namespace DispManager.Communication.XC
{
    /// <summary>
    /// Verwaltet das digitale IO-Modul.
    /// </summary>
    class DIOHandler : DispatcherObject, IExtSerPortCmdTarget, IDIOHandler
    {
        #region Private Member
        /// <summary>
        /// Sizes _ioState and is also passed to Module7051 as its input count, so changing it
        /// changes both.
        /// </summary>
        private const int IO_COUNT = 5;
        /// <summary>
        /// IO-COM Channel-Instanz.
        /// </summary>
        private IComChannel _ioComChannel;
        /// <summary>
        /// SerielleSchnittstellen-Instanz.
        /// </summary>
        private SerialCom   _serCom;
        /// <summary>
        /// Module-IO-Instanz.
        /// </summary>
        private ModuleIOHandler _moduleIOHandler;
        /// <summary>
        /// Digitaler IO-Zustand.
        /// </summary>
        private bool[]      _ioState;
        /// <summary>
        /// COM-Port Name, mit dem das digitale IO-Modul verbunden ist.
        /// </summary>
        private string      _serPortName = "COM6";
        /// <summary>
        /// Fehlermeldung.
        /// </summary>
        private string      _errorMsg = "";
        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public DIOHandler()
        {
            // Erzeugen der seriellen Instanz
            _serCom             = new SerialCom();
            // The port name is not set here; Start copies _serPortName into it on every call, so a
            // new SerPort value takes effect on the next Start.
            _serCom.BaudRate    = 9600;
            _serCom.Handshake   = Handshake.None;
            // _ioComChannel and _serCom are the same object: the interface is used for
            // Connect/Disconnect and handed to ModuleIOHandler, the concrete type for PortName and
            // ConnectError.
            _ioComChannel       = _serCom;
            // Subscribed once for the object's lifetime; the handler stops the current
            // ModuleIOHandler when the remote side closes the channel.
            _ioComChannel.ClosedByRemoteStation += new EventHandler<ComChannelClosedEventArgs>(HandleIOComChannelClosedByRemoteStation);
    
            // The array must exist before ClearIOState, which locks on it.
            _ioState = new bool[IO_COUNT];
            ClearIOState();
        }

        #endregion

        #region Implementations IExtSerPortCmdTarget

        /// <summary>
        /// IExtSerPortCmdTarget.TargetName.
        /// </summary>
        public string TargetName { get { return "DIO Modul"; } }

        /// <summary>
        /// IExtSerPortCmdTarget.SerPort.
        /// </summary>
        public string SerPort { get { return _serPortName; } set { _serPortName = value; } }

        /// <summary>
        /// IExtSerPortCmdTarget.Description.
        /// </summary>
        public string Description { get { return "Legen Sie den COM-Port fest, an dem das digitale IO Modul angeschlossen ist."; } }

        #endregion

        #region Implementations IDIOHandler

        /// <summary>
        /// IDIOHandler.ErrorMsg.
        /// </summary>
        public string ErrorMsg { get { return _errorMsg; } }

        /// <summary>
        /// IDIOHandler.Activated.
        /// </summary>
        public bool Activated { get; private set; }

        /// <summary>
        /// IDIOHandler.StartCom.
        /// </summary>
        /// <returns></returns>
        public bool StartCom()
        {
            // On failure the error text comes from the serial object's ConnectError and Activated
            // stays false.
            if(!Start())
            {
                _errorMsg = _serCom.ConnectError;
                Activated = false;
                return false;
            }
            Activated = true;
            return true;
        }

        /// <summary>
        /// IDIOHandler.StopCom.
        /// </summary>
        public void StopCom()
        {
            // Activated is cleared before stopping, so it reads false even if no handler was ever
            // created.
            Activated = false;
            Stop();
        }

        #endregion

        /// <summary>
        /// IO-Zustand hat sich verändert.
        /// </summary>
        public event EventHandler<EventArgs> DIOUpdatedEvent;

        /// <summary>
        /// Event ausschicken.
        /// </summary>
        protected virtual void OnDIOUpdated()
        {
            // Copying the delegate to a local keeps the null check and the call on the same list
            // even if a subscriber detaches in between.
            EventHandler<EventArgs> tempDIOUpdatedEvent = this.DIOUpdatedEvent;
            if (tempDIOUpdatedEvent != null)
                tempDIOUpdatedEvent(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Startet den IO-Handler.
        /// </summary>
        public bool Start()
        {
            // Disposes and detaches any handler from an earlier Start, so a restart does not leave
            // two handlers raising events.
            CleanUpModuleIOHandler();
            _serCom.PortName = _serPortName;
            // If Connect fails, no new handler is built and the caller reads ConnectError.
            if(!_ioComChannel.Connect())
                return false;
            // Clears inputs left from an earlier session before polling restarts.
            ClearIOState();
            InitModuleIOHandler();
            // Events are wired in InitModuleIOHandler before this call, so the first responses are
            // already caught.
            _moduleIOHandler.Start();
            return true;
        }

        /// <summary>
        /// Beendet den IO-Handler.
        /// </summary>
        public void Stop()
        {
            // If no handler has been created yet, returns without touching the channel.
            if (_moduleIOHandler == null)
                return;
            // Polling stops before the channel is disconnected.
            _moduleIOHandler.Stop();
            _ioComChannel.Disconnect();
        }

        /// <summary>
        /// SChließt den IO-Handler.
        /// </summary>
        public void Close()
        {
            // Only disposes and detaches the handler; the channel is not disconnected here.
            this.CleanUpModuleIOHandler();
        }

        /// <summary>
        /// Frägt den digitalen IO-Zustand ab.<br/>
        /// </summary>
        public bool[] GetDioState()
        {
            // Returns a copy, so callers cannot change the shared array; the copy is taken under
            // the same lock the response handler uses.
            bool[] state = new bool[_ioState.Length];
            lock (_ioState)
            {
                _ioState.CopyTo(state, 0);
                return state;
            }
        }

        #region Private member

        /// <summary>
        /// <see cref="ModuleIOHandler"/> aufräumen.
        /// </summary>
        private void CleanUpModuleIOHandler()
        {
            if (_moduleIOHandler != null)
            {
                // Delegates built with new compare equal by target and method, so the -= lines
                // remove the handlers added in InitModuleIOHandler.
                _moduleIOHandler.Dispose();
                _moduleIOHandler.IOResponseEvent -= new System.EventHandler<DispManager.Communication.IcpCon.IcpConModuleEventArgs>(HandleModuleIOResponseEvent);
                _moduleIOHandler.IOToutEvent -= new System.EventHandler<DispManager.Communication.IcpCon.IOModuleToutEventArgs>(HandlerModuleIOToutEvent);
            }
        }

        /// <summary>
        /// <see cref="ModuleIOHandler"/> initialisieren.
        /// </summary>
        private void InitModuleIOHandler()
        {
            // In any case
            _moduleIOHandler = new ModuleIOHandler(_ioComChannel, _serPortName);

            // The handler gets a 2000 ms response timeout.
            _moduleIOHandler.ResponseToutms = 2000;

            List<IcpConModule> modules = new List<IcpConModule>();
            // 1st Unit (Adr 1)
            modules.Add(new Module7051(1, IO_COUNT));

            // One module in the list, at address 1 with IO_COUNT inputs.
            _moduleIOHandler.IOModules = modules.ToArray();
            _moduleIOHandler.CmdSequence = new LatchedHighSequ();
            
            // Attached after each new handler is created and detached in CleanUpModuleIOHandler.
            _moduleIOHandler.IOResponseEvent += new System.EventHandler<DispManager.Communication.IcpCon.IcpConModuleEventArgs>(HandleModuleIOResponseEvent);
            _moduleIOHandler.IOToutEvent += new System.EventHandler<DispManager.Communication.IcpCon.IOModuleToutEventArgs>(HandlerModuleIOToutEvent);
        }

        /// <summary>
        /// Setze das IO-Zustandarray auf nicht gesetzt.
        /// </summary>
        private void ClearIOState()
        {
            // Locking keeps a reset from interleaving with a response handler copying inputs.
            lock (_ioState)
            {
                for (int i = 0; i < _ioState.Length; i++)
                    _ioState[i] = false;
            }
        }

        /// <summary>
        /// Handler des COM-Kanalereignisses.
        /// </summary>
        /// <param name="sender">Absender.</param>
        /// <param name="e">Argumente des Ereignisses.</param>
        private void HandleIOComChannelClosedByRemoteStation(object sender, ComChannelClosedEventArgs e)
        {
            // Stops polling on the current handler when the remote station closes the channel.
            _moduleIOHandler.Stop();
        }

        /// <summary>
        /// IcpCon-Handlerereignishandler.
        /// Up-Dated den Zustand des digitalen IO´s.
        /// </summary>
        /// <param name="sender">Absender.</param>
        /// <param name="e">Argumente.</param>
        private void HandleModuleIOResponseEvent(object sender, IcpConModuleEventArgs e)
        {
            lock (_ioState)
            {
                // Copies only the first min(e.Inputs, 5) entries: with 7 reported inputs, indices
                // 5 and 6 are ignored; with 3, entries 3 and 4 keep their previous values.
                for (int i = 0; i < e.Inputs; i++)
                    if (i < _ioState.Length)
                        _ioState[i] = e.DigitalInput[i];
            }
            // Raised after the lock is released, so subscribers run without holding it.
            OnDIOUpdated();
        }

        /// <summary>
        /// IcpCon-Handlerereignishandler.
        /// Meldet ein nicht reagierendes IO-Modul.
        /// </summary>
        /// <param name="sender">Absender.</param>
        /// <param name="e">Argumente.</param>
        private void HandlerModuleIOToutEvent(object sender, IOModuleToutEventArgs e)
        {
            // Meldung im UI-Thread
            if (Dispatcher.CheckAccess())
            {
                // MessageBox.Show blocks until the user closes it, so ToutContinueEvent is set
                // only afterwards.
                MessageBox.Show(String.Format("Das DIO Modul mit Adresse {0}\r\nan Interface {1}\r\nreagiert nicht!", e.Adr, e.IOHandlerID), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
                e.ToutContinueEvent.Set();
            }
            else
            {
                // Off the dispatcher thread the handler re-posts itself with BeginInvoke, which
                // returns at once; the queued call then passes CheckAccess and shows the message.
                Action<object, IOModuleToutEventArgs> method = new Action<object, IOModuleToutEventArgs>(HandlerModuleIOToutEvent);
                Dispatcher.BeginInvoke(method, sender, e);
            }
        }

        #endregion 
    }
}
