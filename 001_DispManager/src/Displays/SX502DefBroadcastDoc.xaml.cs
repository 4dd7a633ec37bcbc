/*
 * A broadcast document for an SX502 display. Text typed in the editor or delivered by the text
 * timer is previewed locally and pushed as a BroadcastItem to registered clients, which must be
 * SX502DefaultDoc instances. Init creates two SX502 CPUs that share fonts, colour mapping, paging
 * interval and custom macros: the first drives the visible display and the controller, the second
 * runs against a virtual display of the same size. Init must run before Macros, SetPagingInterval,
 * SetFontFile or Send, because those use the CPUs. Connecting only sets a flag, and receiving and
 * font transfer throw.
 */
namespace DispManager.Displays
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using DispManager.Components;
    using DispManager.Components.OnlineTextTimer;
    using DispManager.Components.Storage;
    using Pelmeto.SXDisplay.SX502;
    using Pelmeto.SXTools.Fonts;
    using DispManager.Displays.Components;
    using DispManager.Displays.Helper;
    using DispManager.Displays.Interfaces;
    using Pelmeto.SXEditor;
    using Pelmeto.SXDisplay;
    using System.Text;

    public partial class SX502DefBroadcastDoc : DisplayDoc, ISXEditDisplay, ISXTextDisplay, IComDocument, ISXUserFontDisplay,
        ITextTimerTarget, IBroadcastDisplay
    {
        /// <summary>
        /// _sx502Cpu renders to dispSX502 and is driven by _sx502CpuController; _sx502CpuVirtual
        /// has only a virtual display and receives the custom macro callback.
        /// </summary>
        private SX502CPU _sx502Cpu;
        private SX502CPU _sx502CpuVirtual;
        private SX502CpuController _sx502CpuController;
        private string _onlineTextFile;
        private string _onlineText;
        /// <summary>
        /// Last text sent or delivered by the timer. It starts empty and is what
        /// PreviewCurrentOnlineText shows, whatever the editor currently holds.
        /// </summary>
        private string _currentOnlineText = "";
        private bool _connected;
        /// <summary>
        /// Makes Activate connect only on the first activation.
        /// </summary>
        private bool _firstActivate = true;
        private List<IBroadcastClient> _broadcastClients = new List<IBroadcastClient>();
        /// <summary>
        /// Last item pushed to clients; it stays null until Send or a timer event sets it.
        /// </summary>
        private BroadcastItem _broadcastItem;
        private ICustomMacros _custMacros;
        public event EventHandler<SXFontReceivedEventArgs> FontReceived;


        public SX502DefBroadcastDoc()
        {
            InitializeComponent();
        }

        public ICustomMacros Macros
        {
            get
            {
                return _custMacros;
            }
            set
            {
                _custMacros = value;
                // The setter dereferences both CPUs, so it is valid only after Init. The editor is
                // reinitialized with the same macros, so both CPUs and the editor use one macro
                // set.
                _sx502Cpu.CustomMacros = _custMacros;
                _sx502CpuVirtual.CustomMacros = _custMacros;
                DispDocInit.InitEditor(sxEdit, _custMacros);
            }
        }

        public override void Init()
        {
            base.Init();

            // This document uses only the first user font entry and the first SX display info.
            UserFontInfo[] userFontInfos = DisplayInfo.GetUserFonts();
            ISX502ColorMapping colorMapping = dispSX502.ColorPalette as ISX502ColorMapping;
            _sx502Cpu = DispDocInit.CreateSXCpu(FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay,
                userFontInfos[0], null);
            // The virtual CPU gets HandleUpdateCustomMacros as its callback; the visible CPU gets
            // none.
            _sx502CpuVirtual = DispDocInit.CreateSXCpu(FontDisposer, colorMapping, DisplayInfo.ViewInfo.PageDelay,
                userFontInfos[0], HandleUpdateCustomMacros);


            // The display is configured before it is attached to the visible CPU, and the virtual
            // display takes its LED size and mode from it.
            DispDocInit.InitDisplay(dispSX502, DisplayInfo.GetSXDispInfo()[0]);
            _sx502Cpu.AddDisplay(dispSX502);
            _sx502CpuVirtual.AddVirtualDisplay(dispSX502.LedY, dispSX502.LedX, dispSX502.DisplayMode);
            DispDocInit.InitEditor(sxEdit, null);

            // The controller is created after the editor is initialized. InitMainWindow comes last
            // because it reads the visible CPU's AutoPaging.
            _sx502CpuController = DispDocInit.CreateSx502CpuController(_sx502Cpu, sxEdit, HandleAutoPagingChanged);
            InitMainWindow();
        }

        protected override void Close()
        {
            _sx502Cpu.Dispose();
            _sx502CpuVirtual.Dispose();
            dispSX502.Dispose();
            sxEdit.Dispose();
            // Unsubscribing keeps the timer from calling into this closed document.
            if (TextTimer != null)
            {
                TextTimer.ShowTextEvent -= HandleTextTimerShowText;
            }
            base.Close();
        }

        protected override void InitMainWindow()
        {
            base.InitMainWindow();
            DocMainWindowVM.AutoPage = _sx502Cpu.AutoPaging;
        }

        protected override void InitComChannelKeys()
        {
            // The channel key list is left empty for this document.
            ComChannelKeys.Clear();
        }

        public override void Activate()
        {
            base.Activate();

            if (_firstActivate)
            {
                _firstActivate = false;
                Connect();
            }
        }

        private void DisplayDoc_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the editor as wide as the rendered display.
            sxEdit.Width = dispSX502.ActualWidth;
        }

        #region Event-Handler
        private void HandleUpdateCustomMacros(object sender, EventArgs e)
        {
            string text = _sx502CpuVirtual.PageTextCommand;
            string varTxt = _sx502CpuVirtual.PageVariables;
        }

        private void HandleAutoPagingChanged(object source, AutoPagingEventArgs e)
        {
            // Mirrors the controller's auto-paging state into the main window view model.
            DocMainWindowVM.AutoPage = e.AutoPaging;
        }
        #endregion

        #region ISXEditorDoc
        public SXEditEx SXEdit
        {
            get
            {
                return sxEdit;
            }
        }
        #endregion

        #region ISXDisplayDoc
        public SXDispMode SXDispMode
        {
            get
            {
                return DisplayInfo.GetSXDispInfo()[0].DisplayMode;
            }
        }

        public DisplayColorMode DispColorMode
        {
            get
            {
                return DisplayInfo.GetSXDispInfo()[0].ColorMode;
            }
        }

        public void ToggleAutoPaging()
        {
            _sx502CpuController.ToggleAutoPaging();
        }

        public void SetPagingInterval(int interval)
        {
            // Both CPUs are given the same interval, so they keep the same paging interval.
            _sx502Cpu.PagingInterval = interval;
            _sx502CpuVirtual.PagingInterval = interval;
        }
        #endregion

        #region ISXTextDoc
        public TextMode Mode
        {
            get
            {
                return DisplayInfo.ViewInfo.TextMode;
            }
        }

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
        /// Fixed text is not supported by this document; the accessors of FixTextFile and FixText
        /// throw InvalidOperationException.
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

        public string OnlineText
        {
            get
            {
                // Each read refreshes the cached text from the editor, so the value matches the
                // editor's current content.
                _onlineText = sxEdit.Text;
                return _onlineText;
            }
            set
            {
                _onlineText = value;
                sxEdit.Text = _onlineText;
            }
        }

        public List<string> FixText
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

        public void ClearText()
        {
            // Only the file name and the editor text are cleared; _currentOnlineText is kept, so
            // PreviewCurrentOnlineText still shows the last sent text.
            _onlineTextFile = "";
            _onlineText = "";
            sxEdit.Text = _onlineText;
        }

        public void PreviewCurrentOnlineText()
        {
            _sx502CpuController.PreviewText(_currentOnlineText);
        }
        #endregion

        #region ISXUserFontDisplay
        public void SendFont(SXCharacterSet sxcharSet)
        {
            throw new InvalidOperationException();
        }

        public void ReceiveFont(FontHeight sxUserFont)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region ISXUserFontDoc
        public string GetFontFile(FontHeight sxUserFont)
        {
            // Half and Full select the two paths of the first user font entry; any other
            // FontHeight throws.
            if (sxUserFont == FontHeight.Half)
            {
                return DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight;
            }
            else if (sxUserFont == FontHeight.Full)
            {
                return DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight;
            }
            else
            {
                throw new InvalidOperationException("sxUserFont");
            }
        }

        public void SetFontFile(FontHeight sxUserFont, string fileName)
        {
            if (sxUserFont == FontHeight.Half)
            {
                DisplayInfo.GetUserFonts()[0].PathUserFontHalfHeight = fileName;
            }
            else if (sxUserFont == FontHeight.Full)
            {
                DisplayInfo.GetUserFonts()[0].PathUserFontFullHeight = fileName;
            }
            else
            {
                throw new InvalidOperationException("sxUserFont");
            }
            // After the path changes, both CPUs reload the user fonts so they render with the same
            // font set.
            DispDocInit.SetSXCpuUserFonts(_sx502Cpu, DisplayInfo.GetUserFonts()[0]);
            DispDocInit.SetSXCpuUserFonts(_sx502CpuVirtual, DisplayInfo.GetUserFonts()[0]);
        }

        public bool CanSendFont
        {
            get { return false; }
        }

        public bool CanReceiveFont
        {
            get { return false; }
        }
        #endregion

        #region IComDocument
        public void Send()
        {
            // Activates auto-paging, stores the editor text as the current online text, then wraps
            // it and pushes it to every registered client.
            _sx502CpuController.ActivateAutoPaging();
            _currentOnlineText = SXEdit.Text;
            BroadcastItem broadcastItem = new BroadcastItem(SXEdit.Text);
            _broadcastItem = broadcastItem;
            UpdateClients();
        }

        public void Receive()
        {
            throw new InvalidOperationException();
        }

        public void Connect()
        {
            // Connecting only sets the local flag and the main window state.
            _connected = true;
            DocMainWindowVM.Connected = true;
        }

        public void InitConnection()
        {
        }

        public void Disconnect(
            bool closeComChannel = true)
        {
            // Only the local flag is cleared.
            _connected = false;
        }

        public bool Connected
        {
            get
            {
                return _connected;
            }
        }

        public bool CanSend
        {
            get
            {
                return true;
            }
        }

        public bool CanReceive
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region ITextTimerTarget
        public ITextTimer TextTimer
        {
            get { return _textTimer; }
            set
            {
                // Assigning the same timer again does nothing, so the handler is never subscribed
                // twice; a replaced timer is unsubscribed before the new one is subscribed.
                if (value != _textTimer)
                {
                    if (_textTimer != null)
                    {
                        _textTimer.ShowTextEvent -= HandleTextTimerShowText;
                    }
                    _textTimer = value;
                    if (_textTimer != null)
                    {
                        _textTimer.ShowTextEvent += HandleTextTimerShowText;
                    }
                }
            }
        }

        private void HandleTextTimerShowText(object sender, ShowTextEventArgs e)
        {
            // Events meant for another display, matched by name, and events while the text mode is
            // not online text are ignored.
            if (e.DispInfo.Name != DisplayInfo.Name)
            {
                return;
            }
            if (DisplayInfo.ViewInfo.TextMode != TextMode.OnlineText)
            {
                return;
            }
            // On the UI thread the text file is loaded, previewed and broadcast. From any other
            // thread the handler posts itself to the Dispatcher and runs all checks again there.
            if (this.Dispatcher.CheckAccess())
            {
                SXTextLoader textLoader = new SXTextLoader();
                // If the file cannot be loaded, the current text, the preview and the clients stay
                // unchanged.
                if (!textLoader.LoadSingleText(e.TextFile))
                {
                    return;
                }
                _currentOnlineText = textLoader.SingleText;
                _sx502CpuController.PreviewText(_currentOnlineText);

                BroadcastItem broadcastItem = new BroadcastItem(_currentOnlineText);
                _broadcastItem = broadcastItem;
                UpdateClients();

            }
            else
            {
                Action<object, ShowTextEventArgs> showTextAction = HandleTextTimerShowText;
                this.Dispatcher.BeginInvoke(showTextAction, new object[] { sender, e });
            }
        }

        private ITextTimer _textTimer;

        #endregion

        #region IBroadcastDisplay

        /// <summary>
        /// The display name serves as the broadcast id; timer events are filtered by the same name.
        /// </summary>
        public string Id
        {
            get
            {
                return DisplayInfo.Name;
            }
        }

        public bool IsClientSupported(object client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            // Only SX502DefaultDoc instances are accepted as clients.
            if (client is SX502DefaultDoc)
            {
                return true;
            }
            return false;
        }

        public void Register(IBroadcastClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (!IsClientSupported(client))
            {
                throw new InvalidOperationException("client");
            }
            // List.Add does not check for duplicates, so a client registered twice receives each
            // update twice.
            _broadcastClients.Add(client);
        }

        public void Deregister(IBroadcastClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // List.Remove removes the first matching entry and does nothing if the client is not
            // registered.
            _broadcastClients.Remove(client);
        }

        public void UpdateClients()
        {
            // Every registered client gets the same item, in registration order; before any Send
            // or timer text the item is null.
            foreach (var client in _broadcastClients)
            {
                client.UpdateBroadcastItem(this, _broadcastItem);
            }
        }
        #endregion

    }
}
