/*
 * Drives one display document made of an SX502 matrix display and two S302 numeric displays. It
 * sends their text, brightness, time and date over one communication channel key, and copies most
 * commands to the TCP sub-displays. Init builds two SX502 CPUs: one renders the on-screen display,
 * and a virtual one turns editor text into a page text command and reports macro updates. Connect
 * starts an async connection. HandleConnectionStateChanged then sends init data and the full
 * display contents once per InitConnection, and drains texts queued while offline. Timer events
 * may arrive off the UI thread and are re-posted to the Dispatcher before any control or channel
 * is touched.
 */
#pragma warning disable 1591

namespace DispManager.Displays {
    
    
    /// <summary>
    /// XCDispDoc
    /// </summary>
    public partial class XCDispDoc : DispManager.Displays.DisplayDoc, DispManager.Displays.Interfaces.ISXEditDisplay, DispManager.Displays.Interfaces.ISXTextDisplay, DispManager.Displays.Interfaces.IComDocument, DispManager.Displays.Interfaces.ISXUserFontDisplay, DispManager.Displays.Interfaces.ITextTimerTarget, DispManager.Displays.Interfaces.ITcpSubDisplays, DispManager.Displays.Interfaces.IBrightnessTimerTarget, System.Windows.Markup.IComponentConnector {

        /// <summary>
        /// Channel key registered by InitComChannelKeys as the only key; every SendData, SendSXFont
        /// and ReceiveSXFont call in this class passes it.
        /// </summary>
        private const int MAIN_CONNECTION = 100;
        
        /// <summary>
        /// Text most recently passed to SendOnlineText, kept so PreviewCurrentOnlineText can show
        /// it again.
        /// </summary>
        private string _currentOnlineText = "";
        
        private Pelmeto.SXDisplay.SX502.SX502CPU _sx502Cpu;
        
        /// <summary>
        /// Second CPU attached only to a virtual display of the same size; SendOnlineText uses its
        /// PageTextCommand and MacroAtCommand, and its update event drives
        /// HandleUpdateCustomMacros.
        /// </summary>
        private Pelmeto.SXDisplay.SX502.SX502CPU _sx502CpuVirtual;
        
        private DispManager.Displays.Components.SX502CpuController _sx502CpuController;
        
        private string _onlineTextFile;
        
        private string _onlineText;
        
        /// <summary>
        /// Online texts from the text timer that arrived while disconnected; SendOnlineTextQueue
        /// sends them in arrival order once connected.
        /// </summary>
        private System.Collections.Generic.Queue<string> _onlineTextQueue = new System.Collections.Generic.Queue<string>();
        
        /// <summary>
        /// True at start and after InitConnection; the next successful connection sends init data
        /// and display contents, then clears it in SendInitData.
        /// </summary>
        private bool _sendInit = true;
        
        private bool _connected;
        
        /// <summary>
        /// Set by Connect and cleared only in HandleConnectionStateChanged, so repeated Connect
        /// calls start at most one ConnectAsync until a state change arrives.
        /// </summary>
        private bool _connectingInProgress;
        
        /// <summary>
        /// Lets Activate set up the sub-display handler on the first activation only.
        /// </summary>
        private bool _firstActivate = true;
        
        private DispManager.Displays.Components.TcpSubDisplayHandler _subDisplayHandler;
        
        /// <summary>
        /// Maps each numeric display to its device address, which is set in InitNumDispAdr.
        /// </summary>
        private DispManager.Displays.Helper.DeviceAdrTable<Pelmeto.S302.S302Disp> _numDispAdr;
        
        private DispManager.Components.OnlineTextTimer.ITextTimer _textTimer;
        
        private DispManager.Components.DisplayBrightnessTimer.IBrightnessTimer _brightnessTimer;

        public XCDispDoc() {
            InitializeComponent();
            // Marks the main window view model so it treats this document as an XC board.
            DocMainWindowVM.XcBoard = true;
        }

        public override void Init() {
            base.Init();
            DispManager.Components.Storage.UserFontInfo[] userFonts = DisplayInfo.GetUserFonts();
            Pelmeto.SXDisplay.SX502.ISX502ColorMapping colorMapping = dispSX502.ColorPalette as Pelmeto.SXDisplay.SX502.ISX502ColorMapping;
            // The real CPU gets no update handler; only the virtual CPU below reports macro
            // updates. Both use the first user font entry.
            _sx502Cpu = DispManager.Displays.Helper.DispDocInit.CreateSXCpu(FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay, userFonts[0], null);
            _sx502CpuVirtual = DispManager.Displays.Helper.DispDocInit.CreateSXCpu(FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay, userFonts[0], new System.EventHandler(HandleUpdateCustomMacros));
            DispManager.Displays.Helper.DispDocInit.InitDisplay(dispSX502, DisplayInfo.GetSXDispInfo()[0]);
            DispManager.Displays.Helper.DispDocInit.InitDisplay(numDisp1, DisplayInfo.GetSDispInfo()[0]);
            DispManager.Displays.Helper.DispDocInit.InitDisplay(numDisp2, DisplayInfo.GetSDispInfo()[1]);
            _sx502Cpu.AddDisplay(dispSX502);
            // The virtual display copies the LED rows, columns and mode of dispSX502, so the page
            // commands it computes match the visible display.
            _sx502CpuVirtual.AddVirtualDisplay(dispSX502.LedY, dispSX502.LedX, dispSX502.DisplayMode);
            DispManager.Displays.Helper.DispDocInit.InitEditor(sxEdit, null);
            // The controller ties the real CPU to the editor and reports auto-paging changes
            // through HandleAutoPagingChanged.
            _sx502CpuController = DispManager.Displays.Helper.DispDocInit.CreateSx502CpuController(_sx502Cpu, sxEdit, new DispManager.Displays.Components.SX502CpuController.AutoPagingEventHandler(HandleAutoPagingChanged));
            InitMainWindow();
            // InitNumDispAdr must run before EqualizeNumDispSize and before any send, because both
            // walk _numDispAdr.
            InitNumDispAdr();
            EqualizeNumDispSize();
            // InitSubDisplays creates _subDisplayHandler, which Activate, Close and every send use
            // later.
            InitSubDisplays();
        }

        protected override void Close() {
            _sx502Cpu.Dispose();
            _sx502CpuVirtual.Dispose();
            dispSX502.Dispose();
            sxEdit.Dispose();
            // Unsubscribes the timers so a shared timer no longer calls into a closed document.
            if (TextTimer != null) {
                TextTimer.ShowTextEvent -= new System.EventHandler<DispManager.Components.OnlineTextTimer.ShowTextEventArgs>(HandleTextTimerShowText);
            }
            if (_brightnessTimer != null) {
                _brightnessTimer.BrightnessEvent -= new System.EventHandler<DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs>(HandleBrightnessTimer);
            }
            _subDisplayHandler.Close();
            base.Close();
        }

        public override void Activate() {
            base.Activate();
            // The handler is initialised only if Online mode is set at the first activation; later
            // activations never try again, even if the mode changes.
            if (_firstActivate) {
                if (DisplayInfo.ViewInfo.TextMode == DispManager.Components.Storage.TextMode.Online) {
                    _subDisplayHandler.Init();
                }
                _firstActivate = false;
            }
        }

        protected override void InitMainWindow() {
            base.InitMainWindow();
            DocMainWindowVM.AutoPage = _sx502Cpu.AutoPaging;
        }

        protected override void InitComChannelKeys() {
            ComChannelKeys.Clear();
            ComChannelKeys.Add(MAIN_CONNECTION);
        }

        protected override void HandleConnectionStateChanged(object sender, DispManager.Communication.ConnectionStateEventArgs e) {
            // Any state change, success or failure, ends the pending attempt so Connect can be
            // called again.
            _connectingInProgress = false;
            base.HandleConnectionStateChanged(sender, e);
            _connected = e.Connected;
            if (_connected) {
                // Init data and full contents go out only on the first connection after
                // InitConnection; later reconnects only flush the queue.
                if (_sendInit) {
                    SendInitData();
                    SendToDisp();
                }
                SendOnlineTextQueue();
            }
        }

        protected override void HandleTransmissionCompleted(object sender, DispManager.Communication.TransmissionCompletedEventArgs e) {
            base.HandleTransmissionCompleted(sender, e);
        }

        private void SendInitData() {
            // Cleared first so a re-entrant connection event during the sends does not repeat
            // them.
            _sendInit = false;
            string address = GetAddress(0);
            // Example: brightness 7 gives "$B7", sent to the SX502 address and to each numeric
            // display address on the main channel and the sub-displays.
            string brightnessCommand = "$B" + DisplayInfo.ViewInfo.Brightness.ToString();
            SendData(brightnessCommand, address, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(brightnessCommand, address);
            foreach (Pelmeto.S302.S302Disp numDisp in _numDispAdr.GetDevices()) {
                string numDispAddress = _numDispAdr.GetAdr(numDisp);
                SendData(brightnessCommand, numDispAddress, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(brightnessCommand, numDispAddress);
            }
            // Time and date go to the SX502 address only; at 14:05:09 on 3 March 2024 the commands
            // are "$SH140509" and "$SD030324".
            string timeCommand = "$SH" + System.DateTime.Now.ToString("HHmmss");
            SendData(timeCommand, address, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(timeCommand, address);
            string dateCommand = "$SD" + System.DateTime.Now.ToString("ddMMyy");
            SendData(dateCommand, address, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(dateCommand, address);
        }

        /// <summary>
        /// Gives both CPUs and the editor the same macro set, so preview, virtual page commands and
        /// editing agree.
        /// </summary>
        private void InitMacros(Pelmeto.SXDisplay.SX502.ICustomMacros macros) {
            _sx502Cpu.CustomMacros = macros;
            _sx502CpuVirtual.CustomMacros = macros;
            DispManager.Displays.Helper.DispDocInit.InitEditor(sxEdit, macros);
        }

        private void InitSubDisplays() {
            _subDisplayHandler = new DispManager.Displays.Components.TcpSubDisplayHandler(DisplayInfo.TcpSubComInfo, 10, 5);
            _subDisplayHandler.ConnectDone += new System.EventHandler<DispManager.Displays.EventAruments.TcpConnectionEventArgs>(HandleSubDisplayConnectDone);
            _subDisplayHandler.ReconnectAborted += new System.EventHandler<DispManager.Displays.EventAruments.TcpConnectionEventArgs>(HandleSubDisplayReconnectAborted);
        }

        private void InitNumDispAdr() {
            _numDispAdr = new DispManager.Displays.Helper.DeviceAdrTable<Pelmeto.S302.S302Disp>();
            // Addresses are given in the same order as the displays: numDisp1 with "11", numDisp2
            // with "12".
            _numDispAdr.Init(new string[] { "11", "12" }, new Pelmeto.S302.S302Disp[] { numDisp1, numDisp2 });
        }

        /// <summary>
        /// Sets every numeric display to the greatest width found. Example: widths 120 and 90 leave
        /// the first at 120 and set the second to 120. The strict comparison keeps the first of
        /// equal widths as the widest. If every width is 0, widest stays null and all are set to 0.
        /// </summary>
        private void EqualizeNumDispSize() {
            Pelmeto.S302.S302Disp widest = null;
            double maxWidth = 0d;
            foreach (Pelmeto.S302.S302Disp numDisp in _numDispAdr.GetDevices()) {
                if (numDisp.Width > maxWidth) {
                    maxWidth = numDisp.Width;
                    widest = numDisp;
                }
            }
            foreach (Pelmeto.S302.S302Disp numDisp in _numDispAdr.GetDevices()) {
                if (numDisp != widest) {
                    numDisp.Width = maxWidth;
                }
            }
        }

        private void DisplayDoc_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // Matches the editor to the rendered display width, which is known only after layout,
            // hence the Loaded event.
            sxEdit.Width = dispSX502.ActualWidth;
        }

        /// <summary>
        /// Raised by the virtual CPU as its macros update; outside Online mode nothing is sent.
        /// </summary>
        private void HandleUpdateCustomMacros(object sender, System.EventArgs e) {
            if (DisplayInfo.ViewInfo.TextMode != DispManager.Components.Storage.TextMode.Online) {
                return;
            }
            string pageTextCommand = _sx502CpuVirtual.PageTextCommand;
            string pageVariables = _sx502CpuVirtual.PageVariables;
            string address = GetAddress(0);
            SendData(pageTextCommand, address, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(pageTextCommand, address);
            // Variable commands follow only when the page has variables: "$VP0" first, then "$VE"
            // followed by the variable string.
            if (pageVariables.Length > 0) {
                string command = "$VP0";
                SendData(command, address, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(command, address);
                command = "$VE" + pageVariables;
                SendData(command, address, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(command, address);
            }
        }

        private void HandleAutoPagingChanged(object source, DispManager.Displays.Components.AutoPagingEventArgs e) {
            DocMainWindowVM.AutoPage = e.AutoPaging;
        }

        public Pelmeto.SXEditor.SXEditEx SXEdit {
            get { return sxEdit; }
        }

        public Pelmeto.SXDisplay.SXDispMode SXDispMode {
            get { return DisplayInfo.GetSXDispInfo()[0].DisplayMode; }
        }

        public DispManager.Components.Storage.DisplayColorMode DispColorMode {
            get { return DisplayInfo.GetSXDispInfo()[0].ColorMode; }
        }

        public void ToggleAutoPaging() {
            _sx502CpuController.ToggleAutoPaging();
        }

        public void SetPagingInterval(int interval) {
            // Both CPUs get the interval so the preview and the virtual page commands page in
            // step.
            _sx502Cpu.PagingInterval = interval;
            _sx502CpuVirtual.PagingInterval = interval;
        }

        public DispManager.Components.Storage.TextMode Mode {
            get { return DisplayInfo.ViewInfo.TextMode; }
        }

        public string OnlineTextFile {
            get { return _onlineTextFile; }
            set { _onlineTextFile = value; }
        }

        /// <summary>
        /// This document has only online text; the fixed-text members below throw
        /// InvalidOperationException on any access.
        /// </summary>
        public string FixTextFile {
            get { throw new System.InvalidOperationException(); }
            set { throw new System.InvalidOperationException(); }
        }

        public string OnlineText {
            get {
                // Reads the editor on each get, so the field always holds the latest edited text.
                _onlineText = sxEdit.Text;
                return _onlineText;
            }
            set {
                _onlineText = value;
                sxEdit.Text = _onlineText;
            }
        }

        public System.Collections.Generic.List<string> FixText {
            get { throw new System.InvalidOperationException(); }
            set { throw new System.InvalidOperationException(); }
        }

        public void ClearText() {
            // Also forgets the file name, so later saves are not tied to the old file.
            _onlineTextFile = "";
            _onlineText = "";
            sxEdit.Text = _onlineText;
        }

        public void PreviewCurrentOnlineText() {
            _sx502CpuController.PreviewText(_currentOnlineText);
        }

        public void Send() {
            SendToDisp();
        }

        public void Receive() {
            throw new System.InvalidOperationException();
        }

        public void Connect() {
            if (_connectingInProgress) {
                return;
            }
            _connectingInProgress = true;
            // Connects every registered key, which in this class is only MAIN_CONNECTION.
            ComChannelClient.ConnectAsync(ComChannelKeys.ToArray());
        }

        public void Disconnect(bool closeComChannel = true) {
            foreach (int key in ComChannelKeys) {
                ComChannelClient.Disconnect(key, closeComChannel);
            }
        }

        /// <summary>
        /// Re-creates the channel and re-arms _sendInit, so the next connection sends brightness,
        /// time, date and contents again.
        /// </summary>
        public void InitConnection() {
            InitComChannel();
            _sendInit = true;
        }

        public bool Connected {
            get { return _connected; }
        }

        public bool CanSend {
            get { return true; }
        }

        public bool CanReceive {
            get { return false; }
        }

        public void SendFont(Pelmeto.SXTools.Fonts.SXCharacterSet sxcharSet) {
            if (sxcharSet == null) {
                throw new System.ArgumentNullException("sxcharSet");
            }
            // Fonts go to the SX502 address only, never to the numeric displays or the
            // sub-displays.
            SendSXFont(sxcharSet, GetAddress(0), MAIN_CONNECTION);
        }

        public void ReceiveFont(Pelmeto.SXTools.Fonts.FontHeight sxUserFont) {
            ReceiveSXFont(sxUserFont, GetAddress(0), MAIN_CONNECTION);
        }

        public event System.EventHandler<DispManager.Displays.Interfaces.SXFontReceivedEventArgs> FontReceived;

        protected virtual void OnFontReceived(DispManager.Displays.Interfaces.SXFontReceivedEventArgs e) {
            System.EventHandler<DispManager.Displays.Interfaces.SXFontReceivedEventArgs> handler = FontReceived;
            if (handler != null) {
                handler(this, e);
            }
        }

        public string GetFontFile(Pelmeto.SXTools.Fonts.FontHeight sxUserFont) {
            // Only HalfHeight and FullHeight map to a font path; any other value throws.
            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.HalfHeight) {
                return DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight;
            }
            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.FullHeight) {
                return DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight;
            }
            throw new System.InvalidOperationException("sxUserFont");
        }

        public void SetFontFile(Pelmeto.SXTools.Fonts.FontHeight sxUserFont, string fileName) {
            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.HalfHeight) {
                DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight = fileName;
            } else if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.FullHeight) {
                DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight = fileName;
            } else {
                throw new System.InvalidOperationException("sxUserFont");
            }
            // Pushes the changed font paths into both CPUs so rendering and virtual page commands
            // use the new font.
            DispManager.Displays.Helper.DispDocInit.SetSXCpuUserFonts(_sx502Cpu, DisplayInfo.GetUserFonts()[0]);
            DispManager.Displays.Helper.DispDocInit.SetSXCpuUserFonts(_sx502CpuVirtual, DisplayInfo.GetUserFonts()[0]);
        }

        public bool CanSendFont {
            get { return true; }
        }

        public bool CanReceiveFont {
            get { return true; }
        }

        public DispManager.Components.OnlineTextTimer.ITextTimer TextTimer {
            get { return _textTimer; }
            // Moves the ShowTextEvent subscription from the old timer to the new one; setting the
            // same timer again does nothing, so it is never subscribed twice.
            set {
                if (value != _textTimer) {
                    if (_textTimer != null) {
                        _textTimer.ShowTextEvent -= new System.EventHandler<DispManager.Components.OnlineTextTimer.ShowTextEventArgs>(HandleTextTimerShowText);
                    }
                    _textTimer = value;
                    if (_textTimer != null) {
                        _textTimer.ShowTextEvent += new System.EventHandler<DispManager.Components.OnlineTextTimer.ShowTextEventArgs>(HandleTextTimerShowText);
                    }
                }
            }
        }

        private void HandleTextTimerShowText(object sender, DispManager.Components.OnlineTextTimer.ShowTextEventArgs e) {
            // A timer may serve several displays; only events naming this display are handled.
            if (e.DispInfo.Name != DisplayInfo.Name) {
                return;
            }
            if (DisplayInfo.ViewInfo.TextMode != DispManager.Components.Storage.TextMode.Online) {
                return;
            }
            if (!Dispatcher.CheckAccess()) {
                // Re-posts the call to the UI thread with the same arguments and returns; the
                // repeated call passes the checks again there.
                Dispatcher.BeginInvoke(new System.Action<object, DispManager.Components.OnlineTextTimer.ShowTextEventArgs>(HandleTextTimerShowText), sender, e);
                return;
            }
            DispManager.Components.Storage.SXTextLoader loader = new DispManager.Components.Storage.SXTextLoader();
            if (!loader.LoadSingleText(e.TextFile)) {
                return;
            }
            // Mode is checked again after the file load, so the text is sent only if Online mode
            // still holds.
            if (DisplayInfo.ViewInfo.TextMode != DispManager.Components.Storage.TextMode.Online) {
                return;
            }
            if (Connected) {
                SendOnlineText(loader.SingleText);
                _sx502CpuController.PreviewText(loader.SingleText);
            } else {
                // When offline, the text is queued and a connection is started;
                // HandleConnectionStateChanged sends the queue once connected.
                SetOnlineTextQueue(loader.SingleText);
            }
        }

        public DispManager.Components.DisplayBrightnessTimer.IBrightnessTimer BrightnessTimer {
            get { return _brightnessTimer; }
            set {
                if (value != _brightnessTimer) {
                    if (_brightnessTimer != null) {
                        _brightnessTimer.BrightnessEvent -= new System.EventHandler<DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs>(HandleBrightnessTimer);
                    }
                    _brightnessTimer = value;
                    if (_brightnessTimer != null) {
                        _brightnessTimer.BrightnessEvent += new System.EventHandler<DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs>(HandleBrightnessTimer);
                    }
                }
            }
        }

        private void HandleBrightnessTimer(object sender, DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs e) {
            if (DisplayInfo.ViewInfo.TextMode != DispManager.Components.Storage.TextMode.Online) {
                return;
            }
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.BeginInvoke(new System.Action<object, DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs>(HandleBrightnessTimer), sender, e);
                return;
            }
            // Timer brightness goes on the main channel to the SX502 and the numeric display
            // addresses; the sub-displays are not sent it here.
            string address = GetAddress(0);
            string brightnessCommand = "$B" + e.Brightness.ToString();
            SendData(brightnessCommand, address, MAIN_CONNECTION);
            foreach (string numDispAddress in _numDispAdr.GetAdr()) {
                SendData(brightnessCommand, numDispAddress, MAIN_CONNECTION);
            }
        }

        private void SendToDisp() {
            // Clears any earlier virtual command before the editor text and numeric display
            // commands are sent.
            DisableVirtualDisplay();
            _sx502CpuController.ActivateAutoPaging();
            SendOnlineText(SXEdit.Text);
            SendNumDispData();
        }

        private void SendOnlineText(string text) {
            string address = GetAddress(0);
            _currentOnlineText = text;
            // Sends the virtual CPU's page text command if the text uses macros. Otherwise it
            // sends the raw text and turns the virtual display off, so no macro updates follow.
            string command = EnableVirtualDisplay(text);
            if (!_sx502CpuVirtual.MacroAtCommand) {
                command = text;
                DisableVirtualDisplay();
            }
            // An empty command becomes a single space, so the channel always carries something
            // that replaces the old contents.
            if (command == string.Empty) {
                command = " ";
            }
            SendData(command, address, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(command, address);
        }

        private void SendNumDispData() {
            foreach (Pelmeto.S302.S302Disp numDisp in _numDispAdr.GetDevices()) {
                string command = numDisp.CtrlUnit.Command;
                string address = _numDispAdr.GetAdr(numDisp);
                // Same empty-to-space rule as for the online text, applied to each numeric display
                // at its own address.
                if (command == string.Empty) {
                    command = " ";
                }
                SendData(command, address, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(command, address);
            }
        }

        protected override void ProcessComResponse(DispManager.Communication.IComProtocolEx comProtocol) {
            // Online-text responses need no handling; font responses go to ProcessSXFont; any
            // other protocol type throws.
            if (comProtocol is DispManager.Communication.OnlineTextComProtocolEx) {
                return;
            }
            if (comProtocol is DispManager.Communication.SXFontComProtocolEx) {
                ProcessSXFont(comProtocol as DispManager.Communication.SXFontComProtocolEx);
                return;
            }
            throw new System.InvalidOperationException("ComProtocol unknown");
        }

        private void SendOnlineTextQueue() {
            if (DisplayInfo.ViewInfo.TextMode != DispManager.Components.Storage.TextMode.Online) {
                // Outside Online mode queued texts are dropped rather than sent later.
                _onlineTextQueue.Clear();
                return;
            }
            if (_onlineTextQueue.Count <= 0) {
                return;
            }
            // Modem connections get the configured auto-disconnect time; other modes pass -1 to
            // the channel.
            if (DisplayInfo.ComInfo.IOMode == DispManager.Components.Storage.IOMode.Modem) {
                ComChannelClient.SetAutoDisconnectTimer(DisplayInfo.ModemComInfo.AutoDisconnectTime);
            } else {
                ComChannelClient.SetAutoDisconnectTimer(-1);
            }
            // Sends and previews each queued text in arrival order, so the preview ends on the
            // last text sent.
            while (_onlineTextQueue.Count > 0) {
                string text = _onlineTextQueue.Dequeue();
                SendOnlineText(text);
                _sx502CpuController.PreviewText(text);
            }
        }

        private void SetOnlineTextQueue(string text) {
            if (text == null) {
                throw new System.ArgumentNullException("text");
            }
            _onlineTextQueue.Enqueue(text);
            Connect();
        }

        private void ProcessSXFont(DispManager.Communication.SXFontComProtocolEx comProtocol) {
            // Only a successful receive raises FontReceived, with the folder of the display's
            // file; failed transfers and sends raise nothing.
            if (comProtocol.Result == DispManager.Communication.TransferResult.Success) {
                if (comProtocol.TransferMode != DispManager.Communication.TransferMode.Receive) {
                    return;
                }
                string directory = System.IO.Path.GetDirectoryName(DisplayInfo.FullFileName);
                OnFontReceived(new DispManager.Displays.Interfaces.SXFontReceivedEventArgs(comProtocol.CharacterSet, DisplayInfo.Name, directory));
            }
        }

        public System.Collections.Generic.List<DispManager.Components.Data.TcpConnectionInfo> DispConnectionInfo {
            get { return _subDisplayHandler.DispConnectionInfo; }
            set { _subDisplayHandler.DispConnectionInfo = value; }
        }

        private void HandleSubDisplayConnectDone(object sender, DispManager.Displays.EventAruments.TcpConnectionEventArgs e) {
            // A successful sub-display connection needs no action; only failures show a message.
            if (e.Connected) {
                return;
            }
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.BeginInvoke(new System.Action<object, DispManager.Displays.EventAruments.TcpConnectionEventArgs>(HandleSubDisplayConnectDone), sender, e);
                return;
            }
            // The message is filled with the document name, IP address and port of the sub-display
            // that failed.
            string message = string.Format(DisplayDoc._res.GetString("msgErrTcpSubConnection"), DocName, e.IpAdr, e.Port);
            System.Windows.MessageBox.Show(message, App.Resx.GetString("appName"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        private void HandleSubDisplayReconnectAborted(object sender, DispManager.Displays.EventAruments.TcpConnectionEventArgs e) {
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.BeginInvoke(new System.Action<object, DispManager.Displays.EventAruments.TcpConnectionEventArgs>(HandleSubDisplayReconnectAborted), sender, e);
                return;
            }
            string message = string.Format(DisplayDoc._res.GetString("msgErrTcpSubConnectionBreak"), DocName, e.IpAdr, e.Port);
            System.Windows.MessageBox.Show(message, App.Resx.GetString("appName"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        private void DisableVirtualDisplay() {
            _sx502CpuVirtual.Command = "";
            _sx502CpuVirtual.AutoPaging = false;
        }

        private string EnableVirtualDisplay(string text) {
            // Line breaks are removed so multi-line editor text becomes one command. The page text
            // is read before auto-paging is turned on.
            _sx502CpuVirtual.Command = text.Replace("\r\n", "");
            string pageTextCommand = _sx502CpuVirtual.PageTextCommand;
            _sx502CpuVirtual.AutoPaging = true;
            return pageTextCommand;
        }

        private void NumDispClicked(object sender, System.Windows.RoutedEventArgs e) {
            Pelmeto.S302.S302Disp numDisp = sender as Pelmeto.S302.S302Disp;
            // A click on a numeric display sets its control unit command to a fixed string;
            // senders other than the two displays are ignored.
            if (numDisp == numDisp1) {
                numDisp1.CtrlUnit.Command = "123";
                return;
            }
            if (numDisp == numDisp2) {
                numDisp2.CtrlUnit.Command = "$A04$A15$A267";
            }
        }
    }
}

#pragma warning restore 1591
