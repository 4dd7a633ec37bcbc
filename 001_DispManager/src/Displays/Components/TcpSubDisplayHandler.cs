using System;
using System.Collections.Generic;
using System.Linq;
using DispManager.Communication.TcpSubConnection;
using DispManager.Components.Data;
using DispManager.Components.Storage;
using DispManager.Displays.EventAruments;
using Pelmeto.SXTools.Fonts;

namespace DispManager.Displays.Components
{
    /// <summary>
    /// Repeats a display's commands to its TCP sub-displays (DisplayInfo.TcpSubComInfo): one
    /// RawTcpSender per sub-display, which queues while disconnected and reconnects after a lost
    /// connection, waiting reconnectWaitSec between at most maxReconnectAttempts attempts.
    /// </summary>
    internal class TcpSubDisplayHandler
    {
        // Defines the end of an address or a line of text
        private const string CRLF = "\r\n";

        private readonly List<TcpComInfo> _tcpSubComInfo;
        private readonly int _reconnectWaitSec;
        private readonly int _maxReconnectAttempts;
        private readonly List<RawTcpSender> _senders = new List<RawTcpSender>();
        private bool _initialized;

        /// <summary>
        /// tcpSubComInfo is the display's own list; setting DispConnectionInfo updates it.
        /// </summary>
        public TcpSubDisplayHandler(List<TcpComInfo> tcpSubComInfo, int reconnectWaitSec, int maxReconnectAttempts)
        {
            if (tcpSubComInfo == null)
                throw new ArgumentNullException("tcpSubComInfo");
            _tcpSubComInfo = tcpSubComInfo;
            _reconnectWaitSec = reconnectWaitSec;
            _maxReconnectAttempts = maxReconnectAttempts;
            CreateSenders();
        }

        /// <summary>
        /// Raised on a pool thread after each connect attempt that Init starts.
        /// </summary>
        public event EventHandler<TcpConnectionEventArgs> ConnectDone;

        /// <summary>
        /// Raised when a lost sub-display could not be reached again.
        /// </summary>
        public event EventHandler<TcpConnectionEventArgs> ReconnectAborted;

        /// <summary>
        /// One entry per sub-display with its current connection state.
        /// </summary>
        public List<TcpConnectionInfo> DispConnectionInfo
        {
            get
            {
                return _senders.Select(s => new TcpConnectionInfo()
                {
                    IpAdr = s.TcpComInfo.IpAdr,
                    Port = s.TcpComInfo.Port,
                    Connected = s.Connected
                }).ToList();
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The old connections are closed and the new list replaces the display's entries;
                // the new sub-displays are connected at once if the handler was started.
                bool initialized = _initialized;
                Close();
                _tcpSubComInfo.Clear();
                _tcpSubComInfo.AddRange(value.Select(i => new TcpComInfo() { IpAdr = i.IpAdr, Port = i.Port }));
                CreateSenders();
                if (initialized)
                    Init();
            }
        }

        /// <summary>
        /// Connects every sub-display; texts sent before are queued and go out on connect.
        /// </summary>
        public void Init()
        {
            _initialized = true;
            foreach (RawTcpSender sender in _senders)
            {
                sender.ConnectAsync();
            }
        }

        public void Close()
        {
            _initialized = false;
            foreach (RawTcpSender sender in _senders)
            {
                sender.Disconnect();
            }
        }

        /// <summary>
        /// Sends an online text as the display gets it: address, text without line breaks, CRLF.
        /// </summary>
        public void SendSXText(string text, string adr)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            Send(adr, text.Replace(CRLF, ""));
        }

        /// <summary>
        /// Sends raw data as the display gets it: address, data, CRLF.
        /// </summary>
        public void SendData(string data, string adr)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            Send(adr, data);
        }

        private void Send(string adr, string data)
        {
            if (adr == null)
                throw new ArgumentNullException("adr");
            byte[] buffer = SXEncoding.GetBytes((adr + data + CRLF).ToCharArray());
            foreach (RawTcpSender sender in _senders)
            {
                sender.Send(buffer);
            }
        }

        private void CreateSenders()
        {
            foreach (RawTcpSender sender in _senders)
            {
                sender.ConnectDone -= HandleSenderConnectDone;
                sender.ReconnectAborted -= HandleSenderReconnectAborted;
            }
            _senders.Clear();
            foreach (TcpComInfo tcpComInfo in _tcpSubComInfo)
            {
                RawTcpSender sender = new RawTcpSender(tcpComInfo);
                sender.ReconnectWaitSec = _reconnectWaitSec;
                sender.MaxReconnectAttempts = _maxReconnectAttempts;
                sender.ConnectDone += HandleSenderConnectDone;
                sender.ReconnectAborted += HandleSenderReconnectAborted;
                _senders.Add(sender);
            }
        }

        private void HandleSenderConnectDone(object sender, EventArgs e)
        {
            RawTcpSender tcpSender = (RawTcpSender)sender;
            EventHandler<TcpConnectionEventArgs> handler = ConnectDone;
            if (handler != null)
            {
                handler(this, new TcpConnectionEventArgs(tcpSender.TcpComInfo.IpAdr, tcpSender.TcpComInfo.Port, tcpSender.Connected));
            }
        }

        private void HandleSenderReconnectAborted(object sender, EventArgs e)
        {
            RawTcpSender tcpSender = (RawTcpSender)sender;
            EventHandler<TcpConnectionEventArgs> handler = ReconnectAborted;
            if (handler != null)
            {
                handler(this, new TcpConnectionEventArgs(tcpSender.TcpComInfo.IpAdr, tcpSender.TcpComInfo.Port, false));
            }
        }
    }
}
