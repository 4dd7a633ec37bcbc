using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using DispManager.Components.Data;
using DispManager.Components.DataFileTimer;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.Storage;
using DispManager.Components.ExternalData;
using DispManager.Communication.WcfGeneralDispDataClient.Specific;
using DispManager.Displays.Interfaces;
using DispManager.Displays.EventArguments;
using DispManager.Displays.Helper;
using DispManager.Displays.Components;
using DispManager.ViewModel;

using SubDispInfo = DispManager.Components.Data.TcpConnectionInfo;

using Pelmeto.SXTools.Fonts;
using Pelmeto.SXDisplay;
using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXEditor;


namespace DispManager.Displays
{
    /// <summary>
    /// Interaction logic for SX502ServiceDoc.xaml
    /// </summary>
    public partial class SX502ServiceDoc : ComServiceDisp, ISXEditDisplay, ISXTextDisplay, ITextTimerClient, IBrightnessTimerClient, IBroadcastClient, IFileTimerClient, IMacroDisplay, ISXUserFontDisplay, ITcpSubDisplays
	{
        //--------------------------
        // Private constants
        //--------------------------
        private const string DISP_TEXT_ID = "DisplayText";
        private const string DISP_BRIGHTNESS_ID = "BrightnessCmd";
        private const string DISP_TIME_ID = "TimeCmd";
        private const string DISP_DATE_ID = "DateCmd";
        private const string DISP_VARPOS_ID = "VarPosCmd";
        private const string DISP_VARCONTENT_ID = "VarContent";


        //--------------------------
        // Private variables
        //--------------------------
        /** First (online) SX502 Cpu instance */
        private SX502CPU _sx502Cpu;
        /** Second (Virtual) SX502 Cpu instance */
        private SX502CPU _sx502CpuVirtual;
        /** SX502CpuController object to handle the different operations within single SX502 controller*/
        private SX502CpuController _sx502CpuController;

        private string _onlineTextFile;

        private string _currentOnlineText = "";
        private string _transmittedOnlineText = "";
        private string _onlineText;

        private Queue<string> _onlineTextQueue = new Queue<string>();

        private ServiceSubDisplayHandler _subDisplayHandler;

        //--------------------------
        // Private components
        //--------------------------
        /** File timer handler component */
        private FileTimerHandler _fileTimerHandler;

        /** Client for communication with server */
        private SX502SpecificClient _myServiceClient;

        private bool _sendInit = true;
        private bool _firstActivate = true;

        private ITextTimer _textTimer;
        private IBrightnessTimer _brightnessTimer;
        private List<IBroadcastDisplay> _broadcastDisplays = new List<IBroadcastDisplay>();

        private ICustomMacros _custMacros;


        //--------------------------
        // Public methods
        //--------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public SX502ServiceDoc()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initialization of document window
        /// </summary>
        public override void Init()
        {
            base.Init();
            //
            // Compose user fonts
            //
            UserFontInfo[] userFonts = DisplayInfo.GetUserFonts();

            //
            // Initialize display
            //
            ISX502ColorMapping colorcb = dispSX502.ColorPalette as ISX502ColorMapping;

            // The online CPU gets no update handler. Only the virtual CPU reports page updates to
            // HandleUpdateCustomMacros. Both use the first user font set, so GetUserFonts must
            // return at least one entry.
            _sx502Cpu = DispDocInit.CreateSXCpu(FontDisposer, colorcb, DisplayInfo.ViewInfo.PageDelay, 
                                                 userFonts[0], null);
            _sx502CpuVirtual = DispDocInit.CreateSXCpu(FontDisposer, colorcb, DisplayInfo.ViewInfo.PageDelay, 
                                                 userFonts[0], new System.EventHandler(HandleUpdateCustomMacros));

            //
            // Configure single SXDispEx display
            //
            DispDocInit.InitDisplay(dispSX502, DisplayInfo.GetSXDispInfo()[0]);
            //
            // Configure SX502 CPU
            //
            _sx502Cpu.AddDisplay(dispSX502);
            // The virtual display takes the size and mode of the real display, so its decoded
            // pages fit the same LED matrix.
            _sx502CpuVirtual.AddVirtualDisplay(dispSX502.LedY, dispSX502.LedX, dispSX502.DisplayMode);

            //
            // Configure SxCpuController instance
            //
            DispDocInit.InitEditor(sxEdit, null);

            // The controller drives the online CPU and the editor, and its auto-paging changes
            // reach the main window view model.
            _sx502CpuController = DispDocInit.CreateSx502CpuController(_sx502Cpu,
                                                sxEdit, new SX502CpuController.AutoPagingEventHandler(HandleAutoPagingChanged));
            //
            // Init resources, ...
            //
            InitMainWindow();
            // The sub-display handler and the file timer handler are used unconditionally by later
            // sends and by Close, so they must exist before either runs.
            InitSubDisplays();
            InitFileTimer();

            //
            // Add predefined macros
            //
            Macros = new DefaultCustomMacros();
            Macros.Update(0, "200");
            Macros.Update(1, "100");
            Macros.Update(2, "300");
            Macros.UpdateComplete();
        }

        /// <summary>
        /// Create SX502ServiceDocVM for this document type
        /// </summary>
        /// <returns>Document View Model instance</returns>
        protected override DocumentVM CreateDocumentVM()
        {
            SX502ServiceDocVM docVM = new SX502ServiceDocVM(this.DisplayInfo);
            docVM.AutoRefreshChanged += HandleAutoRefreshChanged;
            return docVM;
        }

        /// <summary>
        /// Close document window
        /// </summary>
        protected override void Close()
        {
            _sx502Cpu.Dispose();
            _sx502CpuVirtual.Dispose();

            //
            // The SXDispEx and the SXEditEx object may use SX timer objects that 
            // must be disposed during application runtime, since SX component 
            // classes block the destruction of application.
            //
            dispSX502.Dispose();
            sxEdit.Dispose();

            // Setting the timers to null goes through the setters, which detach the handlers so
            // the timers stop calling into the closed document.
            this.TextTimer = null;
            this.BrightnessTimer = null;

            _fileTimerHandler.FileTimer = null;

            // clear macros and predefined fixed texts
            InitMacros(null);

            // Each broadcast source is deregistered from this client.
            ClearBroadcast();

            // MainWndClosing also closes the handler, so both paths can reach it.
            _subDisplayHandler.Close();

            base.Close();
        }

        /// <summary>
        /// Window closing callback
        /// </summary>
        /// <returns>True: Main windows should be closed</returns>
        public override bool MainWndClosing()
        {
            _subDisplayHandler.Close();
            return base.MainWndClosing();
        }

        /// <summary>
        /// Activate callback
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            if (_firstActivate == true)
            {
                _firstActivate = false;
            }
        }

        /// <summary>
        /// Init main window events
        /// </summary>
        protected override void InitMainWindow()
        {
            base.InitMainWindow();
            // The main window's auto-page state starts from the online CPU.
            DocMainWindowVM.AutoPage = _sx502Cpu.AutoPaging;
            DocMainWindowVM.XcBoard = false;
        }

        /// <summary>
        /// SX502ServiceDoc specific actions that have to be handled on client connection
        /// </summary>
        protected override void DispatchClientConnected()
        {
            base.DispatchClientConnected();
            // Initial data is sent on the first connect after startup or after InitConnection, not
            // on every reconnect.
            if (_sendInit == true)
            {
                SendInitData();
            }
        }

        /// <summary>
        /// Set specific service client hook
        /// </summary>
        /// <param name="serviceClient">specific service client</param>
        protected override void SetServiceClientHook(SpecificDispDataClient serviceClient)
        {
            // Only an SX502SpecificClient is accepted, since the event handlers and commands below
            // rely on it.
            if (!(serviceClient is SX502SpecificClient))
            {
                throw new System.InvalidOperationException("Invalid type of SpecificDispDataClient");
            }

            // Only one client may be hooked at a time. CleanUpServiceClientHook must clear it
            // before another is set.
            if (_myServiceClient != null)
            {
                throw new InvalidOperationException("ServiceClient already set");
            }

            _myServiceClient = serviceClient as SX502SpecificClient;
            _myServiceClient.DispDataUpdated += this.HandleServiceClientDispDataUpdated;
            _myServiceClient.TextUpdated += this.HandleServiceClientTextUpdated;

            // The data specification is set before any display data is given to the client.
            _myServiceClient.SetDispDataSpecification(this.GetDispDataSpecification());
        }

        /// <summary>
        /// Clean up specific service client hook
        /// </summary>
        /// <param name="serviceClient">specific service client</param>
        protected override void CleanUpServiceClientHook(SpecificDispDataClient serviceClient)
        {
            if (!(serviceClient is SX502SpecificClient))
            {
                throw new InvalidOperationException("Invalid type of SpecificDispDataClient");
            }

            SX502SpecificClient specClient = serviceClient as SX502SpecificClient;

            // Cleanup for another client is ignored. The handlers are detached so events from this
            // client no longer reach the document.
            if (_myServiceClient == specClient)
            {
                _myServiceClient.DispDataUpdated -= this.HandleServiceClientDispDataUpdated;
                _myServiceClient.TextUpdated -= this.HandleServiceClientTextUpdated;

                _myServiceClient = null;
            }
        }

        /// <summary>
        /// Callback is called, when write command is transmitted to display device
        /// </summary>
        /// <param name="dataId">data id that has been sent</param>
        protected override void DispatchClientWriteDone(string[] dataId)
        {
            // A null ID list is ignored. Only a confirmed DISP_TEXT_ID write updates the current
            // text.
            if (dataId == null)
            {
                return;
            }

            List<string> list = new List<string>(dataId);
            if (list.Contains(DISP_TEXT_ID))
            {
                _currentOnlineText = _transmittedOnlineText;
            }
        }

        /// <summary>
        /// Send initial data to display
        /// </summary>
        private void SendInitData()
        {
            // The flag is cleared first so the initial data goes out only once per connection.
            // InitConnection sets it again.
            _sendInit = false;

            string address = GetAddress(0);

            // Default brightness
            string brightnessCmd = "$B" + DisplayInfo.ViewInfo.Brightness.ToString();
            _myServiceClient.SetDispData(brightnessCmd, DISP_BRIGHTNESS_ID);
            _subDisplayHandler.SetDispData(brightnessCmd, DISP_BRIGHTNESS_ID);

            // Init time
            string timeCmd = "$SH" + DateTime.Now.ToString("HHmmss");
            _myServiceClient.SetDispData(timeCmd, DISP_TIME_ID);
            _subDisplayHandler.SetDispData(timeCmd, DISP_TIME_ID);

            // Init date
            string dateCmd = "$SD" + DateTime.Now.ToString("ddMMyy");
            _myServiceClient.SetDispData(dateCmd, DISP_DATE_ID);
            _subDisplayHandler.SetDispData(dateCmd, DISP_DATE_ID);

            //
            // Transmit all data at once
            //
            _myServiceClient.TransmitDispData(new string[] { DISP_BRIGHTNESS_ID, DISP_TIME_ID, DISP_DATE_ID });
            _subDisplayHandler.TransmitDispData(new string[] { DISP_BRIGHTNESS_ID, DISP_TIME_ID, DISP_DATE_ID });
        }

        /// <summary>
        /// Initialize macros
        /// </summary>
        /// <param name="macros">the macros to initialize</param>
        private void InitMacros(ICustomMacros macros)
        {
            _sx502Cpu.CustomMacros = macros;
            _sx502CpuVirtual.CustomMacros = macros;
            DispDocInit.InitEditor(sxEdit, macros);
        }
        #region Sub displays

        private void InitSubDisplays()
        {
            _subDisplayHandler = new ServiceSubDisplayHandler();

            _subDisplayHandler.MasterDispInfo = DisplayInfo;
            _subDisplayHandler.SetDispDataSpecification(this.GetDispDataSpecification());
            _subDisplayHandler.TcpSubDispInfo = DisplayInfo.TcpSubComInfo;
        }


        #endregion Sub displays

        #region Text file timer

        /// <summary>
        /// Initialize file timer
        /// </summary>
        private void InitFileTimer()
        {
            _fileTimerHandler = new FileTimerHandler(this, this.DisplayInfo.Name);
            // Encoding.Default is the system ANSI code page on .NET Framework, so data files are
            // read in that code page.
            _fileTimerHandler.Encoding = System.Text.Encoding.Default;
            _fileTimerHandler.MaxErrors = 10;
            _fileTimerHandler.LoadErrMsgFactor = 3;
            _fileTimerHandler.TimedMsgSpan = 10;

            //
            // Extended onlineText format
            //
            _fileTimerHandler.AddParser(new ExtDataSX502Parser("SX-String"));


            _fileTimerHandler.Updated += new EventHandler<FileTimerUpdateEventArgs>(this.HandleFileTimerUpdated);
        }

        #endregion Text file timer

        #region Event Handlers

        /// <summary>
        /// Custom macros update handler of virtual display instance
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void HandleUpdateCustomMacros(object sender, EventArgs e)
        {
            // Page updates from the virtual CPU are forwarded only in onlineText mode.
            if (DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
            {
                return;
            }

            // Handle macros from virtual display instance
            string pageTextCommand = _sx502CpuVirtual.PageTextCommand;
            string pageVars        = _sx502CpuVirtual.PageVariables;

            List<string> dataIdList = new List<string>();

            // Page command
            _myServiceClient.SetDispData(pageTextCommand, DISP_TEXT_ID);
            _subDisplayHandler.SetDispData(pageTextCommand, DISP_TEXT_ID);
            dataIdList.Add(DISP_TEXT_ID);

            // The variable items are added only when the page has variables. Otherwise the
            // transmit carries DISP_TEXT_ID alone.
            if (pageVars.Length > 0)
            {
                // Variables
                string pageVarPos = "$VP0";
                _myServiceClient.SetDispData(pageVarPos, DISP_VARPOS_ID);
                _subDisplayHandler.SetDispData(pageVarPos, DISP_VARPOS_ID);
                dataIdList.Add(DISP_VARPOS_ID);

                // Variable content
                pageVarPos = "$VE" + pageVars;
                _myServiceClient.SetDispData(pageVarPos, DISP_VARCONTENT_ID);
                _subDisplayHandler.SetDispData(pageVarPos, DISP_VARCONTENT_ID);
                dataIdList.Add(DISP_VARCONTENT_ID);
            }

            // All collected IDs go out in one transmit call, after every item has been set.
            _myServiceClient.TransmitDispData(dataIdList.ToArray());
            _subDisplayHandler.TransmitDispData(dataIdList.ToArray());
        }

        /// <summary>
        /// Handles auto paging changed event
        /// </summary>
        /// <param name="source">The source of the event</param>
        /// <param name="e">AutoPagingEventArgs holding type of auto paging</param>
        private void HandleAutoPagingChanged(object source, AutoPagingEventArgs e)
        {
            DocMainWindowVM.AutoPage = e.AutoPaging;
        }

        /// <summary>
        /// Handles text (Fonts, macros) update events from display server
        /// </summary>
        /// <param name="sender">The source of the event. Called from a worker thread.</param>
        /// <param name="e">The arguments that provide additional information about the event (new char sets, macros ...)</param>
        private void HandleServiceClientTextUpdated(object sender, MetaDataUpdatedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                string sxAddw = _myServiceClient.Text;
            }
            else
            {
                Action<object, MetaDataUpdatedEventArgs> d = new Action<object,MetaDataUpdatedEventArgs>(HandleServiceClientTextUpdated);
                this.Dispatcher.BeginInvoke(d, new object[] { sender, e });
            }
        }

        /// <summary>
        /// Handle service DispDataUpdatedEvent callback, it is called when a display server has updated display data 
        /// </summary>
        /// <param name="sender">The source of the event. Called from a worker thread.</param>
        /// <param name="e">The arguments that provide additional information about the event (new char sets, macros ...)</param>
        private void HandleServiceClientDispDataUpdated(object sender, DispDataUpdatedEventArgs e)
        {
            // The event arrives on a worker thread. The call is posted to the UI thread with the
            // same arguments and then takes the first branch.
            if (this.Dispatcher.CheckAccess())
            {
                List<string> dataIdList = new List<string>(e.DataID);

                // Display text update
                if (dataIdList.Contains(DISP_TEXT_ID))
                {
                    string text = _myServiceClient.GetDispData(DISP_TEXT_ID);

                    // Text from the server becomes the current text even if this client never
                    // wrote it.
                    _currentOnlineText = text;

                    // Text written by another client ends local virtual paging, so page commands
                    // built from the local text are no longer sent over it. Text this client wrote
                    // keeps paging running.
                    if (ServiceClient.ClientID != e.SenderClientID)
                    {
                        this.DisableVirtualDisplay();
                    }

                    SX502ServiceDocVM docVM = DocumentVM as SX502ServiceDocVM;
                    // CreateDocumentVM always creates an SX502ServiceDocVM, which this cast relies
                    // on. With AutoRefresh off, the preview is left unchanged and only flagged,
                    // and it is refreshed later through HandleAutoRefreshChanged or
                    // PreviewCurrentOnlineText.
                    if (docVM.AutoRefresh == true)
                    {
                        _sx502CpuController.PreviewText(_currentOnlineText);
                    }
                    else
                    {
                        docVM.SignalRefresh = true;
                    }
                }
            }
            else
            {
                Action<object, DispDataUpdatedEventArgs> d = new Action<object,DispDataUpdatedEventArgs>(HandleServiceClientDispDataUpdated);
                this.Dispatcher.BeginInvoke(d, new object[] { sender, e });
            }
        }

        /// <summary>
        /// Handle AutoRefresh toggle event
        /// </summary>
        /// <param name="sender">The AutoRefresh toggle View Model</param>
        /// <param name="e">Event args (not used)</param>
        private void HandleAutoRefreshChanged(object sender, EventArgs e)
        {
            SX502ServiceDocVM docVM = DocumentVM as SX502ServiceDocVM;
            _sx502CpuController.PreviewText(_currentOnlineText);
        }

        #endregion Event Handlers



        //-----------------------------
        // ISXEditDisplay members
        //-----------------------------
        /// <summary>
        /// SXEdit object
        /// </summary>
        public SXEditEx SXEdit
        {
            get
            {
                return this.sxEdit;
            }
        }

        //-----------------------------
        // ISXDisplay members
        //-----------------------------
        /// <summary>
        /// The display mode for SX502 display
        /// </summary>
        public SXDispMode SXDispMode
        {
            get
            {
                return DisplayInfo.GetSXDispInfo()[0].DisplayMode;
            }
        }

        /// <summary>
        /// DisplayColorMode property
        /// </summary>
        public DisplayColorMode DispColorMode
        {
            get
            {
                return DisplayInfo.GetSXDispInfo()[0].ColorMode;
            }
        }
        #region SXCpuController Interface

        /// <summary>
        /// Toggle auto paging
        /// </summary>
        public void ToggleAutoPaging()
        {
            _sx502CpuController.ToggleAutoPaging();
        }

        /// <summary>
        /// Set paging interval. A value of 0 disables the auto-paging timer.
        /// </summary>
        /// <param name="interval">interval in milli seconds</param>
        public void SetPagingInterval(int interval)
        {
            // Both CPUs use the same interval, so online and virtual paging stay in step. 0
            // disables the timer.
            _sx502Cpu.PagingInterval = interval;
            _sx502CpuVirtual.PagingInterval = interval;
        }
        #endregion SXCpuController Interface

        #region ISXTextDisplay members

        //-----------------------------
        // ISXTextDisplay members
        //-----------------------------
        /// <summary>
        /// Mode
        /// </summary>
        public TextMode Mode
        {
            get
            {
                return DisplayInfo.ViewInfo.TextMode;
            }
        }


        /// <summary>
        /// Get online text type.
        /// </summary>
        public OnlineTextType OnlineTextType
        {
            get
            {
                return OnlineTextType.SingleText;
            }
        }

        /// <summary>
        /// Gets / sets online text file.
        /// </summary>
        public string OnlineTextFile
        {
            get
            {
                return _onlineTextFile;
            }
            set
            {
                _onlineTextFile = value;
            }
        }

        /// <summary>
        /// Gets / sets fix text file.
        /// </summary>
        public string FixTextFile
        {
            get
            {
                throw new InvalidOperationException();
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Get/ set online text simple text.
        /// </summary>
        public System.Collections.Generic.List<string> OnlineText
        {
            get
            {
                // The getter reads the editor each time and returns a one-item list.
                _onlineText = sxEdit.Text;

                return new List<string>(new string[] { _onlineText });
            }
            set
            {
                List<string> list = value;
                // Only the first entry is used. An empty list clears the editor.
                _onlineText = list.Count > 0 ? list[0] : "";
                
                sxEdit.Text = _onlineText;
            }
        }

        string ISXTextDisplay.OnlineText
        {
            get { return this.OnlineText[0]; }
            set { this.OnlineText = new List<string>() { value }; }
        }

        /// <summary>
        /// Gets / sets fix text simple text.
        /// </summary>
        public System.Collections.Generic.List<string> FixText
        {
            get
            {
                throw new InvalidOperationException();
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Clears text
        /// </summary>
        public void ClearText()
        {
            _onlineTextFile = "";
            _onlineText = "";
            this.sxEdit.Text = _onlineText;
        }

        /// <summary>
        /// Preview current online text
        /// </summary>
        public void PreviewCurrentOnlineText()
        {
            this._sx502CpuController.PreviewText(_currentOnlineText);
        }

        /// <summary>
        /// Initiates sending of texts to display.
        /// </summary>
        public override void Send()
        {
            SendToDisp();
        }

        /// <summary>
        /// Initialize display connection
        /// </summary>
        public override void InitConnection()
        {
            base.InitConnection();
            // The specification is reapplied, and the initial data is sent again on the next
            // client connect.
            _myServiceClient.SetDispDataSpecification(this.GetDispDataSpecification());

            _sendInit = true;
        }

        /// <summary>
        /// Send continous font sxcharSet to display server
        /// </summary>
        /// <param name="sxcharSet">the font to send</param>
        public void SendFont(SXCharacterSet sxcharSet)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Receive continous (user) font from display server
        /// </summary>
        /// <param name="sxUserFont">specifies the user font to receive</param>
        public void ReceiveFont(FontHeight sxUserFont)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Notify external when receiving continous (user) font from display
        /// </summary>
        public event EventHandler<SXFontReceivedEventArgs> FontReceived;
        /// <summary>
        /// Called to signal FontReceived event
        /// </summary>
        /// <param name="e">SXFontReceivedEventArgs instance</param>
        protected virtual void OnFontReceived(SXFontReceivedEventArgs e)
        {
            EventHandler<SXFontReceivedEventArgs> ev = this.FontReceived;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// get path to currently assigned user font file
        /// </summary>
        /// <param name="sxUserFont">file type (no, lower or higher half)</param>
        /// <returns>path to user font file</returns>
        public string GetFontFile(FontHeight sxUserFont)
        {
            switch (sxUserFont)
            {
                case FontHeight.UserFontHalfHeight:
                    return DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight;
                case FontHeight.UserFontFullHeight:
                    return DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight;
            }
            // Any height other than half or full throws.
            throw new InvalidOperationException("sxUserFont");
        }

        /// <summary>
        /// Set new font file for user font
        /// </summary>
        /// <param name="sxUserFont">specifies which user font</param>
        /// <param name="fileName">user font file</param>
        public void SetFontFile(FontHeight sxUserFont, string fileName)
        {
            switch (sxUserFont)
            {
                case FontHeight.UserFontHalfHeight:
                    DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight = fileName;
                    break;
                case FontHeight.UserFontFullHeight:
                    DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight = fileName;
                    break;
                default:
                    throw new InvalidOperationException("sxUserFont");
            }
            // Both CPUs get the new fonts, so preview and macro decoding use the same glyphs.
            DispDocInit.SetSXCpuUserFonts(_sx502Cpu, DisplayInfo.GetUserFonts()[0]);
            DispDocInit.SetSXCpuUserFonts(_sx502CpuVirtual, DisplayInfo.GetUserFonts()[0]);
        }

        /// <summary>
        /// Query, if display supports sending of continous font
        /// </summary>
        public bool CanSendFont
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Query, if display supports receiving of continous font
        /// </summary>
        public bool CanReceiveFont
        {
            get
            {
                return false;
            }
        }

        #endregion ISXTextDisplay members


        //--------------------------------
        // ITextTimerClient Interface
        //--------------------------------
        /// <summary>
        /// Text timer client interface
        /// </summary>
        public ITextTimer TextTimer
        {
            get
            {
                return _textTimer;
            }
            set
            {
                // Assigning the same timer again changes nothing, so the handler is never attached
                // twice. The old timer is detached before the new one is attached.
                if (value != _textTimer)
                {
                    //
                    // Remove old handler
                    //
                    if (_textTimer != null)
                    {
                        _textTimer.ShowTextEvent -= this.HandleTextTimerShowText;
                    }
                    _textTimer = value;
                    //
                    // Add new handler
                    //
                    if (_textTimer != null)
                    {
                        _textTimer.ShowTextEvent += this.HandleTextTimerShowText;
                    }
                }
            }
        }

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
            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
            {
                return;
            }
            if (this.Dispatcher.CheckAccess())
            {
                SXTextLoader loader = new SXTextLoader();

                // A text file that cannot be loaded is dropped silently, and nothing is sent.
                if (loader.LoadSingleText(item.TextFile) == false)
                {
                    return;
                }
                // The mode is checked again because the first check may have run on the timer's
                // thread before the call was queued to the dispatcher, and the mode can change
                // meanwhile.
                if (this.DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                {
                    return;
                }
                this.SendExtOnlineText(loader.SingleText);
            }
            else
            {
                Action<object, ShowTextEventArgs> d = new Action<object, ShowTextEventArgs>(HandleTextTimerShowText);
                this.Dispatcher.BeginInvoke(d, new object[] { sender, e });
            }
        }
        #region Brightness update timer

        /// <summary>
        /// Brightness timer client interface
        /// </summary>
        public IBrightnessTimer BrightnessTimer
        {
            get
            {
                return _brightnessTimer;
            }
            set
            {
                // The same rules apply as for TextTimer: no double subscription, and the old timer
                // is detached first.
                if (value != _brightnessTimer)
                {
                    //
                    // Remove old handler
                    //
                    if (_brightnessTimer != null)
                    {
                        _brightnessTimer.BrightnessEvent -= this.HandleBrightnessTimer;
                    }
                    _brightnessTimer = value;
                    //
                    // Add new handler
                    //
                    if (_brightnessTimer != null)
                    {
                        _brightnessTimer.BrightnessEvent += this.HandleBrightnessTimer;
                    }
                }
            }
        }

        /// <summary>
        /// Brightness event handler
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The arguments that provide additional information about the event</param>
        private void HandleBrightnessTimer(object sender, BrightnessEventArgs e)
        {
            // Timed brightness is sent only in onlineText mode.
            if (this.DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
            {
                return;
            }

            if (this.Dispatcher.CheckAccess())
            {
                string brightnessCmd = "$B" + e.Brightness.ToString();
                _myServiceClient.SetDispData(brightnessCmd, DISP_BRIGHTNESS_ID);
                _subDisplayHandler.SetDispData(brightnessCmd, DISP_BRIGHTNESS_ID);

                _myServiceClient.TransmitDispData(new string[] { DISP_BRIGHTNESS_ID });
                _subDisplayHandler.TransmitDispData(new string[] { DISP_BRIGHTNESS_ID });
            }
            else
            {
                Action<object, BrightnessEventArgs> d = new Action<object, BrightnessEventArgs>(HandleBrightnessTimer);
                this.Dispatcher.BeginInvoke(d, new object[] { sender, e });
            }
        }
        #endregion Brightness update timer

        #region IBroadcastClient Interface

        /// <summary>
        /// Add broadcast source.
        /// </summary>
        /// <param name="sender">the broadcast source (display)</param>
        /// <returns>True: Success</returns>
        public bool AddBroadcast(IBroadcastDisplay sender)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }

            // Broadcast client must be registered in XML display info
            if (this.DisplayInfo.GetBroadcastDispIds().Find(delegate(string id) {
                // The source is accepted only if its Id is listed in the display info, it is not
                // already in the list by Id, and it supports this client. Otherwise the result is
                // false.
                return id == sender.Id; }) != null)
            {
                // Broadcast item must no be in list
                if (_broadcastDisplays.Find(delegate(IBroadcastDisplay broadcastDisp) {
                    return broadcastDisp.Id == sender.Id; }) == null)
                {
                    if (!sender.IsClientSupported(this))
                    {
                        return false;
                    }

                    _broadcastDisplays.Add(sender);
                    // The source is registered only after it has been added to the list.
                    sender.Register(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Remove broadcast source.
        /// </summary>
        /// <param name="sender">the broadcast source (display)</param>
        /// <returns>True: Success</returns>
        public bool RemoveBroadcast(IBroadcastDisplay sender)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            // Deregister is called even if the source was never added. The return value then is
            // false.
            sender.Deregister(this);
            return _broadcastDisplays.Remove(sender);
        }

        /// <summary>
        /// Clear all broadcast sources.
        /// </summary>
        public void ClearBroadcast()
        {
            while (_broadcastDisplays.Count > 0)
            {
                // Each pass removes the first entry, so the loop ends after Count passes. A
                // foreach loop would fail because the list changes while it runs.
                IBroadcastDisplay item = _broadcastDisplays[0];

                this.RemoveBroadcast(item);
            }
        }
        
        /// <summary>
        /// Query if broadcasting is enabled in current text mode
        /// </summary>
        public bool BroadcastEnabled
        {
            get
            {
                return this.DisplayInfo.ViewInfo.TextMode == TextMode.onlineText;
            }
        }
        
        /// <summary>
        /// Update broadcast item
        /// </summary>
        /// <param name="sender">the broadcast source (display)</param>
        /// <param name="item">new broadcast item</param>
        public void UpdateBroadcastItem(IBroadcastDisplay sender, BroadcastItem item)
        {
            if (this.DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
            {
                // Broadcast items are ignored outside onlineText mode.
                this.SendExtOnlineText(item.Text);
            }
        }

        #endregion IBroadcastClient Interface
        #region IMacroDisplay Interface

        /// <summary>
        /// Custom macro interface
        /// </summary>
        public ICustomMacros Macros
        {
            get
            {
                return _custMacros;
            }
            set
            {
                // In onlineText mode the macros go to both CPUs and the editor. In any other mode
                // these get null, while the getter still returns the stored object.
                _custMacros = value;
                if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                {
                    InitMacros(_custMacros);
                }
                else
                {
                    InitMacros(null);
                }
            }
        }

        #endregion IMacroDisplay Interface
        #region ITcpSubDisplays

        /// <summary>
        /// Sub display IP connection info
        /// </summary>
        public List<SubDispInfo> DispConnectionInfo
        {
            get
            {
                return _subDisplayHandler.DispConnectionInfo;
            }

            set
            {
                // The specification is reapplied before new connection info is set. The resulting
                // TcpSubDispInfo is copied back to DisplayInfo, which InitSubDisplays reads.
                _subDisplayHandler.SetDispDataSpecification(this.GetDispDataSpecification());
                _subDisplayHandler.DispConnectionInfo = value;
                DisplayInfo.TcpSubComInfo = _subDisplayHandler.TcpSubDispInfo;
            }
        }

        #endregion ITcpSubDisplays
        #region ISXUserFontDisplay Interface

        #endregion ISXUserFontDisplay Interface
        #region IFileTimerClient Interface

        /// <summary>
        /// File timer interface
        /// </summary>
        public IFileTimer FileTimer
        {
            get
            {
                return _fileTimerHandler.FileTimer;
            }
            set
            {
                _fileTimerHandler.FileTimer = value;
            }
        }

        public string TargetID
        {
            get
            {
                return _fileTimerHandler.TargetID;
            }
        }

        /// <summary>
        /// Handle FileTimer updates
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event args</param>
        private void HandleFileTimerUpdated(object sender, FileTimerUpdateEventArgs e)
        {
            // The data must be a string, and any other type throws here.
            string text = (string)e.Data;

            this.SendExtOnlineText(text);
            // The update is always reported as handled once the text has been sent.
            e.Result = true;
        }
        #endregion IFileTimerClient Interface


        //----------------------------
        // Virtual display management
        //----------------------------
        /// <summary>
        /// Disable virtual SX502CPU instance and clear text command
        /// </summary>
        private void DisableVirtualDisplay()
        {
            // An empty command with paging off keeps the virtual CPU from producing page updates.
            this._sx502CpuVirtual.Command = "";
            this._sx502CpuVirtual.AutoPaging = false;
        }

        /// <summary>
        /// Enables text decryption of virtual SX502CPU instance and return decoded command (macro replaced)
        /// 
        /// Note: If AutoPaging is set to true, the SX502CPU callback on update is called to init pageTextCommand
        /// </summary>
        /// <param name="text">the simple text including emulated macros</param>
        /// <returns>decoded command</returns>
        private string EnableVirtualDisplay(string text)
        {
            // Line breaks are removed before decoding because every item in
            // GetDispDataSpecification already carries "\r\n" as its affix.
            this._sx502CpuVirtual.Command = text.Replace("\r\n", "");

            // The decoded command is read before AutoPaging is switched on. Per the summary above,
            // switching it on runs the update callback, which is HandleUpdateCustomMacros on this
            // instance.
            string decodedCmd = this._sx502CpuVirtual.PageTextCommand;
            this._sx502CpuVirtual.AutoPaging = true;

            return decodedCmd;
        }

        //----------------------------
        // Private methods
        //----------------------------

        /// <summary>
        /// Builds the client data specification. 
        /// 
        /// Note: Must be called before specifying first display data to server. The specification of data can only be set
        ///       once, since the word address cannot be changed after client connection has been built.
        /// </summary>
        /// <returns>data specification list</returns>
        private List<SpecificAffixSXData> GetDispDataSpecification()
        {
            // Every data ID used with SetDispData in this class is listed here, all with the
            // address of display 0 and "\r\n" as affix. The same list goes to the service client
            // and to the sub-display handler.
            String addr = GetAddress(0);
            List<SpecificAffixSXData> spec = new List<SpecificAffixSXData> { 
                new SpecificAffixSXData(DISP_TEXT_ID, addr, "\r\n"),
                new SpecificAffixSXData(DISP_BRIGHTNESS_ID, addr, "\r\n"),
                new SpecificAffixSXData(DISP_TIME_ID, addr, "\r\n"),
				new SpecificAffixSXData(DISP_DATE_ID, addr, "\r\n"),
                new SpecificAffixSXData(DISP_VARPOS_ID, addr, "\r\n"),
                new SpecificAffixSXData(DISP_VARCONTENT_ID, addr, "\r\n")
            };
            return spec;
        }

        /// <summary>
        /// Sends current (simple text) text to virtual display and dispatches emulated onlineText update.
        /// </summary>
        private void SendToDisp()
        {
            // The virtual display is disabled before the mode check, so its previous command and
            // paging are cleared even when a non-online mode throws below.
            DisableVirtualDisplay();
            if (DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
            {
                // Auto-paging of the online CPU is started before the text is sent.
                _sx502CpuController.ActivateAutoPaging();
                SendOnlineText(SXEdit.Text);
                return;
            }
            throw new InvalidOperationException("TextMode");
        }

        /// <summary>
        /// Virtual display output and dispatching of onlineText update
        /// </summary>
        /// <param name="text">text to send</param>
        private void SendOnlineText(string text)
        {
            // The text is only recorded as transmitted here. DispatchClientWriteDone copies it
            // into _currentOnlineText once the write of DISP_TEXT_ID is confirmed, so
            // PreviewCurrentOnlineText shows only text the display has acknowledged.
            _transmittedOnlineText = text;

            string decodedCmd = EnableVirtualDisplay(text);

            // Fallback to text (i.e. missing inline macros)
            if (_sx502CpuVirtual.MacroAtCommand == false)
            {
                // When the virtual CPU reports no macro in the command, the raw text is sent
                // instead. Disabling the virtual instance clears its command and paging, so it
                // stops pushing page commands through HandleUpdateCustomMacros for text without
                // macros.
                decodedCmd = text;
                DisableVirtualDisplay();
            }

            // This strip is still needed on the fallback path, where decodedCmd is the raw text
            // with its line breaks.
            string newText = decodedCmd.Replace("\r\n", "");

            // Every send goes to both the main service client and the sub-display handler under
            // the same data ID. SetDispData must come before TransmitDispData for that ID.
            _myServiceClient.SetDispData(newText, DISP_TEXT_ID);
            _subDisplayHandler.SetDispData(newText, DISP_TEXT_ID);

            _myServiceClient.TransmitDispData(new string[] { DISP_TEXT_ID });
            _subDisplayHandler.TransmitDispData(new string[] { DISP_TEXT_ID });
        }

        /// <summary>
        /// Send some (extended) text and preview it
        /// </summary>
        /// <param name="text">text to preview</param>
        private void SendExtOnlineText(string text)
        {
            this.SendOnlineText(text);
            // The preview shows the text as given, not the macro-decoded command.
            _sx502CpuController.PreviewText(text);
        }

        private void buttonTest1_Click(object sender, RoutedEventArgs e)
        {




        }

        private void buttonTest2_Click(object sender, RoutedEventArgs e)
        {




        }
    }
}
