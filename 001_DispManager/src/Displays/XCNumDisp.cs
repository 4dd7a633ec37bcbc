/*
 * Drives a numeric display board over a single communication channel keyed 100 and passes each
 * telegram it sends here to a TCP sub-display handler as well. Init sets the zoom steps, builds an
 * empty table of S302Disp devices, runs the InitDisplays hook and creates the sub-display handler,
 * whose own Init waits for the first Activate. When the channel reports a connection, a pending
 * brightness "$L" command goes out first, followed by each device's command at its table address.
 * Later brightness-timer events send further "$L" commands to the addresses from GetBaseAdr.
 * Subclasses fill the table and shape the telegrams through the virtual hooks and
 * FormatNumDispValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DispManager.Communication;
using DispManager.Components;
using DispManager.Components.Data;
using DispManager.Components.Storage;
using DispManager.Dialogs;
using DispManager.Displays.Components;
using DispManager.Displays.Helper;
using DispManager.Displays.Interfaces;
using Pelmeto.S302;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Displays.EventAruments;

namespace DispManager.Displays
{
    public class XCNumDisp : ComChannelDisp, IComDocument, ITcpSubDisplays, IBrightnessTimerClient
    {
        /// <summary>
        /// Key of the only channel this document registers; every SendData call in this class
        /// targets it.
        /// </summary>
        protected const int MAIN_CONNECTION = 100;

        /// <summary>
        /// Cleared on the first Activate so the sub-display handler's Init runs only once.
        /// </summary>
        private bool _firstActivate = true;

        /// <summary>
        /// Created by InitSubDisplays during Init; Close and SendToSubDisplays use it without a
        /// null check, so they rely on Init having run.
        /// </summary>
        private TcpSubDisplayHandler _subDisplayHandler = null;

        /// <summary>
        /// Maps each S302Disp to its bus address; InitNumDispAdr replaces it with an empty table on
        /// Init and on InitConnection.
        /// </summary>
        protected DeviceAdrTable<S302Disp> _numDispAdr = null;

        /// <summary>
        /// Set only through the BrightnessTimer property, which moves the event subscription along
        /// with it.
        /// </summary>
        IBrightnessTimer _brightnessTimer = null;

        public XCNumDisp()
        {
            DocMainWindowVM.XcBoard = true;
            // Arms the brightness command so that the first successful connection sends it.
            SendInit = true;
        }


        /// <summary>
        /// True while the "$L" brightness command is still owed to the display; SendInitData clears
        /// it and InitConnection sets it again.
        /// </summary>
        protected bool SendInit
        {
            get;
            private set;
        }

        /// <summary>
        /// InitNumDispAdr runs before InitDisplays so the subclass hook finds a fresh device table;
        /// InitSubDisplays comes last.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The zoom control moves in steps of 0.1, shown with one decimal place.
            DocumentVM.ZoomTickFrequency = 0.1;
            DocumentVM.ZoomDecPlace = 1;
            InitMainWindow();
            InitNumDispAdr();
            InitDisplays();
            InitSubDisplays();
        }

        protected override void Close()
        {
            // Detaching the handler keeps the timer from sending to a closed document.
            if (_brightnessTimer != null)
            {
                _brightnessTimer.BrightnessEvent -= HandleBrightnessTimer;
            }
            // Throws if Init never ran, because the handler is only created there.
            _subDisplayHandler.Close();
            base.Close();
        }


        public override void Activate()
        {
            base.Activate();
            if (_firstActivate)
            {
                // !!! TCP-Subcontrollers can only be initialized after GPH-Initialization was done !!!
                _subDisplayHandler.Init();
                _firstActivate = false;
            }
        }


        protected override void InitMainWindow()
        {
            base.InitMainWindow();
        }

        protected override void InitComChannelKeys()
        {
            ComChannelKeys.Clear();
            // Exactly one channel key is registered, so Connect, ConnectAsync and Disconnect
            // handle only this connection.
            ComChannelKeys.Add(MAIN_CONNECTION);
        }

        /// <summary>
        /// Connection establishment with displayDisp
        /// </summary>
        protected override void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            base.HandleConnectionStateChanged(sender, e);
            // _connected is set by the base handler, which is why that call comes first.
            if (_connected)
            {
                // Brightness is sent before the display contents so the board is dimmed correctly
                // before anything appears.
                if (SendInit)
                {
                    SendInitData();
                }

                // The full device data is resent on every connect, not only the first one.
                SendToDisp();
            }
        }

        protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
        {
            base.HandleTransmissionCompleted(sender, e);
        }


        private void SendInitData()
        {
            // The flag is cleared before sending, so a failure in the loop does not cause a resend
            // on the next connect.
            SendInit = false;
            // Example: a configured brightness of 7 gives "$L7", sent once per base address on the
            // channel and to the sub-displays.
            string cmd = "$L";
            cmd = cmd + DisplayInfo.ViewInfo.Brightness.ToString();

            foreach (string adr in GetBaseAdr())
            {
                SendData(cmd, adr, MAIN_CONNECTION);
                SendToSubDisplays(cmd, adr);
            }
        }

        private void InitSubDisplays()
        {
            _subDisplayHandler = new TcpSubDisplayHandler(DisplayInfo.TcpSubComInfo, 10, 5);
            _subDisplayHandler.ConnectDone += new EventHandler<TcpConnectionEventArgs>(HandleSubDisplayConnectDone);
            _subDisplayHandler.ReconnectAborted += new EventHandler<TcpConnectionEventArgs>(HandleSubDisplayReconnectAborted);
        }

        protected virtual void InitNumDispAdr()
        {
            _numDispAdr = new DeviceAdrTable<S302Disp>();
        }

        protected virtual void InitDisplays()
        {
        }

        /// <summary>
        /// Widens every display to match the widest one. Example: widths 40, 60 and 50 all become
        /// 60. An empty table changes nothing, and the first display with the maximum width is the
        /// one that is skipped.
        /// </summary>
        protected void EqualizeNumDispSize() 
        {
            S302Disp maxDisp = null;
            double maxWidth = 0;
            foreach (S302Disp disp in _numDispAdr.GetDevices())
            {
                if (disp.Width > maxWidth)
                {
                    maxWidth = disp.Width;
                    maxDisp = disp;
                }
            }
            foreach (S302Disp disp in _numDispAdr.GetDevices())
            {
                if (disp != maxDisp)
                {
                    disp.Width = maxWidth;
                }
            }
        }


        #region IProjectDocument

        /// <summary>
        /// Sends only the device data; the brightness command goes out on connect or from the
        /// timer.
        /// </summary>
        public void Send()
        {
            SendToDisp();
        }

        public void Receive()
        {
            // Receiving is not supported, which matches CanReceive returning false.
            throw new InvalidOperationException();
        }

        public void Connect()
        {
            ConnectAsync();
        }

        public void ConnectAsync()
        {
            // Returns without doing anything while a connection attempt is already running.
            if (_connectingInProgress) { return; }

            _connectingInProgress = true;
            ComChannelClient.ConnectAsync(ComChannelKeys.ToArray());
        }

        public override bool Connect(out List<string> failedComDescriptions)
        {
            return ComChannelClient.Connect(ComChannelKeys.ToArray(), out failedComDescriptions);
        }

        public void Disconnect(bool closeComChannel = true)
        {
            foreach (int key in ComChannelKeys)
            {
                ComChannelClient.Disconnect(key, closeComChannel);
            }
        }

        public void InitConnection()
        {
            // Resets the channel, arms the brightness command again and empties the device table;
            // InitDisplays is not rerun here.
            InitComChannel();
            SendInit = true;
            InitNumDispAdr();
        }

        public bool Connected
        {
            get { return _connected; }
        }

        public bool CanSend
        {
            get { return true; }
        }

        public bool CanReceive
        {
            get { return false; }
        }

        public override IOMode ComMode
        {
            get { return DisplayInfo.ComInfo.IOMode; }
        }


        #endregion IProjectDocument


        protected void SendToDisp()
        {
            SendNumDispData();
        }

        /// <summary>
        /// Sends each device's current command to its table address, both over the channel and to
        /// the sub-displays.
        /// </summary>
        protected virtual void SendNumDispData()
        {
            foreach (S302Disp disp in _numDispAdr.GetDevices())
            {
                string cmd = disp.CtrlUnit.Command;
                string adr = _numDispAdr.GetAdr(disp);
                if (cmd == String.Empty)
                {
                    // An empty command is replaced by one space, so the telegram always carries at
                    // least one character.
                    cmd = " ";
                }
                SendData(cmd, adr, MAIN_CONNECTION);
                SendToSubDisplays(cmd, adr);
            }
        }

        /// <summary>
        /// Response to incomming COM-Telegrams due to receiving a TransmissionCompleted-Event
        /// </summary>
        /// <param name="comProtocol"></param>
        protected override void ProcessComResponse(IComProtocolEx comProtocol)
        {
            // Completed transmissions of these two protocol types need no follow-up; any other
            // type throws.
            if (comProtocol is OnlineTextComProtocolEx || comProtocol is RawDataComProtocolEx)
            {
                return;
            }
            else
            {
                throw new InvalidOperationException("ComProtocol unknown");
            }
        }

        protected void SendToSubDisplays(string data, string adr)
        {
            _subDisplayHandler.SendData(data, adr);
        }

        public List<TcpConnectionInfo> DispConnectionInfo
        {
            get
            {
                // Returns an empty list before Init has created the handler; the setter has no
                // such guard.
                if (_subDisplayHandler == null) { return new List<TcpConnectionInfo>(); }
                return _subDisplayHandler.DispConnectionInfo;
            }
            set
            {
                _subDisplayHandler.DispConnectionInfo = value;
            }
        }


        private void HandleSubDisplayConnectDone(object sender, TcpConnectionEventArgs e)
        {
            // Successful connects are ignored; only failures produce a message box.
            if (e.Connected) { return; }
            if (Dispatcher.CheckAccess())
            {
                MessageBox.Show(String.Format(DisplayDoc._resDisplayDoc.GetString("msgErrTcpSubConnection"), DocName, e.IpAdr, e.Port),
                                App.Resx.GetString("appName"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }
            else
            {
                // Calls from other threads are marshalled to the UI thread by queuing this same
                // handler with its arguments.
                Action<object, TcpConnectionEventArgs> action = HandleSubDisplayConnectDone;
                Dispatcher.BeginInvoke(action, sender, e);
            }
        }
        
        /// <summary>
        /// Reports each aborted reconnect with the document name, IP address and port, using the
        /// same thread marshalling.
        /// </summary>
        private void HandleSubDisplayReconnectAborted(object sender, TcpConnectionEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                MessageBox.Show(String.Format(DisplayDoc._resDisplayDoc.GetString("msgErrTcpSubConnectionBreak"), DocName, e.IpAdr, e.Port),
                                App.Resx.GetString("appName"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }
            else
            {
                Action<object, TcpConnectionEventArgs> action = HandleSubDisplayReconnectAborted;
                Dispatcher.BeginInvoke(action, sender, e);
            }
        }


        #region Implementation of IBrightnessTimerClient

        public IBrightnessTimer BrightnessTimer
        {
            get { return _brightnessTimer; }
            set
            {
                // Assigning the same timer again does nothing, so the handler is never subscribed
                // twice.
                if (value != _brightnessTimer)
                {
                    if (_brightnessTimer != null)
                    {
                        _brightnessTimer.BrightnessEvent -= HandleBrightnessTimer;
                    }
                    _brightnessTimer = value;
                    if (_brightnessTimer != null)
                    {
                        _brightnessTimer.BrightnessEvent += HandleBrightnessTimer;
                    }
                }
            }
        }

        /// <summary>
        /// Handler of type BrightnessEventArgs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBrightnessTimer(object sender, BrightnessEventArgs e)
        {
            // The "$L" command is built and sent only on the UI thread; other threads queue this
            // handler on the Dispatcher.
            if (Dispatcher.CheckAccess())
            {
                string cmd = "$L";
                cmd = cmd + e.Brightness.ToString();

                foreach (string adr in GetBaseAdr())
                {
                    SendData(cmd, adr, MAIN_CONNECTION);
                    SendToSubDisplays(cmd, adr);
                }
            }
            else
            {
                Action<object, BrightnessEventArgs> action = HandleBrightnessTimer;
                Dispatcher.BeginInvoke(action, sender, e);
            }
        }

        #endregion

        /// <summary>
        /// BusMaster mode sends to "00", while Serial and Modem use GetAddress(0); any other mode
        /// throws, which also makes SendInitData and the brightness handler throw.
        /// </summary>
        protected virtual string[] GetBaseAdr()
        {
            if (DisplayInfo.ComInfo.IOMode == IOMode.BusMaster)
            {
                return new string[] { "00" };
            }
            else if (DisplayInfo.ComInfo.IOMode == IOMode.Serial || DisplayInfo.ComInfo.IOMode == IOMode.Modem)
            {
                return new string[] { GetAddress(0) };
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        protected string FormatNumDispValue(int value, int digits)
        {
            return FormatNumDispValue(value.ToString(), digits);
        }

        /// <summary>
        /// Pads with spaces on the left up to digits characters and cuts longer values down to
        /// their first digits characters. Example: "42" with 4 gives "  42", and "12345" with 3
        /// gives "123". A digits value of 0 gives "", and a negative value throws.
        /// </summary>
        protected string FormatNumDispValue(string value, int digits)
        {
            if (digits < 0)
            {
                throw new ArgumentOutOfRangeException("digits < 0");
            }
            string result = value;
            int length = result.Length;
            for (int i = 0; i < (digits - length); i++)
            {
                result = " " + result;
            }
            if (length > digits)
            {
                result = result.Substring(0, digits);
            }
            return result;
        }

    }
}
