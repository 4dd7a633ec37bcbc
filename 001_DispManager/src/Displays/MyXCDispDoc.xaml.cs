/*
 * Drives an XC board document that pairs one SX502 matrix display with two S302 numeric displays,
 * sends their content over a single com channel and mirrors each command to TCP sub displays. Init
 * builds two SX502 CPUs: one bound to the visible display, and one virtual that renders off-screen
 * and reports page text and variables through HandleUpdateCustomMacros. It then sets up the
 * editor, the numeric address table and the sub-display handler. When the channel connects, init
 * data and a full send go out once per InitConnection. Text-timer texts are sent at once when
 * connected; otherwise they are queued, a connect is started, and the queue is flushed on the next
 * connect.
 */
namespace DispManager.Displays {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Shapes;
    using System.IO;
    using System.Threading;
    using Pelmeto.S302;
    using DispManager.Communication;
    using DispManager.Components;
    using DispManager.Displays.Components;
    using DispManager.Displays.Helper;
    using DispManager.Components.OnlineTextTimer;
    using DispManager.Components.DisplayBrightnessTimer;
    using Pelmeto.SXTools.Fonts;
    using Pelmeto.SXDisplay.SX502;
    using Pelmeto.SXDisplay;
    using Pelmeto.SXEditor;
    using DispManager.Displays.Interfaces;
    using DispManager.Components.Storage;
    using DispManager.ViewModel;

    /// <summary>
    /// Interaction logic for MyXCDispDoc.xaml
    /// </summary>
    public partial class MyXCDispDoc : ComChannelDisp, ISXEditDisplay, ISXTextDisplay, IComDocument, ISXUserFontDisplay, ITextTimerClient, ITcpSubDisplays
                                       , IBrightnessTimerClient
    {
        /// <summary>
        /// Sole key placed in ComChannelKeys; every SendData, SendText and font call in this class
        /// targets it.
        /// </summary>
        private const int MAIN_CONNECTION = 100;

        /// <summary>
        /// CPU that renders to the visible dispSX502 control.
        /// </summary>
        private SX502CPU _sx502Cpu;
        /// <summary>
        /// Off-screen CPU on a virtual display; its page command is what SendOnlineText transmits
        /// when it reports MacroAtCommand.
        /// </summary>
        private SX502CPU _sx502CpuVirtual;
        private SX502CpuController _sx502CpuController;
        private string _onlineTextFile;
        private string _onlineText;
        /// <summary>
        /// Last text passed to SendOnlineText, replayed by PreviewCurrentOnlineText.
        /// </summary>
        private string _currentOnlineText = "";
        /// <summary>
        /// Texts from the text timer that arrived while disconnected; drained in arrival order by
        /// SendOnlineTextQueue after the next connect.
        /// </summary>
        private Queue<string> _onlineTextQueue = new Queue<string>();
        private TcpSubDisplayHandler _subDisplayHandler; 
        private DeviceAdrTable<S302Disp> _numDispAdr;
        private ITextTimer _textTimer;
        private IBrightnessTimer _brightnessTimer;
        /// <summary>
        /// True until SendInitData runs; InitConnection sets it again so the next connect resends
        /// init data and the full content.
        /// </summary>
        private bool _sendInit = true;
        /// <summary>
        /// Lets Activate open the sub-display connections only on the first activation.
        /// </summary>
        private bool _firstActivate = true;
        public MyXCDispDoc()
        {
            InitializeComponent();

            base.DocMainWindowVM.XcBoard = true; 
        }
        #region Base

        protected override DocumentVM CreateDocumentVM()
        {
            return new MyXCDispDocVM(this.DisplayInfo);
        }

        /// <summary>
        /// Order matters: both CPUs must exist before displays are attached and the controller is
        /// created, and _numDispAdr must be filled before EqualizeNumDispSize. InitSubDisplays
        /// creates _subDisplayHandler, which Close, Activate and every send path use without a null
        /// check, so Init must run before them.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Indexes [0] and [1] directly, so Init expects at least one user font entry, one SX
            // display info and two S display infos.
            UserFontInfo[] userFontInfos = this.DisplayInfo.GetUserFonts();
            ISX502ColorMapping colMap = dispSX502.ColorPalette as ISX502ColorMapping;
            this._sx502Cpu = DispDocInit.CreateSXCpu(this.FontDisposer, colMap
                                                    , this.DisplayInfo.ViewInfo.PageDelay, userFontInfos[0], null);
            // Only the virtual CPU is given HandleUpdateCustomMacros as a callback; the visible
            // CPU gets null.
            this._sx502CpuVirtual = DispDocInit.CreateSXCpu(this.FontDisposer, colMap
                                                    , this.DisplayInfo.ViewInfo.PageDelay, userFontInfos[0], this.HandleUpdateCustomMacros);

            DispDocInit.InitDisplay(this.dispSX502, this.DisplayInfo.GetSXDispInfo()[0]);
            DispDocInit.InitDisplay(this.numDisp1, this.DisplayInfo.GetSDispInfo()[0]);
            DispDocInit.InitDisplay(this.numDisp2, this.DisplayInfo.GetSDispInfo()[1]);
            
            this._sx502Cpu.AddDisplay(this.dispSX502);
            // The virtual display takes the LED rows, columns and mode of the real one, so both
            // CPUs work on the same geometry.
            this._sx502CpuVirtual.AddVirtualDisplay(dispSX502.LedY, dispSX502.LedX, dispSX502.DisplayMode);
                
            DispDocInit.InitEditor(this.sxEdit);
            // The controller works on the visible CPU and the editor; HandleAutoPagingChanged
            // keeps the window's AutoPage flag in sync with it.
            this._sx502CpuController = DispDocInit.CreateSx502CpuController(this._sx502Cpu, this.sxEdit
                                                                          , this.HandleAutoPagingChanged);
            InitMainWindow();

            InitNumDispAdr();

            EqualizeNumDispSize();

            InitSubDisplays();

        }

        /// <summary>
        /// Disposes both CPUs, the display and the editor, detaches the timer handlers so the
        /// timers stop calling into this document, and closes the sub-display connections before
        /// base cleanup.
        /// </summary>
        protected override void Close()
        {
            this._sx502Cpu.Dispose();
            this._sx502CpuVirtual.Dispose();
            this.dispSX502.Dispose();
            this.sxEdit.Dispose();

            if (this.TextTimer != null)
            {
                this.TextTimer.ShowTextEvent -= this.HandleTextTimerShowText;
            }

            if (this._brightnessTimer != null)
            {
                this._brightnessTimer.BrightnessEvent -= this.HandleBrightnessTimer; 
            }

            this._subDisplayHandler.Close();
            
            base.Close();
        }

        /// <summary>
        /// Sub-display connections are opened only on the first activation and only in online text
        /// mode; later activations never open them, even after a mode change.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            if (this._firstActivate == true)
            {
                if (this.DisplayInfo.ViewInfo.TextMode == TextMode.Online)
                {
                    this._subDisplayHandler.Init();
                }
                this._firstActivate = false;               
            }
        }
        #endregion

        #region Main Window

        protected override void InitMainWindow()
        {
            base.InitMainWindow();
            // Seeds the window's auto page flag from the visible CPU; later changes arrive through
            // HandleAutoPagingChanged.
            base.DocMainWindowVM.AutoPage = this._sx502Cpu.AutoPaging;
        }
        #endregion

        #region Com Connection
        #region Overrides

        /// <summary>
        /// Replaces any existing keys with MAIN_CONNECTION alone, so the connect and disconnect
        /// loops touch just this channel.
        /// </summary>
        protected override void InitComChannelKeys()
        {
            this.ComChannelKeys.Clear();
            this.ComChannelKeys.Add(MAIN_CONNECTION);
        }

        /// <summary>
        /// The base call updates _connected, so it must run first. On every connect the queued
        /// online texts are flushed; init data and a full send happen only while _sendInit is set.
        /// </summary>
        protected override void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            base.HandleConnectionStateChanged(sender, e);

            if (this._connected == true)
            {
                if (this._sendInit == true)
                {
                    this.SendInitData();
                    this.SendToDisp();
                }
                this.SendOnlineTextQueue();
            }
        }

        protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
        {
            base.HandleTransmissionCompleted(sender, e);
        }

        #endregion
        #endregion
        #region Private

        /// <summary>
        /// Sends brightness to the SX address and to each numeric display address, then the current
        /// time and date to the SX address. Each command goes over MAIN_CONNECTION and to the sub
        /// displays with the same address.
        /// </summary>
        private void SendInitData()
        {
            //Initialization of displays --> only done one time.
            //don't start again while reconnection!

            this._sendInit = false;

            string key = this.GetAddress(0);
            string comValue;

            // Brightnes
            comValue = "$B" + this.DisplayInfo.ViewInfo.Brightness;
            this.SendData(comValue, key, MAIN_CONNECTION);
            // A brightness of 7 yields "$B7" here.
            this._subDisplayHandler.SendSXText(comValue, key);

            // Brightness for Small Displays
            foreach (S302Disp smallDisp in this._numDispAdr.GetDevices())
            {
                var address = this._numDispAdr.GetAdr(smallDisp);

                this.SendData(comValue, address, MAIN_CONNECTION);
                this._subDisplayHandler.SendSXText(comValue, address);
            }

            // Set the time
            // Concatenate "$SH" with the current time in HHmmss format
            comValue = "$SH" + DateTime.Now.ToString("HHmmss");
            // At 14:05:09 local time this sends "$SH140509".
            this.SendData(comValue, key, MAIN_CONNECTION);
            this._subDisplayHandler.SendSXText(comValue, key);

            // Set the date
            // Concatenate "$SD" with the current date in ddMMyy format
            comValue = "$SD" + DateTime.Now.ToString("ddMMyy");
            this.SendData(comValue, key, MAIN_CONNECTION);
            this._subDisplayHandler.SendSXText(comValue, key);
        }

        private void InitMacros(ICustomMacros macros)
        {
            this._sx502Cpu.CustomMacros = macros;
            this._sx502CpuVirtual.CustomMacros = macros;
            DispDocInit.InitEditor(this.sxEdit, macros);
        }

        /// <summary>
        /// Only configures the handler and subscribes to its events; connections are started in
        /// Activate.
        /// </summary>
        private void InitSubDisplays()
        {
            this._subDisplayHandler = new TcpSubDisplayHandler(this.DisplayInfo.TcpSubComInfo, 10, 5);
            // Both events may arrive off the UI thread; the handlers re-post themselves through
            // the Dispatcher before showing a message box.
            this._subDisplayHandler.ConnectDone += this.HandleSubDisplayConnectDone;
            this._subDisplayHandler.ReconnectAborted += this.HandleSubDisplayReconnectAborted;
        }

        /// <summary>
        /// Uses fixed addresses rather than GetAddress, unlike the numeric-only document.
        /// </summary>
        private void InitNumDispAdr()
        {
            this._numDispAdr = new DeviceAdrTable<S302Disp>();

            // Disp_11 and Disp_12 local control adr
            string[] sAdr = new string[] { "11", "12" };
            S302Disp[] numDisplays = new S302Disp[] { this.numDisp1, this.numDisp2 };

            // The two arrays are passed in the same order: "11" beside numDisp1 and "12" beside
            // numDisp2.
            this._numDispAdr.Init(sAdr, numDisplays);
        }

        /// <summary>
        /// Set the size of the internal numeric displays width to the maximum size of all.
        /// </summary>
        private void EqualizeNumDispSize()
        {
            // Example: widths 80 and 120 give max 120 with maxDisp on the 120 display, so only the
            // other one is set to 120. If no width exceeds 0 (for example all NaN), maxDisp stays
            // null and every display gets width 0.
            S302Disp maxDisp = null;
            double max = 0;

            foreach (var disp in this._numDispAdr.GetDevices())
            {
                if (disp.Width > max)
                {
                    max = disp.Width;
                    maxDisp = disp;
                }
            }

            foreach (var disp in this._numDispAdr.GetDevices())
            {
                if (disp != maxDisp)
                {
                    disp.Width = max;
                }
            }
        }

        private void DisplayDoc_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs as the virtual CPU's callback. In online mode it sends the CPU's current page text
        /// to the SX address, and when the page has variables it follows with "$VP0" and then "$VE"
        /// plus the variable string. Every command is mirrored to the sub displays; outside online
        /// mode nothing is sent.
        /// </summary>
        private void HandleUpdateCustomMacros(object sender, EventArgs e)
        {
            // online text:
            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.Online)
            {
                return;
            }

            string text = this._sx502CpuVirtual.PageTextCommand;
            string variables = this._sx502CpuVirtual.PageVariables;
            string key = this.GetAddress(0);
            this.SendText(text, key, MAIN_CONNECTION);
            this._subDisplayHandler.SendSXText(text, key);

            // Variables must not be null; an empty string skips both variable commands. Example:
            // variables "ABC" give "$VP0" and then "$VEABC".
            if (variables.Length > 0)
            {
                string comValue = "$VP0";
                this.SendText(comValue, key, MAIN_CONNECTION);
                this._subDisplayHandler.SendSXText(comValue, key);

                comValue = "$VE" + variables;
                this.SendText(comValue, key, MAIN_CONNECTION);
                this._subDisplayHandler.SendSXText(comValue, key);
            }
        }

        /// <summary>
        /// Raised by the controller created in Init; copies the new auto paging state into the
        /// window view model.
        /// </summary>
        private void HandleAutoPagingChanged(object source, AutoPagingEventArgs e)
        {
            base.DocMainWindowVM.AutoPage = e.AutoPaging;
        }
        #endregion
        #region ISXEditDisplay Members

        public SXEditEx SXEdit
        {
            get { return this.sxEdit; }
        }

        public SXDispMode SXDispMode
        {
            // Both this and DispColorMode read the first SX display info, the same entry Init used
            // for dispSX502.
            get { return this.DisplayInfo.GetSXDispInfo()[0].DisplayMode; }
        }

        public DisplayColorMode DispColorMode
        {
            get { return this.DisplayInfo.GetSXDispInfo()[0].ColorMode; }
        }

        public void ToggleAutoPaging()
        {
            this._sx502CpuController.ToggleAutoPaging();
        }

        /// <summary>
        /// Both CPUs get the same interval, so the off-screen pages change at the same rate as the
        /// visible ones.
        /// </summary>
        public void SetPagingInterval(int interval)
        {
            this._sx502Cpu.PagingInterval = interval;
            this._sx502CpuVirtual.PagingInterval = interval;  
        }
        #endregion
        #region ISXTextDisplay Members

        public TextMode Mode
        {
            get { return this.DisplayInfo.ViewInfo.TextMode; }
        }

        public OnlineTextType OnlineTextType
        {
            // Always a single text, matching the one-element list that OnlineText returns.
            get { return Interfaces.OnlineTextType.SingleText; }
        }

        public string OnlineTextFile
        {
            get { return this._onlineTextFile; }
            set { this._onlineTextFile = value; }
        }

        public string FixTextFile
        {
            // This display keeps no fixed text; both accessors throw InvalidOperationException, as
            // do those of FixText.
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The getter reloads _onlineText from the editor on each call and wraps it in a new
        /// one-element list. The setter keeps only the first entry, or "" for an empty list, and
        /// writes it to the editor.
        /// </summary>
        public List<string> OnlineText
        {         
            get
            {
                this._onlineText = this.sxEdit.Text;
                return new List<string>() { this._onlineText };
            }
            set
            {
                List<string> text = value;
                this._onlineText = text.Count > 0 ? text[0] : "";
                this.sxEdit.Text = this._onlineText;
            }
        }

        /// <summary>
        /// The single-string form maps onto the list property, so it also reads and writes the
        /// editor text.
        /// </summary>
        string ISXTextDisplay.OnlineText
        {
            get { return this.OnlineText[0]; }
            set { this.OnlineText = new List<string>() { value }; }
        }

        public List<string> FixText
        {
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// _currentOnlineText is left alone, so PreviewCurrentOnlineText still shows the last sent
        /// text.
        /// </summary>
        public void ClearText()
        {
            this._onlineTextFile = "";
            this._onlineText = "";
            this.sxEdit.Text = this._onlineText;
        }

        public void PreviewCurrentOnlineText()
        {
            // Shows the last text passed to SendOnlineText, or "" before any send.
            this._sx502CpuController.PreviewText(this._currentOnlineText);   
        }
        #endregion
        #region IComDocument Members

        /// <summary>
        /// Sends the editor text and the numeric display commands now; init data goes out only on
        /// connect.
        /// </summary>
        public void Send()
        {
            this.SendToDisp();
        }

        public void Receive()
        {
            // The document only sends, matching CanReceive returning false.
            throw new InvalidOperationException();
        }
        #endregion
        #region IComChannelClient Members
        /// <summary>
        /// Only starts an asynchronous connect; the result arrives through
        /// HandleConnectionStateChanged.
        /// </summary>
        public void Connect()
        {
            this.ConnectAsync();
        }

        /// <summary>
        /// Returns at once while an earlier attempt is flagged as in progress, so repeated calls
        /// from SetOnlineTextQueue start only one connect.
        /// </summary>
        public void ConnectAsync()
        {
            if (this._connectingInProgress == true)
            {
                return;
            }
            this._connectingInProgress = true;
            this.ComChannelClient.ConnectAsync(this.ComChannelKeys.ToArray());
        }

        /// <summary>
        /// Blocking variant; the failed connection descriptions come straight from the com client.
        /// </summary>
        public override bool Connect(out List<string> failedComDescriptions)
        {
            return this.ComChannelClient.Connect(this.ComChannelKeys.ToArray(), out failedComDescriptions);
        }

        /// <summary>
        /// Disconnects every key, here just MAIN_CONNECTION, and passes closeComChannel through
        /// unchanged.
        /// </summary>
        public void Disconnect(bool closeComChannel = true)
        {
            foreach (int key in this.ComChannelKeys)
            {
                this.ComChannelClient.Disconnect(key, closeComChannel);
            }
        }

        /// <summary>
        /// Setting _sendInit after InitComChannel makes the next connect resend brightness, time,
        /// date and the full content.
        /// </summary>
        public void InitConnection()
        {
            this.InitComChannel();
            this._sendInit = true;
        }

        public bool Connected
        {
            get { return this._connected; }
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
            get { return this.DisplayInfo.ComInfo.IOMode; }
        }
        #endregion
        #region ISXUserFontDisplay Members
        /// <summary>
        /// A null set is rejected before anything is sent; the font goes to the SX address on
        /// MAIN_CONNECTION.
        /// </summary>
        public void SendFont(SXCharacterSet sxcharSet)
        {
            if (sxcharSet == null)
            {
                throw new ArgumentNullException("sxcharSet");
            }

            this.SendSXFont(sxcharSet, this.GetAddress(0), MAIN_CONNECTION);
        }

        public void ReceiveFont(FontHeight sxUserFont)
        {
            // Starts a font read; the font comes back through ProcessComResponse and the
            // FontReceived event, not as a return value.
            this.ReceiveSXFont(sxUserFont, this.GetAddress(0), MAIN_CONNECTION);
        }

        public event EventHandler<SXFontReceivedEventArgs> FontReceived;

        /// <summary>
        /// Copies the delegate into a local before the null check, so an unsubscribe between the
        /// check and the call cannot make it null.
        /// </summary>
        protected virtual void OnFontReceived(SXFontReceivedEventArgs e)
        {
            EventHandler<SXFontReceivedEventArgs> handler = this.FontReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Maps Half and Full to the paths of the first user font entry; any other height throws.
        /// </summary>
        public string GetFontFile(FontHeight sxUserFont)
        {
            if (sxUserFont == FontHeight.Half)
            {
                return this.DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight;
            }
            else if (sxUserFont == FontHeight.Full)
            {
                return this.DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight;
            }
            else
            {
                throw new InvalidOperationException("sxUserFont");
            }
        }

        /// <summary>
        /// After the path is stored, both CPUs reload the first user font entry, so later text uses
        /// the changed font.
        /// </summary>
        public void SetFontFile(FontHeight sxUserFont, string fileName)
        {
            if (sxUserFont == FontHeight.Half)
            {
                this.DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight = fileName;
            }
            else if (sxUserFont == FontHeight.Full)
            {
                this.DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight = fileName;
            }
            else
            {
                throw new InvalidOperationException("sxUserFont");
            }
            DispDocInit.SetSXCpuUserFonts(this._sx502Cpu, this.DisplayInfo.GetUserFonts()[0]);
            DispDocInit.SetSXCpuUserFonts(this._sx502CpuVirtual, this.DisplayInfo.GetUserFonts()[0]);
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

        #region ITextTimerClient Members

        /// <summary>
        /// The setter moves the ShowTextEvent subscription from the old timer to the new one;
        /// assigning the same timer again does nothing, so the handler is never attached twice.
        /// </summary>
        public ITextTimer TextTimer
        {
            get { return this._textTimer; }
            set
            {
                if (value != this._textTimer)
                {
                    if (this._textTimer != null)
                    {
                        this._textTimer.ShowTextEvent -= this.HandleTextTimerShowText;
                    }
                    this._textTimer = value;
                    if (this._textTimer != null)
                    {
                        this._textTimer.ShowTextEvent += this.HandleTextTimerShowText;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores null items, items for other displays, and all items outside online mode. On the
        /// UI thread it loads the item's text file, then sends and previews it if connected, or
        /// queues it and starts a connect otherwise. Off the UI thread it re-posts itself through
        /// the Dispatcher and returns.
        /// </summary>
        private void HandleTextTimerShowText(object sender, ShowTextEventArgs e)
        {
            TextTimerItem item = e.Item;

            if (item == null)
            {
                return;
            }

            if (item.DispInfo.Name != this.DisplayInfo.Name)
            {
                return;
            }

            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.Online)
            {
                return;
            }

            if (this.Dispatcher.CheckAccess() == true)
            {
                SXTextLoader loader = new SXTextLoader();

                // A text file that fails to load is dropped without sending or queuing.
                if (loader.LoadSingleText(item.TextFile) == false)
                {
                    return;
                }

                if (this.DisplayInfo.ViewInfo.TextMode != TextMode.Online)
                {
                    return;
                }

                if (this.Connected == true)
                {
                    this.SendOnlineText(loader.SingleText);
                    this._sx502CpuController.PreviewText(loader.SingleText);
                }
                else
                {
                    // The queued text is previewed only later, when SendOnlineTextQueue sends it.
                    this.SetOnlineTextQueue(loader.SingleText);
                }
            }
            else
            {
                Action< object, ShowTextEventArgs > action = this.HandleTextTimerShowText;
                this.Dispatcher.BeginInvoke(action, sender, e);
            }
        }
        #endregion
        #region IBrightnessTimerClient Members
        /// <summary>
        /// Same subscription swap as TextTimer, for BrightnessEvent.
        /// </summary>
        public IBrightnessTimer BrightnessTimer
        {
            get { return this._brightnessTimer; }
            set
            {
                if (value != this._brightnessTimer)
                {
                    if (this._brightnessTimer != null)
                    {
                        this._brightnessTimer.BrightnessEvent -= this.HandleBrightnessTimer;
                    }
                    this._brightnessTimer = value;
                    if (this._brightnessTimer != null)
                    {
                        this._brightnessTimer.BrightnessEvent += this.HandleBrightnessTimer;
                    }
                }
            }
        }
        /// <summary>
        /// In online mode it sends "$B" plus the new brightness to the SX address and every numeric
        /// address. Unlike SendInitData, it sends nothing to the sub displays. Off the UI thread it
        /// re-posts itself.
        /// </summary>
        private void HandleBrightnessTimer(object sender, BrightnessEventArgs e)
        {
            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.Online)
            {
                return;
            }

            if (this.Dispatcher.CheckAccess() == true)
            {
                string key = this.GetAddress(0);
                string comValue;

                // Brightnes
                comValue = "$B" + e.Brightness;
                this.SendData(comValue, key, MAIN_CONNECTION);

                // Brightness for Small Displays
                foreach (string adr in this._numDispAdr.GetAdr())
                {
                    this.SendData(comValue, adr, MAIN_CONNECTION);
                }
            }
            else
            {
                Action<object, BrightnessEventArgs> action = this.HandleBrightnessTimer;
                this.Dispatcher.BeginInvoke(action, sender, e);
            }
        }
        #endregion
        #region ITcpSubDisplays Members

        /// <summary>
        /// Passes straight through to the sub-display handler, so InitSubDisplays must have run.
        /// </summary>
        public List<DispManager.Components.Data.TcpConnectionInfo> DispConnectionInfo
        {
            get { return _subDisplayHandler.DispConnectionInfo; }
            set { _subDisplayHandler.DispConnectionInfo = value; }
        }
        #endregion

        /// <summary>
        /// The virtual CPU is reset and auto paging is restarted on the visible CPU before the
        /// editor text and the numeric display commands are sent.
        /// </summary>
        private void SendToDisp()
        {
            this.DisableVirtualDisplay();
            this._sx502CpuController.ActivateAutoPaging();
            this.SendOnlineText(this.SXEdit.Text);
            this.SendNumDispData();
        }

        #region SendData
        /// <summary>
        /// Stores the text for preview, loads it into the virtual CPU and takes the CPU's page
        /// command. If the CPU does not report MacroAtCommand, the raw text is sent instead and the
        /// virtual CPU is reset. Either result goes to MAIN_CONNECTION and the sub displays.
        /// </summary>
        private void SendOnlineText(string text)
        {
            string key = this.GetAddress(0);
            this._currentOnlineText = text;
            string composedText = this.EnableVirtualDisplay(text);
            if (!this._sx502CpuVirtual.MacroAtCommand)
            {
                composedText = text;
                this.DisableVirtualDisplay();
            }
            // An empty result is sent as one space, so a command still goes out.
            if (composedText == String.Empty)
            {
                composedText = " ";
            }
               
           this.SendText(composedText, key, MAIN_CONNECTION);
           this._subDisplayHandler.SendSXText(composedText, key);
        }

        /// <summary>
        /// Each numeric display's CtrlUnit command goes to its own address in _numDispAdr; an empty
        /// command is sent as one space.
        /// </summary>
        private void SendNumDispData() 
        {
            foreach (var disp in this._numDispAdr.GetDevices())
            {
                string comValue = disp.CtrlUnit.Command;
                string key = this._numDispAdr.GetAdr(disp);

                if (comValue == String.Empty)
                {
                    comValue = " ";
                }

                this.SendData(comValue, key, MAIN_CONNECTION);
                this._subDisplayHandler.SendSXText(comValue, key);
            }
        }
        #endregion SendData
        #region Com Response

        /// <summary>
        /// Online text and raw data replies need no handling and font replies go to ProcessSXFont;
        /// any other protocol type throws.
        /// </summary>
        protected override void ProcessComResponse(IComProtocolEx comProtocol)
        {
            if ((comProtocol is OnlineTextComProtocolEx) || (comProtocol is RawDataComProtocolEx))
            {
                return;
            }
            else if (comProtocol is SXFontComProtocolEx)
            {
                this.ProcessSXFont(comProtocol as SXFontComProtocolEx);
            }
            else
            {
                throw new InvalidOperationException("ComProtocol unknown");
            }
        }
        #endregion
        #region Online Text

        /// <summary>
        /// Outside online mode the queue is discarded. Otherwise the auto-disconnect timer is set,
        /// to the modem timeout for modem links and to Timeout.Infinite for others. Then each
        /// queued text is sent and previewed in arrival order.
        /// </summary>
        private void SendOnlineTextQueue()
        {
            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.Online)
            {
                this._onlineTextQueue.Clear();
                return;
            }

            if (this._onlineTextQueue.Count <= 0)
            {
                return;
            }         

            if (this.DisplayInfo.ComInfo.IOMode == IOMode.Modem)
            {
                this.ComChannelClient.SetAutoDisconnectTimer(this.DisplayInfo.ModemComInfo.AutoDisconnectTime);
            }
            else
            {
                this.ComChannelClient.SetAutoDisconnectTimer(Timeout.Infinite);
            }
            while (this._onlineTextQueue.Count > 0)
            {
                string txt = this._onlineTextQueue.Dequeue();
                this.SendOnlineText(txt);
                this._sx502CpuController.PreviewText(txt);
            }
        }

        /// <summary>
        /// A null text throws before it is queued; HandleConnectionStateChanged flushes the queue
        /// once the connect started here succeeds.
        /// </summary>
        private void SetOnlineTextQueue(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            this._onlineTextQueue.Enqueue(text);
            this.ConnectAsync();
        }
        #endregion

        /// <summary>
        /// Only a successful receive raises FontReceived, with the character set, the display name
        /// and the folder of the display file. Failed transfers and completed sends are ignored.
        /// </summary>
        private void ProcessSXFont(SXFontComProtocolEx comProtocol)
        {
            if (comProtocol.Result == TransferResult.Success)
            {
                if (comProtocol.TransferMode == TransferMode.Receive)
                {
                    string directory = System.IO.Path.GetDirectoryName(this.DisplayInfo.FullFileName);
                    SXFontReceivedEventArgs fontEvArgs = new SXFontReceivedEventArgs(comProtocol.CharacterSet,
                                                                                     this.DisplayInfo.Name, directory);
                    this.OnFontReceived(fontEvArgs);
                }
            }
        }

        #region sub displays event handling
        /// <summary>
        /// Successful connects are ignored. A failure shows an error naming the document, IP and
        /// port, marshalled to the UI thread when needed.
        /// </summary>
        private void HandleSubDisplayConnectDone(object sender, DispManager.Displays.EventAruments.TcpConnectionEventArgs e)
        {
            if (e.Connected == true)
            {
                return;
            }

            if (this.Dispatcher.CheckAccess() == true)
            {
                System.Windows.MessageBox.Show(String.Format(_resDisplayDoc.GetString("msgErrTcpSubConnection"),
                                                     this.DocName, e.IpAdr, e.Port), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Action<object, DispManager.Displays.EventAruments.TcpConnectionEventArgs> action = this.HandleSubDisplayConnectDone;
                this.Dispatcher.BeginInvoke(action, sender, e);
            }
        }

        /// <summary>
        /// Shown for every aborted reconnect, again on the UI thread.
        /// </summary>
        private void HandleSubDisplayReconnectAborted(object sender, DispManager.Displays.EventAruments.TcpConnectionEventArgs e)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                System.Windows.MessageBox.Show(String.Format(_resDisplayDoc.GetString("msgErrTcpSubConnectionBreak"),
                                                    this.DocName, e.IpAdr, e.Port), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Action<object, DispManager.Displays.EventAruments.TcpConnectionEventArgs> action = this.HandleSubDisplayReconnectAborted;
                this.Dispatcher.BeginInvoke(action, sender, e);
            }
        }
        #endregion sub displays event handling

        /// <summary>
        /// Clears the virtual CPU's text and stops its auto paging.
        /// </summary>
        private void DisableVirtualDisplay()
        {
            this._sx502CpuVirtual.Command = "";
            this._sx502CpuVirtual.AutoPaging = false;
        }

        /// <summary>
        /// CRLF pairs are stripped before loading, and the page command is read before auto paging
        /// starts, so the returned value is the page built right after loading.
        /// </summary>
        private string EnableVirtualDisplay(string text)
        {
            this._sx502CpuVirtual.Command = text.Replace("\r\n", "");
            String result = this._sx502CpuVirtual.PageTextCommand;
            this._sx502CpuVirtual.AutoPaging = true;

            return result;
        }

        /// <summary>
        /// Stores a fixed command in the clicked display's CtrlUnit; SendNumDispData transmits it
        /// on the next send.
        /// </summary>
        private void NumDispClicked(object sender, RoutedEventArgs e)
        {
            // Check if the sender is the first or the second small display. The third one is the large one.

            var disp = sender as S302Disp;

            if (disp == numDisp1)
            {
                numDisp1.CtrlUnit.Command = "123";
            }
            else if (disp == numDisp2)
            {
                numDisp2.CtrlUnit.Command = "$A04$A15$A267";
            }
        }

        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
