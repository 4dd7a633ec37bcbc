/*
 * Drives a single text display over communication channel 100 at address GetAddress(0), passing
 * each telegram to the TCP sub-displays through SendSXText as well. When a connection comes up and
 * initialization is pending, brightness "$B", time "$SH" and date "$SD" commands are sent; the
 * text itself goes out only through Send. Send sets the modem auto-disconnect timer and then sends
 * the current text. SxData and LastSxData hold the current and previous text so that a failed echo
 * response can restore the previous one. Brightness-timer events send further "$B" commands.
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
    public class XCSxDataDisp : ComChannelDisp, IComDocument, ITcpSubDisplays, IBrightnessTimerClient
    {
        /// <summary>
        /// Key of the only channel this document registers; every SendData call here targets it.
        /// </summary>
        protected const int MAIN_CONNECTION = 100;

        private bool _firstActivate = true;

        /// <summary>
        /// Created in Init; Close, SendInitData and the brightness handler use it without a null
        /// check.
        /// </summary>
        private TcpSubDisplayHandler _subDisplayHandler = null;
               
        IBrightnessTimer _brightnessTimer = null;

        public XCSxDataDisp()
        {
            DocMainWindowVM.XcBoard = true;
            SendInit = true;
            // The text starts as a single space, so sending before any text is set still transmits
            // one character.
            SxData = " ";
            LastSxData = " ";
        }


        /// <summary>
        /// True until SendInitData has sent brightness, time and date; InitConnection sets it
        /// again.
        /// </summary>
        protected bool SendInit
        {
            get;
            private set;
        }

        /// <summary>
        /// Text most recently handed to SendSxData; a failed echo resets it to LastSxData.
        /// </summary>
        protected string SxData
        {
            get;
            private set;
        }

        /// <summary>
        /// Text that SxData held before the last SendSxData call; it is the value restored on
        /// failure.
        /// </summary>
        protected string LastSxData
        {
            get;
            private set;
        }

        public override void Init()
        {
            base.Init();
            InitDisplays();
            InitSubDisplays();
        }

        protected override void Close()
        {
            // Setting the property to null detaches the brightness handler before the channel is
            // closed.
            BrightnessTimer = null;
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

        protected override void InitComChannelKeys()
        {
            ComChannelKeys.Clear();
            ComChannelKeys.Add(MAIN_CONNECTION);
        }

        /// <summary>
        /// Connection establishment with displayDisp
        /// </summary>
        protected override void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            base.HandleConnectionStateChanged(sender, e);
            // Only the initialization commands are sent here; the display text waits for an
            // explicit Send.
            if (_connected)
            {
                if (SendInit)
                {
                    SendInitData();
                }
            }
        }

        protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
        {
            base.HandleTransmissionCompleted(sender, e);
        }

        protected override void HandleLayoutDocumentClosed(object sender, EventArgs e)
        {
            base.HandleLayoutDocumentClosed(sender, e);
        }

        protected override void HandleLayoutDocumentClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.HandleLayoutDocumentClosing(sender, e);
        }

        private void SendInitData()
        {
            // The flag is cleared before sending, so a failure partway through does not trigger a
            // resend on the next connect.
            SendInit = false;
            
            string adr = GetAddress(0);

            string cmd = "$B" + DisplayInfo.ViewInfo.Brightness.ToString();
            SendData(cmd, adr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(cmd, adr);

            // The time is sent as six digits (hours in 24-hour form, minutes, seconds); for
            // example, 14:03:09 gives "$SH140309".
            cmd = "$SH" + DateTime.Now.ToString("HHmmss");
            SendData(cmd, adr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(cmd, adr);

            // The date is sent as six digits: day, month and two-digit year.
            cmd = "$SD" + DateTime.Now.ToString("ddMMyy");
            SendData(cmd, adr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(cmd, adr);
        }

        private void InitSubDisplays()
        {
            _subDisplayHandler = new TcpSubDisplayHandler(DisplayInfo.TcpSubComInfo, 10, 5);
            _subDisplayHandler.ConnectDone += new EventHandler<TcpConnectionEventArgs>(HandleSubDisplayConnectDone);
            _subDisplayHandler.ReconnectAborted += new EventHandler<TcpConnectionEventArgs>(HandleSubDisplayReconnectAborted);
        }

        protected virtual void InitDisplays()
        {
        }


        #region IProjectDocument

        public void Send()
        {
            SendToDisp();
        }

        public void Receive()
        {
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
            InitComChannel();
            // Arms the initialization commands again but keeps the current SxData and LastSxData.
            SendInit = true;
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


        private void SendToDisp()
        {
            // Timeout für automatische Trennung bei Verwendung eines Modems 
            if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
            {
                ComChannelClient.SetAutoDisconnectTimer(DisplayInfo.ModemComInfo.AutoDisconnectTime);
            }
            else
            {
                ComChannelClient.SetAutoDisconnectTimer(-1);
            }
            // Resends the current text, which also shifts it into LastSxData.
            SendSxData(SxData);
        }

        /// <summary>
        /// Moves the current text into LastSxData before replacing it, so that ProcessEchoResponse
        /// can roll it back. Example: with SxData "A", sending "B" leaves LastSxData "A" and SxData
        /// "B"; a failed echo then sets SxData back to "A".
        /// </summary>
        protected virtual void SendSxData(string text) 
        {
            string adr = GetAddress(0);
            LastSxData = SxData;
            SxData = text;

            SendData(SxData, adr, MAIN_CONNECTION);
            SendToSubDisplays(SxData, adr);
        }

        /// <summary>
        /// Response to incomming COM-Telegrams due to receiving a TransmissionCompleted-Event
        /// </summary>
        /// <param name="comProtocol"></param>
        protected override void ProcessComResponse(IComProtocolEx comProtocol)
        {
            // Online-text and raw-data completions need no follow-up, echo completions are
            // checked, and any other type throws.
            if (comProtocol is OnlineTextComProtocolEx || comProtocol is RawDataComProtocolEx)
            {
                return;
            }
            else if (comProtocol is EchoTextComProtocolEx)
            {
                ProcessEchoResponse(comProtocol as EchoTextComProtocolEx);
                return;
            }
            else
            {
                throw new InvalidOperationException("ComProtocol unknown");
            }
        }

        private void ProcessEchoResponse(EchoTextComProtocolEx comProtocol) 
        {
            // On success a modal dialog with the display name and a confirmation is shown with
            // Seconds set to 5, and this method waits until the dialog is closed.
            if (comProtocol.Result == TransferResult.Success)
            {
                string msg = DisplayInfo.Name + "\r\n";
                msg += DisplayDoc._resDisplayDoc.GetString("msgDataTransmissionOK");

                TimedDlg window = new TimedDlg();
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Title = App.Resx.GetString("appName");
                window.Message = msg;
                window.Image = MessageBoxImage.Information;
                window.Seconds = 5;
                window.ShowDialog();
            }
            else
            {
                // On failure only the stored text is rolled back; nothing is resent and no message
                // is shown.
                SxData = LastSxData;
            }
        }

        protected void SendToSubDisplays(string data, string adr)
        {
            _subDisplayHandler.SendSXText(data, adr);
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

        private void HandleSubDisplayReconnectAborted(object sender, TcpConnectionEventArgs e)
        {
            // Reports each aborted reconnect with the document name, IP address and port, using
            // the same thread marshalling.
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
            // The "$B" command is sent only on the UI thread; other threads queue this handler on
            // the Dispatcher.
            if (Dispatcher.CheckAccess())
            {
                string adr = GetAddress(0);
                // Example: a brightness of 5 gives "$B5", sent to GetAddress(0) on the channel and
                // to the sub-displays.
                string cmd = "$B" + e.Brightness.ToString();

                SendData(cmd, adr, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(cmd, adr);
            }
            else
            {
                Action<object, BrightnessEventArgs> action = HandleBrightnessTimer;
                Dispatcher.BeginInvoke(action, sender, e);
            }
        }

        #endregion

    }
}
