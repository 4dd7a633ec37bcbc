/*
 * Drives one SX502 LED display document, keeping an on-screen preview, a macro-expanding virtual
 * CPU and the communication channel in step. Init builds the real CPU, which renders onto
 * dispSX502, and a second, virtual CPU that expands custom macros and reports changes through
 * HandleUpdateCustomMacros. It also creates the controller, the fix text handler, the TCP sub
 * display handler and the file timer handler that later calls rely on, so Init must run before
 * Activate, Close or any send. Every outgoing command goes to the main connection (key
 * MAIN_CONNECTION) and, for online text, is mirrored to the sub displays. Text from the text
 * timer, the file timer and broadcasts enters through SendExtOnlineText: it is sent at once when
 * connected, otherwise queued until HandleConnectionStateChanged drains the queue. Responses come
 * back through ProcessComResponse and are routed by protocol type, while the TextMode in
 * DisplayInfo.ViewInfo decides which operations are allowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

using DispManager.Components.Storage;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DataFileTimer;
using DispManager.Communication;
using DispManager.Dialogs;
using DispManager.Displays.EventAruments;
using DispManager.Displays.EventArguments;
using DispManager.Displays.Components;
using DispManager.Displays.Interfaces;
using Pelmeto.SXDisplay;
using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXEditor;

namespace DispManager.Displays
{
    [SuppressMessage("Microsoft.Naming", "CA1705:LongAcronymsShouldBePascalCased", Justification = "Avoid confusion with type 'SX502CPU'")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class needs access to many XC4 namespaces")]
    [SuppressMessage("Pelmeto.FxCopRules.Cpu", "CpuRules0025:MemberShouldBePersistable", Justification = "Documents are never serialized.")]
    [SuppressMessage("Pelmeto.FxCopRules.DesignRules", "PelmetoRules2401:EventHandlerMustBeUnsubscribed")]
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "TcpSubDisplayManager does not implement IDispose")]
    public partial class SX502DefaultDoc : DisplayDoc, IComDocument, ISXUserFontDisplay, ISXEditDisplay,
        ITextTimerTarget, ISXTextDisplay, IBroadcastClient, ITcpSubDisplays, ISXFixTextDisplay, IBrightnessTimerTarget,
        IFileTimerTarget
    {
        #region Fields
        /// <summary>
        /// Sole key placed in ComChannelKeys by InitComChannelKeys; every SendData, fix text and
        /// font call in this class targets it.
        /// </summary>
        private const int MAIN_CONNECTION = 100;      // Connection identifier for main connection
        /// <summary>
        /// Real CPU that renders onto dispSX502 and is driven by _sx502CpuController.
        /// </summary>
        private SX502CPU _sx502Cpu;
        /// <summary>
        /// Virtual CPU with a virtual display the same LED size as dispSX502; it expands macros
        /// into page commands and was created with HandleUpdateCustomMacros as its update callback.
        /// </summary>
        private SX502CPU _sx502CpuVirtual;
        private SX502CpuController _sx502CpuController;

        private string _onlineTextFile;
        private string _fixTextFile;
        /// <summary>
        /// One-step history of sent online text: SendOnlineText moves the current text into
        /// _lastOnlineText, and a failed echo in ProcessEchoResponse rolls back to it.
        /// </summary>
        private string _currentOnlineText = "";
        private string _lastOnlineText = "";
        /// <summary>
        /// Holds the editor text while fixed text mode owns the editor, so HandleTextModeChanged
        /// can put it back on return to online mode.
        /// </summary>
        private string _onlineText;
        private SXFixTextDispHandler _fixTextHandler;
        /// <summary>
        /// Texts that arrived while disconnected, in arrival order; SendOnlineTextQueue drains it
        /// after a successful connect.
        /// </summary>
        private Queue<string> _onlineTextQueue = new Queue<string>();

        private bool _connected;
        /// <summary>
        /// Set by Connect and cleared on any connection state change, so overlapping ConnectAsync
        /// calls are suppressed but a failed attempt can be retried.
        /// </summary>
        private bool _connectingInProgress;
        /// <summary>
        /// Starts true and is re-armed by InitConnection; SendInitData clears it so brightness,
        /// time and date go out once per connection setup.
        /// </summary>
        private bool _sendInit = true;
        private bool _firstActivate = true;

        private TcpSubDisplayHandler _subDisplayHandler;
        private FileTimerHandler _fileTimerHandler;
        private ICustomMacros _custMacros;

        private List<IBroadcastDisplay> _broadcastDisplays = new List<IBroadcastDisplay>();
        #endregion

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "2", Justification = "InitializeComponent is an external code")]
        public SX502DefaultDoc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The setter always stores the value but installs it on the CPUs and editor only in online
        /// mode; in fixed mode null is installed, and HandleTextModeChanged reinstalls the stored
        /// macros later.
        /// </summary>
        public ICustomMacros Macros
        {
            get { return _custMacros; }
            set
            {
                _custMacros = value;
                if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                    InitMacros(_custMacros);
                else
                    InitMacros(null);
            }
        }

        #region Methods
        /// <summary>
        /// Order matters: both CPUs must exist before the controller, InitMainWindow reads
        /// _sx502Cpu and _fixTextHandler, and Macros is assigned last because its setter touches
        /// both CPUs and the editor.
        /// </summary>
        public override void Init()
        {
            base.Init();
            var userFontInfo = DisplayInfo.GetUserFonts();
            var colorMapping = this.dispSX502.ColorPalette as ISX502ColorMapping;

            //
            // Init real SX502CPU
            //
            _sx502Cpu = Helper.DispDocInit.CreateSXCpu(this.FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay,
                userFontInfo[0], null);
            //
            // Init virtual SX502CPU for preview of custom macros
            //
            _sx502CpuVirtual = Helper.DispDocInit.CreateSXCpu(this.FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay,
                userFontInfo[0], this.HandleUpdateCustomMacros);

            //
            // Add UI items to CPU
            //
            Helper.DispDocInit.InitDisplay(this.dispSX502, DisplayInfo.GetSXDispInfo()[0]);
            _sx502Cpu.AddDisplay(this.dispSX502);
            // The virtual display takes its LED rows, columns and mode from the real display, so
            // expanded commands fit the same geometry.
            _sx502CpuVirtual.AddVirtualDisplay(dispSX502.LedY, dispSX502.LedX, dispSX502.DisplayMode);

            Helper.DispDocInit.InitEditor(this.sxEdit, null);

            //
            // Init the SX502CPU controller
            //
           _sx502CpuController = Helper.DispDocInit.CreateSx502CpuController(_sx502Cpu, this.sxEdit,
                this.HandleAutoPagingChanged);

            //
            // Init the fix text manager
            //
            _fixTextHandler =  Helper.DispDocInit.CreateFixTextHandler(SXEdit, DocMainWindowVM, DisplayInfo.ViewInfo.TextMode,
                this.HandleTextModeChanged);

            InitMainWindow();
            InitSubDisplays();
            InitFileTimer();

            //
            // Set some vairables; update custom text
            //
            Macros = new DefaultCustomMacros();
            // Seeds macro variable slots 0, 1 and 2 with fixed starting values, then signals the
            // end of the batch.
            this.Macros.Update(0, "200");
            this.Macros.Update(1, "100");
            this.Macros.Update(2, "300");
            this.Macros.UpdateComplete();
        }

        /// <summary>
        /// Disposes both CPUs and the UI controls, detaches the timer events without clearing the
        /// timer references, deregisters from every broadcast source and closes the sub display
        /// connections before the base class closes.
        /// </summary>
        protected override void Close()
        {
            _sx502Cpu.Dispose();
            _sx502CpuVirtual.Dispose();
            this.dispSX502.Dispose();
            this.sxEdit.Dispose();

            if (TextTimer != null)
                TextTimer.ShowTextEvent -= this.HandleTextTimerShowText;

            if (_brightnessTimer != null)
                _brightnessTimer.BrightnessEvent -= this.HandleBrightnessTimer;

            this.ClearBroadcast();
            _subDisplayHandler.Close();
            base.Close();
        }

        /// <summary>
        /// Sub display connections are opened only on the first activation and only when that
        /// activation happens in online mode; _firstActivate is cleared either way, so a document
        /// first activated in fixed mode does not connect them here.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            if (_firstActivate)
            {
                if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                    _subDisplayHandler.Init();  // connect to sub displays
                _firstActivate = false;
            }
        }

        protected override void InitMainWindow()
        {
            base.InitMainWindow();
            // Copies the CPU auto paging state and the fix text list names and selection into the
            // main window view model.
            DocMainWindowVM.AutoPage = _sx502Cpu.AutoPaging;
            DocMainWindowVM.UpdateFixTextNames(_fixTextHandler.TextListManager.TextCount);
            DocMainWindowVM.SelectedFixTextIndex = _fixTextHandler.TextListManager.CurTextIndex;
        }

        protected override void InitComChannelKeys()
        {
            // Replaces any previous keys so the channel only ever knows the single main
            // connection.
            ComChannelKeys.Clear();
            ComChannelKeys.Add(MAIN_CONNECTION);
        }
        #endregion

        #region Event handler
        /// <summary>
        /// The in-progress flag is cleared before anything else so Connect works again even when
        /// this event reports a failed connect; on success the init data goes first (once), then
        /// any queued online texts.
        /// </summary>
        protected override void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            _connectingInProgress = false;
            base.HandleConnectionStateChanged(sender, e);
            _connected = e.Connected;

            if (_connected)
            {
                if (_sendInit)
                    SendInitData();

                SendOnlineTextQueue();
            }
        }

        protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
        {
            base.HandleTransmissionCompleted(sender, e);
        }
        /// <summary>
        /// Detaches the file timer before the base class handles the close.
        /// </summary>
        protected override void HandleLayoutDocumentClosed(object sender, EventArgs e)
        {
            this.FileTimer = null;
            base.HandleLayoutDocumentClosed(sender, e);
        }

        protected override void HandleLayoutDocumentClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.HandleLayoutDocumentClosing(sender, e);
        }
        #endregion
        
        /// <summary>
        /// The flag is cleared first so a later reconnect does not resend. Each command goes to the
        /// main connection and then to the sub displays, e.g. brightness 7 gives "$B7" and 14:03:09
        /// gives "$SH140309"; the date command carries six digits in day, month, two-digit year
        /// order.
        /// </summary>
        private void SendInitData()
        {
            _sendInit = false;
            string addr = GetAddress(0);
            //
            // Set brightness
            //
            string com = "$B" + DisplayInfo.ViewInfo.Brightness.ToString();
            SendData(com, addr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(com, addr);
            //
            // Set time 
            //
            com = "$SH" + DateTime.Now.ToString("HHmmss");
            SendData(com, addr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(com, addr);
            //
            // Set Date 
            //
            com = "$SD" + DateTime.Now.ToString("ddMMyy");
            SendData(com, addr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(com, addr);
        }

        /// <summary>
        /// Installs the same macro set (or null to switch macros off) on both CPUs and the editor
        /// so preview, expansion and editing agree.
        /// </summary>
        private void InitMacros(ICustomMacros macros)
        {
            _sx502Cpu.CustomMacros = macros;
            _sx502CpuVirtual.CustomMacros = macros;
            DispManager.Displays.Helper.DispDocInit.InitEditor(this.sxEdit, macros);
        }

        private void InitSubDisplays()
        {
            // Subscribes to connect and reconnect results; the connections themselves are opened
            // later in Activate.
            _subDisplayHandler = new TcpSubDisplayHandler(DisplayInfo.TcpSubComInfo, 10, 5);
            _subDisplayHandler.ConnectDone += this.HandleSubDisplayConnectDone;
            _subDisplayHandler.ReconnectAborted += this.HandleSubDisplayReconnectAborted;
        }

        private void InitFileTimer()
        {
            // The handler is keyed by this document and the display name; its Updated event
            // delivers file content to HandleFileTimerUpdated.
            _fileTimerHandler = new FileTimerHandler(this, DisplayInfo.Name);
            _fileTimerHandler.Updated += this.HandleFileTimerUpdated;
        }
        private void DisplayDoc_Loaded(object sender, RoutedEventArgs e)
        {
            // Matches the editor width to the rendered width of the LED display once layout has
            // run.
            this.sxEdit.Width = this.dispSX502.ActualWidth;
        }

        private void DisplayDoc_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called back by the virtual CPU. In online mode it resends the current page command and,
        /// when there are variables, "$VP0" followed by "$VE" plus the variable string; each
        /// command goes to the main connection and then to the sub displays.
        /// </summary>
        private void HandleUpdateCustomMacros(object sender, EventArgs e)
        {
            if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                return;
            //
            // Send updated text to this display
            //
            string txtCom = _sx502CpuVirtual.PageTextCommand;
            string varCom = _sx502CpuVirtual.PageVariables;
            string addr = GetAddress(0);

            SendData(txtCom, addr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(txtCom, addr);

            if (varCom.Length > 0)
            {
                string resetCom = "$VP0";
                SendData(resetCom, addr, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(resetCom, addr);

                resetCom = "$VE" + varCom;
                SendData(resetCom, addr, MAIN_CONNECTION);
                _subDisplayHandler.SendSXText(resetCom, addr);
            }
        }

        /// <summary>
        /// Mirrors auto paging changes reported by the controller into the view model.
        /// </summary>
        private void HandleAutoPagingChanged(object source, AutoPagingEventArgs e)
        {
            DocMainWindowVM.AutoPage = e.AutoPaging;
        }

        /// <summary>
        /// Stores the new mode in DisplayInfo first, since Macros, OnlineText and many other
        /// members read it. Going to fixed mode saves the editor text and removes macros; going
        /// back reinstalls the stored macros and restores the saved text.
        /// </summary>
        private void HandleTextModeChanged(object sender, EventArgs e)
        {
            DisplayInfo.ViewInfo.TextMode = _fixTextHandler.TextMode;
            if (_fixTextHandler.TextMode==TextMode.fixedText)
            {
                _onlineText = this.SXEdit.Text;
                InitMacros(null);
            }
            else
            {
                InitMacros(this.Macros);
                this.SXEdit.Text = _onlineText;
            }


        }

        #region ISXEditDisplay Members
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public SXEditEx SXEdit
        {
            get { return sxEdit; }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public SXDispMode SXDispMode
        {
            // Taken from the first SX display entry, the same entry Init used for dispSX502.
            get { return this.DisplayInfo.GetSXDispInfo()[0].DisplayMode; }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public DisplayColorMode DispColorMode
        {
            get { return this.DisplayInfo.GetSXDispInfo()[0].ColorMode; }
        }

        #endregion

        #region ISXTextDisplay Members

        public void ToggleAutoPaging()
        {
            _sx502CpuController.ToggleAutoPaging();
        }

        /// <summary>
        /// Applied to both CPUs so the macro expansion pages at the same rate as the preview.
        /// </summary>
        public void SetPagingInterval(int interval)
        {
            _sx502Cpu.PagingInterval = interval;
            _sx502CpuVirtual.PagingInterval = interval;
        }

        #endregion

        #region ISXFixTextDisplay Members
        public TextMode Mode
        {
            get { return DisplayInfo.ViewInfo.TextMode; }
        }

        public string OnlineTextFile
        {
            get { return _onlineTextFile; }
            set { _onlineTextFile = value; }
        }

        public string FixTextFile
        {
            get { return _fixTextFile; }
            set { _fixTextFile = value; }
        }

        /// <summary>
        /// In online mode the getter refreshes the cached copy from the editor; in fixed mode both
        /// getter and setter only touch the cached copy, leaving the editor to the fix text
        /// handler.
        /// </summary>
        public string OnlineText
        {
            get 
            { 
                if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                    _onlineText = this.sxEdit.Text;
                return _onlineText; 
            }
            set
            {
                _onlineText = value;
                if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                    this.sxEdit.Text = _onlineText; 
            }
        }

        public List<string> FixText
        {
            get { return _fixTextHandler.Text; }
            set { _fixTextHandler.Text = value; }
        }

        /// <summary>
        /// Clears only the text and file name of the active mode; the other mode's data is kept.
        /// </summary>
        public void ClearText()
        {
            if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
            {
                _onlineTextFile = "";
                _onlineText = "";
                this.sxEdit.Text = _onlineText;
            }
            else if (DisplayInfo.ViewInfo.TextMode == TextMode.fixedText)
            { 
                _fixTextFile = "";
                _fixTextHandler.Text = new List<string>();
            }
        }

        public void PreviewCurrentOnlineText()
        {
            // Shows the last text recorded by SendOnlineText, or the rolled-back text after a
            // failed echo.
            _sx502CpuController.PreviewText(_currentOnlineText);
        }

        public bool FixTextModeEnabled
        {
            get { return DocMainWindowVM.FixTextMode; }
        }

        public TextListManager TextListManager
        {
            get { return _fixTextHandler.TextListManager; }
        }

        public void ToggleFixTextMode()
        {
            _fixTextHandler.ToggleFixTextMode();
        }

        /// <summary>
        /// Builds "$T" plus the current fix text index, e.g. index 3 gives "$T3"; sent to the main
        /// connection only, not to sub displays.
        /// </summary>
        public void CallFixText()
        {
            string com = "$T";
            string str = _fixTextHandler.TextListManager.CurTextIndex.ToString();
            com += str;
            SendData(com, GetAddress(0), MAIN_CONNECTION);
        }
        #endregion

        #region ICommunication Members

        public void Send()
        {
            SendToDisp();
        }

        public void Receive()
        {
            RequestDisp();
        }

        public void Connect()
        {
            // A second call while a connect is pending does nothing; the pending attempt's state
            // change resets the flag.
            if (_connectingInProgress)
                return;
            _connectingInProgress = true;
            ComChannelClient.ConnectAsync(ComChannelKeys.ToArray());
        }

        public void Disconnect(bool closeComChannel=true)
        {
            // Disconnects every registered key, which here is only the main connection.
            foreach (int key in ComChannelKeys)
            {
                ComChannelClient.Disconnect(key, closeComChannel);
            }
        }

        /// <summary>
        /// Re-arms _sendInit so the next successful connect sends brightness, time and date again.
        /// </summary>
        public void InitConnection()
        {
            InitComChannel();
            _sendInit = true;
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
            // Reading back is only possible for fixed text; RequestDisp throws in any other mode.
            get { return DisplayInfo.ViewInfo.TextMode == TextMode.fixedText; }
        }
        #endregion

        #region ISXUserFontDisplay Members
        public void SendFont(Pelmeto.SXTools.Fonts.SXCharacterSet sxcharSet)
        {
            // A null character set is rejected before any transfer starts.
            if (sxcharSet == null)
                throw new ArgumentNullException("sxcharSet");

            SendSXFont(sxcharSet, GetAddress(0), MAIN_CONNECTION);
        }

        public void ReceiveFont(Pelmeto.SXTools.Fonts.FontHeight sxUserFont)
        {
            ReceiveSXFont(sxUserFont, GetAddress(0), MAIN_CONNECTION);
        }

        public event EventHandler<Displays.Interfaces.SXFontReceivedEventArgs> FontReceived;
        #region OnRaiseEvent
        protected virtual void OnFontReceived(Displays.Interfaces.SXFontReceivedEventArgs e)
        {
            // The handler is copied into a local before the null check so an unsubscribe between
            // check and call cannot cause a null invocation.
            EventHandler<Displays.Interfaces.SXFontReceivedEventArgs> handler = FontReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Only half and full height have a stored path; any other value throws.
        /// </summary>
        public string GetFontFile(Pelmeto.SXTools.Fonts.FontHeight sxUserFont)
        {
            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.HalfHeight)
                return DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight;

            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.FullHeight)
                return DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight;

            throw new InvalidOperationException("sxUserFont");
        }

        /// <summary>
        /// Stores the new path for the given height, then reloads the user fonts into both CPUs so
        /// preview and expansion use the same glyphs.
        /// </summary>
        public void SetFontFile(Pelmeto.SXTools.Fonts.FontHeight sxUserFont, string fileName)
        {
            if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.HalfHeight)
                DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight = fileName;
            else if (sxUserFont == Pelmeto.SXTools.Fonts.FontHeight.FullHeight)
                DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight = fileName;
            else
                throw new InvalidOperationException("sxUserFont");

            DispManager.Displays.Helper.DispDocInit.SetSXCpuUserFonts(_sx502Cpu, DisplayInfo.GetUserFonts()[0]);
            DispManager.Displays.Helper.DispDocInit.SetSXCpuUserFonts(_sx502CpuVirtual, DisplayInfo.GetUserFonts()[0]);
        }

        public bool CanSendFont
        {
            get { return true; }
        }

        public bool CanReceiveFont
        {
            get { return true; }
        }
        #endregion

        #region ITextTimerTarget Members
        private ITextTimer _textTimer;
        /// <summary>
        /// The setter moves the ShowTextEvent subscription from the old timer to the new one;
        /// assigning the current timer again changes nothing, so the handler is never attached
        /// twice.
        /// </summary>
        public ITextTimer TextTimer
        {
            get { return _textTimer; }
            set
            {
                if (value != _textTimer)
                {
                    if (_textTimer != null)
                        _textTimer.ShowTextEvent -= this.HandleTextTimerShowText;
                    _textTimer = value;
                    if (_textTimer != null)
                        _textTimer.ShowTextEvent  += this.HandleTextTimerShowText;
                }
            }
        }

        /// <summary>
        /// Ignores events for other displays and anything outside online mode. Off the UI thread it
        /// re-posts itself through the Dispatcher, which runs these checks again. If the file
        /// cannot be loaded the text is dropped, and the mode is checked once more just before
        /// sending.
        /// </summary>
        private void HandleTextTimerShowText(object sender, ShowTextEventArgs e)
        {
            if (e.DispInfo.Name != this.DisplayInfo.Name )
                return;

            if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                return;

            if (Dispatcher.CheckAccess())
            {
                // because this call may not be on the thread for sending data to the server
                SXTextLoader textLoader = new SXTextLoader();
                if (!textLoader.LoadSingleText(e.TextFile))
                    return;

                if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                    return;

                SendExtOnlineText(textLoader.SingleText);
            }
            else
            {
                var tmp = new Action<object, ShowTextEventArgs>(HandleTextTimerShowText);
                Dispatcher.BeginInvoke(tmp, sender, e);
            }
        }
        #endregion

        #region IBrightnessTimerTarget Members
        private DispManager.Components.DisplayBrightnessTimer.IBrightnessTimer _brightnessTimer;
        /// <summary>
        /// Same subscription swap as TextTimer, for BrightnessEvent.
        /// </summary>
        public DispManager.Components.DisplayBrightnessTimer.IBrightnessTimer BrightnessTimer
        {
            get { return _brightnessTimer; }
            set 
            {
                if (value != _brightnessTimer )
                {
                    if (_brightnessTimer != null)
                        _brightnessTimer.BrightnessEvent -= this.HandleBrightnessTimer;
                    _brightnessTimer = value;
                    if (_brightnessTimer != null)
                        _brightnessTimer.BrightnessEvent += this.HandleBrightnessTimer;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Methode cannot be called by external object")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = "Methode cannot be called by external object")]
        private void HandleBrightnessTimer(object sender, DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs e)
        {
            if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                return;

            if (Dispatcher.CheckAccess())
            {
                // because this call is not on the thread for sending data to the server
                string addr = GetAddress(0);
                string com = "$B" + e.Brightness.ToString();
                SendData(com, addr, MAIN_CONNECTION);
            }
            else
            {
                var tmp = new Action<object, DispManager.Components.DisplayBrightnessTimer.BrightnessEventArgs>(HandleBrightnessTimer);
                Dispatcher.BeginInvoke(tmp, sender, e);
            }
        }
        #endregion

        #region private methods 
        /// <summary>
        /// Clears the virtual display first so a fixed text send is not followed by stale macro
        /// updates. Modem links get the configured auto disconnect time, other links -1. Online
        /// mode starts auto paging and sends the editor text; fixed mode sends the whole fix text
        /// list; any other mode throws.
        /// </summary>
        private void SendToDisp()
        {
            //
            // Send the data currently stored in the CPU to the display member via the comchannel
            // 
            DisableVirtualDisplay();

            if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
            {
                if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
                    ComChannelClient.SetAutoDisconnectTimer(DisplayInfo.ModemComInfo.AutoDisconnectTime);
                else
                    ComChannelClient.SetAutoDisconnectTimer(-1);

                _sx502CpuController.ActivateAutoPaging();

                SendOnlineText(this.SXEdit.Text);
            }
            else if (DisplayInfo.ViewInfo.TextMode == TextMode.fixedText)
            {
                if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
                    ComChannelClient.SetAutoDisconnectTimer(DisplayInfo.ModemComInfo.AutoDisconnectTime);
                else
                    ComChannelClient.SetAutoDisconnectTimer(-1);

                string addr = GetAddress(0);
                SendFixText(_fixTextHandler.Text, addr, MAIN_CONNECTION);
            }
            else
                throw new InvalidOperationException("TextMode");
        }

        /// <summary>
        /// The text is first run through the virtual CPU. If it reports no macro command, the raw
        /// text is sent and the virtual display is cleared; otherwise the expanded page command is
        /// sent and the virtual CPU keeps the text with auto paging on. The result goes to the main
        /// connection, then to the sub displays.
        /// </summary>
        private void SendOnlineText(string text)
        {
            string addr = GetAddress(0);

            _lastOnlineText = _currentOnlineText;
            _currentOnlineText = text;

            string str = EnableVirtualDisplay(text);  // use macros only for a virtual display
            if (!_sx502CpuVirtual.MacroAtCommand)
            {
                str = text;
                DisableVirtualDisplay();
            }
            SendData(str, addr, MAIN_CONNECTION);
            _subDisplayHandler.SendSXText(str, addr);
        }

        /// <summary>
        /// Only fixed text can be requested; the response arrives later through ProcessComResponse.
        /// </summary>
        private void RequestDisp()
        {
            string addr = GetAddress(0);
            if (DisplayInfo.ViewInfo.TextMode == TextMode.fixedText)
                ReceiveFixText(addr, MAIN_CONNECTION);
            else
                throw new InvalidOperationException("TextMode");
        }

        protected override void ProcessComResponse(IComProtocolEx comProtocol)
        {
            // Online text and XC4 Ethernet responses are accepted without action; any protocol
            // type not listed here throws.
            if (comProtocol is OnlineTextComProtocolEx)
                ;
            else if (comProtocol is FixTextComProtocolEx)
                ProcessFixText(comProtocol as FixTextComProtocolEx);
            else if (comProtocol is SXFontComProtocolEx)
                ProcessSXFont(comProtocol as SXFontComProtocolEx);
            else if (comProtocol is XC4CpuComProtocolEx)
                ProcessXC4CpuResponse(comProtocol as XC4CpuComProtocolEx);
            else if (comProtocol is XC4EthComProtocolEx)
                ;
            else if (comProtocol is EchoTextComProtocolEx)
                ProcessEchoResponse(comProtocol as EchoTextComProtocolEx);
            else if (comProtocol is EchoFixTextComProtocol)
                ProcessEchoFixText(comProtocol as EchoFixTextComProtocol);
            else
                throw new InvalidOperationException("ComProtocol unknown");
        }

        /// <summary>
        /// Returns true when the text was sent and previewed now, false when it was queued and a
        /// connect started; the file timer passes this result back as e.Result.
        /// </summary>
        private bool SendExtOnlineText(string text)
        {
            if (Connected)
            {
                SendOnlineText(text);
                _sx502CpuController.PreviewText(_currentOnlineText);
                return true;
            }
            else
            {
                SetOnlineTextQueue(text);
                return false;
            }
        }

        /// <summary>
        /// Outside online mode queued texts are discarded. Otherwise the auto disconnect timer is
        /// set once, then texts are sent oldest first and each is previewed, so the preview ends on
        /// the newest text.
        /// </summary>
        private void SendOnlineTextQueue()
        {
            if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
            {
                _onlineTextQueue.Clear();
                return;
            }

            if (_onlineTextQueue.Count > 0)
            {
                if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
                    ComChannelClient.SetAutoDisconnectTimer(DisplayInfo.ModemComInfo.AutoDisconnectTime);
                else
                    ComChannelClient.SetAutoDisconnectTimer(-1);

                while (_onlineTextQueue.Count > 0)
                {
                    string text = _onlineTextQueue.Dequeue();
                    SendOnlineText(text);
                    _sx502CpuController.PreviewText(text);
                }
            }
        }

        /// <summary>
        /// Null is rejected before queueing. Because Connect does nothing while a connect is
        /// pending, several texts can pile up behind one connection attempt.
        /// </summary>
        private void SetOnlineTextQueue(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            _onlineTextQueue.Enqueue(text);
            Connect();
        }

        private void ProcessFixText(FixTextComProtocolEx comProtocol)
        {
            //
            //  Process the received fix text, store returned fixed text to TextListManager for
            //  text transfer actions.
            //  Load the fix text into SXEditEx. Bypass TextListManager!
            //
            if (comProtocol.Result == TransferResult.Success)
            {
                // Only a successful read-back replaces the fix text list; results of sends and
                // failed transfers are ignored.
                if (comProtocol.TransferMode != TransferMode.Receive)
                    return;  // data has be sent from GUI to CPU by ICommunicationManager

                _fixTextHandler.Text = comProtocol.TextList;
            }
        }

        private void ProcessSXFont(SXFontComProtocolEx comProtocol)
        {
            if (comProtocol.Result == TransferResult.Success)
            {
                if (comProtocol.TransferMode != TransferMode.Receive)
                    return;  // data has be sent from GUI to CPU by ICommunicationManager
                
                //
                // Received SX user font
                //
                string path = System.IO.Path.GetDirectoryName(DisplayInfo.FullFileName);
                // The received character set is reported together with the display name and the
                // folder of the display file.
                Displays.Interfaces.SXFontReceivedEventArgs args = new Displays.Interfaces.SXFontReceivedEventArgs(comProtocol.CharacterSet,
                    DisplayInfo.Name, path);
                OnFontReceived(args);
            }
        }

        /// <summary>
        /// Process status data from XC4CPU send as response to send or receive commands. 
        /// </summary>
        /// <param name="comProtocol"></param>
        private void ProcessXC4CpuResponse(XC4CpuComProtocolEx comProtocol)
        {
            //
            //  Write and display an error log
            //
            if (comProtocol.Result != TransferResult.Success)
            {
                // Failed responses have their error list stored in XC4CpuError.log under the
                // product data path; successful ones are ignored.
                string appPath = DispManager.Components.Helper.MyAssemblyInfo.ProductDataPath();
                string filePath = appPath + "\\XC4CpuError.log";

                global::XC4.IO.AppData.XC4DataExporter.StoreXC4Error(filePath, comProtocol.ErrList);
            }
        }

        private void ProcessEchoResponse(EchoTextComProtocolEx comProtocol)
        {
            // Success shows a 5-second timed confirmation over the main window. On failure the
            // current text rolls back one step and the preview is refreshed; only one step of
            // history exists, so a second failure in a row previews the same text again.
            if (comProtocol.Result == TransferResult.Success)
            {
                string msg = this.DisplayInfo.Name + "\r\n" +
                    DisplayDoc._res.GetString("msgDataTransmissionOK");
                var t = new TimedDlg()
                    { 
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                        Title = App.Resx.GetString("appName"), Message = msg, 
                        Image = MessageBoxImage.Asterisk, Seconds = 5 };
                t.ShowDialog();
            }
            else
            {
                _currentOnlineText = _lastOnlineText;
                _sx502CpuController.PreviewText(_currentOnlineText);
            }
        }

        private void ProcessEchoFixText(EchoFixTextComProtocol comProtocol)
        {
            // Failures are ignored. A successful read-back replaces the fix text list; a
            // successful send shows the same timed confirmation as online text.
            if (comProtocol.Result != TransferResult.Success)
                return;

            if (comProtocol.TransferMode == TransferMode.Receive)
            {
                _fixTextHandler.Text = comProtocol.TextList;
            }
            else if (comProtocol.TransferMode == TransferMode.Send)
            {
                string msg = this.DisplayInfo.Name + "\r\n" +
                    DisplayDoc._res.GetString("msgDataTransmissionOK");
                var t = new TimedDlg()
                { 
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Title = App.Resx.GetString("appName"), Message = msg, 
                    Image = MessageBoxImage.Asterisk, Seconds = 5 };
                t.ShowDialog();
            }
        }
        #endregion

        #region IBroadcastClient Members
        public bool AddBroadcast(IBroadcastDisplay sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            // A sender is accepted only if its Id is listed in this display's broadcast ids, no
            // registered sender already has that Id, and the sender supports this client; only
            // then is it added and asked to Register. Every other case returns false without side
            // effects.
            var strId = this.DisplayInfo.GetBroadcastDispIds().Find((string id) => { return id == sender.Id; });
            if (strId != null)
            {
                IBroadcastDisplay broadcastDisp = _broadcastDisplays.Find((IBroadcastDisplay disp) => { return disp.Id == sender.Id; });
                if (broadcastDisp == null)
                {
                    if (!sender.IsClientSupported(this))
                        return false;
                    _broadcastDisplays.Add(sender);
                    sender.Register(this);

                    return true;
                }
            }

            return false;
        }

        public bool RemoveBroadcast(IBroadcastDisplay sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            // Deregister is called even when the sender is not in the list; the return value tells
            // whether it was.
            sender.Deregister(this);
            return _broadcastDisplays.Remove(sender);
        }
        
        public void ClearBroadcast()
        {
            // Always removes the entry at index 0; the same reference is passed to
            // RemoveBroadcast, so List.Remove finds it and the loop ends once the list is empty.
            while (_broadcastDisplays.Count > 0)
            {
                IBroadcastDisplay disp = _broadcastDisplays[0];
                RemoveBroadcast(disp);
            }
        }

        public bool BroadcastEnabled
        {
            // Broadcast updates are only accepted in online mode, matching the check in
            // UpdateBroadcastItem.
            get { return DisplayInfo.ViewInfo.TextMode == TextMode.onlineText; }
        } // BroadcastEnabled

        public void UpdateBroadcastItem(IBroadcastDisplay sender, BroadcastItem item)
        {
            // Goes through SendExtOnlineText, so broadcast text is queued while disconnected.
            if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                SendExtOnlineText(item.Text);
        }
        #endregion

        #region ITcpSubDisplays Members
        public List<DispManager.Components.Data.TcpConnectionInfo> DispConnectionInfo
        {
            // Pass-through to the sub display handler, which owns the connection list.
            get { return _subDisplayHandler.DispConnectionInfo; }
            set { _subDisplayHandler.DispConnectionInfo = value; }
        }

        private void HandleSubDisplayConnectDone(object sender, TcpConnectionEventArgs e)
        {
            // Only failed connects are reported; off the UI thread the handler re-posts itself so
            // the message box opens on the Dispatcher thread with the document name, IP address
            // and port.
            if (!e.Connected)
            {
                if (Dispatcher.CheckAccess())
                {
                    // because this call is not on the thread for sending data to the server
                    string text = string.Format(DisplayDoc._res.GetString("msgErrTcpSubConnection"),
                         DocName, e.IpAdr, e.Port);
                    MessageBox.Show(text, App.Resx.GetString("appName"),
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    var tmp = new Action<object, TcpConnectionEventArgs>(HandleSubDisplayConnectDone);
                    Dispatcher.BeginInvoke(tmp, sender, e);
                }
            }
        }

        /// <summary>
        /// Reports an aborted reconnect the same way, always showing an error box on the UI thread.
        /// </summary>
        private void HandleSubDisplayReconnectAborted(object sender, TcpConnectionEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                // because this call is not on the thread for sending data to the server
                string text = string.Format(DisplayDoc._res.GetString("msgErrTcpSubConnectionBreak"),
                     DocName, e.IpAdr, e.Port);
                MessageBox.Show(text, App.Resx.GetString("appName"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                var tmp = new Action<object, TcpConnectionEventArgs>(HandleSubDisplayReconnectAborted);
                Dispatcher.BeginInvoke(tmp, sender, e);
            }
        }
        #endregion

        #region IFileTimerTarget Members
        public DispManager.Components.DataFileTimer.IFileTimer FileTimer
        {
            // Pass-through to the file timer handler; HandleLayoutDocumentClosed sets it to null.
            get { return _fileTimerHandler.FileTimer; }
            set { _fileTimerHandler.FileTimer = value; }
        }

        public string TargetID
        {
            get { return _fileTimerHandler.TargetID; }
        }

        private void HandleFileTimerUpdated(object sender, FileTimerUpdateEventArgs e)
        {
            // The timer data is cast straight to string, and e.Result tells the timer whether the
            // text went out now (true) or was queued (false).
            string text = (string)e.Data;
            e.Result = SendExtOnlineText(text);
        }
        #endregion

        private void DisableVirtualDisplay()
        {
            // An empty command and auto paging off leave the virtual CPU idle.
            _sx502CpuVirtual.Command = "";
            _sx502CpuVirtual.AutoPaging = false;
        }

        private string EnableVirtualDisplay(string text)
        {
            // Line breaks are stripped before the text reaches the virtual CPU, e.g. "AB\r\nCD"
            // becomes "ABCD". The page command is read before auto paging is switched on, so the
            // caller gets the first page's command.
            _sx502CpuVirtual.Command = text.Replace("\r\n", "");
            string com = _sx502CpuVirtual.PageTextCommand;
            _sx502CpuVirtual.AutoPaging = true;

            return com;
        }

        #region TEST
        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {

        }
        
        private void buttonTest2_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonTest3_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
