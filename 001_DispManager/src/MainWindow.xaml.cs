/*
 * Runs the main window of a display manager. The constructor copies saved user settings into a
 * window view model, then builds the font set, the communication manager, three timers, a document
 * loader and a set of command handlers, and binds their commands to this window. The order of
 * these steps matters because later parts are given earlier ones: the document loader gets the
 * fonts, the channel manager and the timers, and two command handlers pass new displays on to it.
 * Once the window has loaded, the document loader loads the registered displays, and the saved
 * dock layout is restored after they arrive. Whenever the active dock document changes, the
 * command handlers that depend on it and the status bar are pointed at that document; on closing,
 * the settings, layout, timer items and displays are written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using System.ComponentModel;
using AvalonDock;
using AvalonDock.Controls;
using AvalonDock.Layout;
using AvalonDock.Layout.Serialization;
using H.NotifyIcon;

using Pelmeto.SXDisplay.SX502;
using DispManager.CmdHandler;
using DispManager.CmdHandler.Display;
using DispManager.Communication;
using DispManager.Components;
using DispManager.Components.Helper;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Components.Storage;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.DataFileTimer;
using DispManager.ViewModel;
using DispManager.ViewModel.EventArguments;
using DispManager.SplashScreen;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Full path of Layout.xml in the product data folder. It is set once in the constructor,
        /// written by SaveLayout when the window closes and read by RestoreLayout.
        /// </summary>
        private readonly string _layoutPath;
        private MyUserSettings _userSettings;
        private MainWndVM _mainWndVM;
        private SX502FontDisposer _fontDisposer;
        private DocumentLoader _documentLoader;
        private StatusBarUpdater _statusBarUpdater;
        private ComChannelManager _comChannelManager;
        private AutoConnectHandler _autoConnectHandler;
        private TextTimer _textTimer;
        private BrightnessTimer _brightnessTimer;
        private FileTimer _fileTimer;
        private TrayIconHandler _trayIconHandler;
        private SXEditCmdHandler _sxEditCmdHandler;
        private SXTextCmdHandler _sxTextCmdHandler;
        private FixTextCmdHandler _fixTextCmdHandler;
        private ComCmdHandler _comCmdHandler;
        private SXUserFontCmdHandler _userFontCmdHandler;
        private DispPropertiesCmdHandler _dispPropertiesCmdHandler;
        private TcpSubDispCmdHandler _tcpSubDispCmdHandler;
        private FileTimerCmdHandler _fileTimerCmdHandler;
        private NewDisplayCmdHandler _newDisplayCmdHandler;
        private RegisteredDisplayCmdHandler _regDispCmdHandler;
        private TextTimerCmdHandler _textTimerCmdHandler;
        private BrightnessTimerCmdHandler _brightnessTimerCmdHandler;
        private BroadcastDispCmdHandler _broadcastDispCmdHandler;
        private AboutCmdHandler _aboutCmdHandler;
        private ExitCmdHandler _exitCmdHandler;
        private ScanDisplaysCmdHandler _scanDisplaysCmdHandler;
        private ExtSerPortCmdHandler _extSerPortCmdHandler;
        private WcfServicePropertiesCmdHandler _wcfServicePropertiesCmdHandler;

        public MainWindow()
        {
            // InitializeComponent must run first because the steps below use elements from the
            // XAML, such as mainStatusBar, taskbarIcon and dockManager.
            InitializeComponent();

            _userSettings = new MyUserSettings();
            // The view model has to exist before DataContext is set and before StatusBarUpdater
            // and ExitCmdHandler receive it.
            InitMainWndVM();
            this.DataContext = _mainWndVM;
            this.mainStatusBar.DataContext = _mainWndVM.StatusBarVM;

            _layoutPath = MyAssemblyInfo.ProductDataPath() + "\\Layout.xml";

            _statusBarUpdater = new StatusBarUpdater(_mainWndVM.StatusBarVM);
            InitTrayIconHandler();
            InitFontDisposer();
            // Fonts, communication and the timers are created before InitDocumentLoader, which
            // hands all of them to the loader. InitCommandHandler runs last because some handlers
            // subscribe to _documentLoader.HandleNewDisplay and take _fontDisposer, _textTimer,
            // _brightnessTimer and _fileTimer.
            InitCommunication();
            InitTextTimer();
            InitBrightnessTimer();
            InitFileTimer();
            InitDocumentLoader();
            InitCommandHandler();
        }


        #region Initialisierung

        /// <summary>
        /// Copies the saved toolbar visibility, band positions and window bounds into the view
        /// model. UpdateUserSettings copies the same values back when the window closes, so a
        /// property added here needs a matching line there.
        /// </summary>
        private void InitMainWndVM()
        {
            _mainWndVM = new MainWndVM();
            _mainWndVM.AddCommandBindings(this);

            _mainWndVM.ShowDefaultTB = _userSettings.ShowDefaultTB;
            _mainWndVM.ShowFixTextTB = _userSettings.ShowFixTextTB;
            _mainWndVM.ShowFormatTB = _userSettings.ShowFormatTB;
            _mainWndVM.FixTextTBBand = _userSettings.FixTextTBBand;
            _mainWndVM.FixTextTBBandIndex = _userSettings.FixTextTBBandIndex;
            _mainWndVM.FormatTBBand = _userSettings.FormatTBBand;
            _mainWndVM.FormatTBBandIndex = _userSettings.FormatTBBandIndex;
            _mainWndVM.DefaultTBBand = _userSettings.DefaultTBBand;
            _mainWndVM.DefaultTBBandIndex = _userSettings.DefaultTBBandIndex;

            _mainWndVM.WindowHeight = _userSettings.WindowHeight;
            _mainWndVM.WindowWidth = _userSettings.WindowWidth;
            _mainWndVM.WindowTop = _userSettings.WindowTop;
            _mainWndVM.WindowLeft = _userSettings.WindowLeft;
            _mainWndVM.WindowState = _userSettings.WindowState;

            // The view model can ask for a document to be activated; HandleActivateDocument passes
            // that request on to the dock manager.
            _mainWndVM.ActivateDocument += HandleActivateDocument;
        }

        /// <summary>
        /// Loads the fonts from the SXFonts folder next to the executable. A failure here shows an
        /// error message but does not stop the window from starting.
        /// </summary>
        private void InitFontDisposer()
        {
            _fontDisposer = new SX502FontDisposer();
            string fontDir = MyAssemblyInfo.ExecutionPath() + "\\SXFonts";
            try
            {
                _fontDisposer.InitializeAcalaFonts(fontDir);
            }
            catch (Exception ex)
            {
                // The exception carries the failing font paths in its Data under "FontPath". Each
                // path is put on its own line and the trailing line break is trimmed, so paths "a"
                // and "b" become "a\r\nb" before they go into the localized message.
                List<string> fontErrList = ex.Data["FontPath"] as List<string>;
                string msgList = "";
                foreach (string font in fontErrList) { msgList += font + "\r\n"; }
                msgList = msgList.Trim(new char[] { '\r', '\n' });
                string msg = String.Format(_res.GetString("msgErrLoadingFiles"), msgList);
                MessageBox.Show(msg, "DisplayManager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void InitCommunication()
        {
            _autoConnectHandler = new AutoConnectHandler();
            _comChannelManager = new ComChannelManager();
            // When the remote station closes a channel, the manager raises ClosedByRemoteStation
            // and the auto connect handler reacts to it.
            _comChannelManager.ClosedByRemoteStation += _autoConnectHandler.HandleClosedByRemoteStation;
        }

        /// <summary>
        /// Loads the stored text timer items and starts the timer straight away, before any display
        /// document exists.
        /// </summary>
        private void InitTextTimer()
        {
            _textTimer = new TextTimer();
            TextTimerItemStorage storage = new TextTimerItemStorage();
            List<TextTimerItem> items;
            storage.Load(out items);
            _textTimer.TimerItems = items;
            _textTimer.Start();
        }

        private void InitBrightnessTimer()
        {
            _brightnessTimer = new BrightnessTimer();
            BrightnessTimerItemStorage storage = new BrightnessTimerItemStorage();
            BrightnessTimerItem item;
            // Falls back to BrightnessTimerItemStorage.DefaultItem when Load returns false, so
            // TimerItem is always assigned.
            if (!storage.Load(out item))
            {
                item = BrightnessTimerItemStorage.DefaultItem();
            }
            _brightnessTimer.TimerItem = item;
        }

        /// <summary>
        /// Loads the stored file timer items, drops every item whose TargetID matches the Name of
        /// no registered display, and then starts the timer with the rest.
        /// </summary>
        private void InitFileTimer()
        {
            _fileTimer = new FileTimer();
            FileTimerItemStorage storage = new FileTimerItemStorage();
            List<FileTimerItem> items;
            storage.Load(out items);
            RegisteredDisplayLoader loader = new RegisteredDisplayLoader();
            List<RegisteredDisplay> regdisps = new List<RegisteredDisplay>(loader.RegisteredDisplays);
            List<FileTimerItem> removeItems = new List<FileTimerItem>();
            // The items to drop are collected first and removed in a second loop, because removing
            // from a List while a foreach walks it throws InvalidOperationException. For example,
            // with items targeting "A" and "B" and only display "A" registered, the item for "B"
            // is removed.
            foreach (FileTimerItem item in items)
            {
                if (regdisps.Find(regDisp => regDisp.Name == item.TargetID) == null)
                {
                    removeItems.Add(item);
                }
            }
            foreach (FileTimerItem item in removeItems)
            {
                items.Remove(item);
            }

            _fileTimer.TimerItems = items;
            _fileTimer.Start();
        }

        /// <summary>
        /// The loader gets the shared fonts, channel manager and timers to pass on to the documents
        /// it creates. Its three events drive the startup steps that follow LoadRegisteredDisplays.
        /// </summary>
        private void InitDocumentLoader()
        {
            _documentLoader = new DocumentLoader(dockManager);
            _documentLoader.FontDisposer = _fontDisposer;
            _documentLoader.ComChannelManager = _comChannelManager;
            _documentLoader.TextTimer = _textTimer;
            _documentLoader.BrightnessTimer = _brightnessTimer;
            _documentLoader.FileTimer = _fileTimer;
            _documentLoader.RegisteredDisplaysLoaded += HandleRegisteredDisplaysLoaded;
            _documentLoader.DocumentAdded += HandleDocumentAdded;
            _documentLoader.RegisteredDisplaysConnected += HandleRegisteredDisplaysConnected;
        }

        private void InitTrayIconHandler()
        {
            _trayIconHandler = new TrayIconHandler(this.taskbarIcon);
            _trayIconHandler.AddCommandBindings(this);
        }

        /// <summary>
        /// Creates each command handler and binds its commands to this window. Handlers that work
        /// on the active document get their targets later, in UpdateCommandHandler.
        /// </summary>
        private void InitCommandHandler()
        {
            _sxEditCmdHandler = new SXEditCmdHandler();
            _sxEditCmdHandler.AddCommandBindings(this);

            _sxTextCmdHandler = new SXTextCmdHandler();
            _sxTextCmdHandler.AddCommandBindings(this);
            _sxTextCmdHandler.FilterOnlineText = PelmetoFiles.OnlineTextFilter;
            _sxTextCmdHandler.FilterFixedText = PelmetoFiles.FixTextFilter;

            _fixTextCmdHandler = new FixTextCmdHandler();
            _fixTextCmdHandler.AddCommandBindings(this);

            _comCmdHandler = new ComCmdHandler();
            _comCmdHandler.AddCommandBindings(this);

            _userFontCmdHandler = new SXUserFontCmdHandler(_fontDisposer);
            _userFontCmdHandler.AddCommandBindings(this);

            _dispPropertiesCmdHandler = new DispPropertiesCmdHandler();
            _dispPropertiesCmdHandler.AddCommandBindings(this);
            _dispPropertiesCmdHandler.DispPropertiesChanged += HandleDispPropertiesChanged;

            _tcpSubDispCmdHandler = new TcpSubDispCmdHandler();
            _tcpSubDispCmdHandler.AddCommandBindings(this);

            _newDisplayCmdHandler = new NewDisplayCmdHandler(dockManager);
            _newDisplayCmdHandler.AddCommandBindings(this);
            // Both the new-display command and the registered-display command feed into the same
            // DocumentLoader.HandleNewDisplay, which is also used for a file given on the command
            // line.
            _newDisplayCmdHandler.NewDisplay += _documentLoader.HandleNewDisplay;

            _regDispCmdHandler = new RegisteredDisplayCmdHandler();
            _regDispCmdHandler.AddCommandBindings(this);
            _regDispCmdHandler.NewDisplay += _documentLoader.HandleNewDisplay;

            _textTimerCmdHandler = new TextTimerCmdHandler(_textTimer, dockManager);
            _textTimerCmdHandler.AddCommandBindings(this);

            _brightnessTimerCmdHandler = new BrightnessTimerCmdHandler(_brightnessTimer);
            _brightnessTimerCmdHandler.AddCommandBindings(this);

            _broadcastDispCmdHandler = new BroadcastDispCmdHandler(dockManager);
            _broadcastDispCmdHandler.AddCommandBindings(this);

            _aboutCmdHandler = new AboutCmdHandler();
            _aboutCmdHandler.AddCommandBindings(this);
            _aboutCmdHandler.HelpFileName = "help.pdf";
            _aboutCmdHandler.XCHelpFileName = "helpxc.pdf";
            _aboutCmdHandler.LicensesFileName = "Licenses.xps";

            _exitCmdHandler = new ExitCmdHandler(_mainWndVM);
            _exitCmdHandler.AddCommandBindings(this);

            _fileTimerCmdHandler = new FileTimerCmdHandler(_fileTimer);
            _fileTimerCmdHandler.AddCommandBindings(this);

            _scanDisplaysCmdHandler = new ScanDisplaysCmdHandler();
            _scanDisplaysCmdHandler.AddCommandBindings(this);

            _extSerPortCmdHandler = new ExtSerPortCmdHandler();
            _extSerPortCmdHandler.ExtSerPortTarget = new Communication.XC.DIOHandler();
            _extSerPortCmdHandler.AddCommandBindings(this);

            _wcfServicePropertiesCmdHandler = new WcfServicePropertiesCmdHandler();
            _wcfServicePropertiesCmdHandler.DockingManager = dockManager;
            _wcfServicePropertiesCmdHandler.AddCommandBindings(this);
        }

        #endregion

        /// <summary>
        /// Brings the window to the normal state and to the front, closes the splash screen and
        /// then starts loading the registered displays; layout restoring continues in
        /// HandleRegisteredDisplaysLoaded.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Normal;
            Activate();
            SplashScreenManager.CloseSplashScreen();
            _documentLoader.LoadRegisteredDisplays();
        }

        private void MainWindow_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles minimizing. If the view model asks for it, the user is asked once whether
        /// minimizing should send the window to the tray. RequestCloseToTrayIcon is cleared first,
        /// so the question does not come back on later minimizes.
        /// </summary>
        private void MainWnd_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                if (_mainWndVM.RequestCloseToTrayIcon)
                {
                    _mainWndVM.RequestCloseToTrayIcon = false;
                    string msg = _res.GetString("msgRequestCloseToTray");
                    MessageBoxResult res = MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        _mainWndVM.CloseToTrayIcon = true;
                    }
                }
                // Once CloseToTrayIcon is set, every minimize hands the window to the tray icon
                // handler.
                if (_mainWndVM.CloseToTrayIcon)
                {
                    _trayIconHandler.ToTray(System.Windows.WindowState.Normal);
                }
            }
        }

        /// <summary>
        /// The view model can cancel closing first. If it does not, each DisplayDoc is asked
        /// through MainWndClosing, and the results are OR-ed into Cancel.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !_mainWndVM.Close();
            // The documents are told that the main window closes; one that refuses keeps it open.
            if (!e.Cancel)
            {
                foreach (DisplayDoc doc in dockManager.GetMyDocuments<DisplayDoc>())
                    e.Cancel |= !doc.MainWndClosing();
            }
            // These store steps run after the cancel checks whatever their outcome: text timer
            // items, displays, the dock layout and the user settings are written each time closing
            // is attempted.
            TextTimerItemStorage textStorage = new TextTimerItemStorage();
            textStorage.Store(_textTimer.TimerItems);
            _documentLoader.StoreDisplays();
            this.SaveLayout();
            this.UpdateUserSettings();
        }

        /// <summary>
        /// Runs only after closing went through. It disposes the channel manager and two of the
        /// timers and stops the file timer.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            _comChannelManager.Dispose();
            _textTimer.Dispose();
            _brightnessTimer.Dispose();
            _fileTimer.Stop();
        }


        /// <summary>
        /// Handles the current active document.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLayoutRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Responds only to ActiveContent changes that point to a LayoutDocument; a change to
            // an anchorable is ignored. Any other property change while nothing is active clears
            // the current document.
            LayoutRoot root = (LayoutRoot)sender;
            if (e.PropertyName == "ActiveContent")
            {
                if (root.ActiveContent is LayoutDocument)
                {
                    // The layout item for the model is passed along with the content, because the
                    // view model keeps both when it takes over the document.
                    var activeDocLayoutItem = dockManager.GetLayoutItemFromModel(root.ActiveContent);
                    HandleActiveDocumentChanged(AvDockHelper.GetActiveContent(dockManager) as DispManagerDoc, activeDocLayoutItem);
                }
            }
            else if (root.ActiveContent == null)
            {
                this.HandleActiveDocumentChanged(null, null);
            }
        }

        /// <summary>
        /// Handles a change of the active document.
        /// </summary>
        /// <param name="activeDocument"></param>
        void HandleActiveDocumentChanged(DispManagerDoc activeDocument, LayoutItem activeDocLayoutItem)
        {
            // A non-null document is activated and made current in the view model. A null one
            // clears the view model's document references, with a guard in case the view model is
            // not yet set.
            if (activeDocument != null)
            {
                activeDocument.Activate();
                _mainWndVM.SetCurrentDocument(activeDocument, activeDocLayoutItem);
            }
            else
            {
                if (_mainWndVM == null) { return; }
                _mainWndVM.DocMainWndVM = null;
                _mainWndVM.DocumentVM = null;
            }
            // These two calls run in both cases, so a null document also clears the command
            // handler targets and the status bar.
            this.UpdateCommandHandler(activeDocument);
            this.UpdateStatusBar(activeDocument as DisplayDoc);
        }

        void HandleActivateDocument(object sender, ActivateDocEventArgs e)
        {
            AvDockHelper.ActivateDocument(this.dockManager, e.Document);
        }

        /// <summary>
        /// Updates all command handler that depend on the current active document.
        /// </summary>
        /// <param name="dispDoc">The current active document.</param>
        void UpdateCommandHandler(DispManagerDoc dispDoc)
        {
            _sxEditCmdHandler.SXEditDisplay = dispDoc as ISXEditDisplay;
            _sxTextCmdHandler.SXTextDisplay = dispDoc as ISXTextDisplay;
            _fixTextCmdHandler.FixTextDisplay = dispDoc as ISXFixTextDisplay;
            _fixTextCmdHandler.ComDocument = dispDoc as IComDocument;
            _comCmdHandler.ComDocument = dispDoc as IComDocument;
            _userFontCmdHandler.SXUserFontDisp = dispDoc as ISXUserFontDisplay;
            _userFontCmdHandler.ComDocument = dispDoc as IComDocument;
            _userFontCmdHandler.Display = dispDoc as DisplayDoc;
            _dispPropertiesCmdHandler.Display = dispDoc as DisplayDoc;
            _dispPropertiesCmdHandler.ComDocument = dispDoc as IComDocument;
            _dispPropertiesCmdHandler.SXEditDisplay = dispDoc as ISXEditDisplay;
            _tcpSubDispCmdHandler.Display = dispDoc as DisplayDoc;
            _fileTimerCmdHandler.FileTimerTarget = dispDoc as IFileTimerTarget;
        }

        /// <summary>
        /// A null document clears the status bar. Otherwise it is filled first from the display
        /// info and then from the document view model.
        /// </summary>
        void UpdateStatusBar(DisplayDoc dispDoc)
        {
            if (dispDoc == null)
            {
                _statusBarUpdater.Clear();
                return;
            }
            _statusBarUpdater.Update(dispDoc.DisplayInfo);
            _statusBarUpdater.Update(dispDoc.DocumentVM);
        }

        /// <summary>
        /// After a document closes, the Window menu is rebuilt from the documents still open. If
        /// none of them is active, the first one is activated, and the menu marks whichever
        /// document ends up current.
        /// </summary>
        private void dockManager_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            _mainWndVM.UpdateWindowMenuOpenDocuments(dockManager.GetMyDocuments<DispManagerDoc>());
            DispManagerDoc activeDoc = dockManager.GetActiveContent() as DispManagerDoc;
            if (activeDoc == null)
            {
                activeDoc = dockManager.GetMyFirstDocument<DispManagerDoc>();
                if (activeDoc != null)
                {
                    dockManager.ActivateDocument(activeDoc);
                }
            }
            if (activeDoc != null)
            {
                _mainWndVM.SetCurrentDocumentWindowMenuItem(activeDoc);
            }
        }

        private void dockManager_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            var dispDoc = e.Document.Content;
        }

        /// <summary>
        /// Creates the data folder if needed and writes the dock layout as XML. Any exception is
        /// caught here, so a failure to save the layout does not stop the window from closing.
        /// </summary>
        private void SaveLayout()
        {
            try
            {
                var directory = System.IO.Path.GetDirectoryName(_layoutPath);
                System.IO.Directory.CreateDirectory(directory);
                var serializer = new XmlLayoutSerializer(this.dockManager);
                using (var stream = new StreamWriter(_layoutPath))
                    serializer.Serialize(stream);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores the previous session layout of the application.
        /// </summary>
        private void RestoreLayout()
        {
            // Layout can only be restored when it had before been saved.
            if (!File.Exists(_layoutPath))
            {
                return;
            }

            // Get all already opened documents, later on it has to be
            // checked if these documents were also stored in the layout.
            List<LayoutDocument> dispDocs = dockManager.GetDocuments();

            // Unregister event handler while restoring layout.
            // All event handling that is related to the layout has
            // to be suspended.
            dockManager.Layout.PropertyChanged -= OnLayoutRootPropertyChanged;

            // Actual code that restores the session layout is
            // surrounded with exception handling and at the end
            // event handler will be registered
            try
            {
                XmlLayoutSerializer serializer = new XmlLayoutSerializer(dockManager);
                // The serialization callback is empty, so this code assigns no content during
                // deserializing. Documents that end up without content are closed in the finally
                // block.
                serializer.LayoutSerializationCallback += ((s, args) =>
                {
                });

                using (var stream = new StreamReader(_layoutPath))
                    serializer.Deserialize(stream);
            }
            catch (Exception)
            {
                // When deserializing fails, this return still runs the finally block, so the
                // handler is attached again and the document fixup below runs either way.
                return;
            }
            finally
            {
                // Restore event handler that has been removed for layout restoring.
                dockManager.Layout.PropertyChanged += OnLayoutRootPropertyChanged;

                List<LayoutDocument> loadedDocs = dockManager.GetDocuments();
                foreach (LayoutDocument doc in loadedDocs)
                {
                    // Restored documents are linked back to their layout entry through LayoutDoc;
                    // a restored entry with null content is closed.
                    DispManagerDoc ddoc = (DispManagerDoc)doc.Content;
                    if (ddoc != null)
                    {
                        ddoc.LayoutDoc = doc;
                    }
                    else
                    {
                        doc.Close();
                    }
                }

                // The list is read again because the closing above may have removed documents.
                loadedDocs = dockManager.GetDocuments();
                // Documents that were open before restoring but are missing in the
                // restored layout are added to the first document pane.
                if (loadedDocs.Count < dispDocs.Count)
                {
                    LayoutDocumentPane mainDocPane = dockManager.Layout
                                                                .Descendents()
                                                                .OfType<LayoutDocumentPane>()
                                                                .FirstOrDefault();
                    foreach (LayoutDocument loadedDoc in dispDocs)
                    {
                        // Documents are matched by ContentId. Each unmatched one is added to the
                        // first document pane found and made active, so with several missing
                        // documents the last one added ends up active.
                        var foundDoc = loadedDocs.Find(delegate(LayoutDocument doc)
                                { return doc.ContentId == loadedDoc.ContentId; });
                        if (foundDoc == null)
                        {
                            mainDocPane.Children.Add(loadedDoc);
                            dockManager.Layout.ActiveContent = loadedDoc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of InitMainWndVM: view model values are copied into the settings, which are
        /// then saved.
        /// </summary>
        private void UpdateUserSettings()
        {
            _userSettings.ShowDefaultTB = _mainWndVM.ShowDefaultTB;
            _userSettings.ShowFixTextTB = _mainWndVM.ShowFixTextTB;
            _userSettings.ShowFormatTB = _mainWndVM.ShowFormatTB;
            _userSettings.FixTextTBBand = _mainWndVM.FixTextTBBand;
            _userSettings.FixTextTBBandIndex = _mainWndVM.FixTextTBBandIndex;
            _userSettings.FormatTBBand = _mainWndVM.FormatTBBand;
            _userSettings.FormatTBBandIndex = _mainWndVM.FormatTBBandIndex;
            _userSettings.DefaultTBBand = _mainWndVM.DefaultTBBand;
            _userSettings.DefaultTBBandIndex = _mainWndVM.DefaultTBBandIndex;
            _userSettings.WindowState = _mainWndVM.WindowState;
            // When the window is minimized, RestoreBounds is stored instead of the view model
            // values. RestoreBounds holds the size and position the window returns to.
            if (_mainWndVM.WindowState == System.Windows.WindowState.Minimized)
            {
                _userSettings.WindowHeight = this.RestoreBounds.Height;
                _userSettings.WindowWidth = this.RestoreBounds.Width;
                _userSettings.WindowLeft = this.RestoreBounds.Left;
                _userSettings.WindowTop = this.RestoreBounds.Top;
            }
            else
            {
                _userSettings.WindowHeight = _mainWndVM.WindowHeight;
                _userSettings.WindowWidth = _mainWndVM.WindowWidth;
                _userSettings.WindowLeft = _mainWndVM.WindowLeft;
                _userSettings.WindowTop = _mainWndVM.WindowTop;
            }
            _userSettings.IsTrayIcon = _trayIconHandler.IsTrayIcon;
            _userSettings.Save();
        }


        /// <summary>
        /// The display properties command changes the display it currently targets, so the status
        /// bar is refreshed from that same display.
        /// </summary>
        void HandleDispPropertiesChanged(object sender, EventArgs e)
        {
            UpdateStatusBar(_dispPropertiesCmdHandler.Display);
        }

        /// <summary>
        /// The loader may raise this event off the UI thread. In that case the handler queues
        /// itself on the dispatcher with the same arguments and does its work on the second pass.
        /// </summary>
        private void HandleRegisteredDisplaysLoaded(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // General layout restoring is called after all restored displays are loaded.
                RestoreLayout();
                DispManagerDoc activeDoc = dockManager.GetActiveContent() as DispManagerDoc;
                if (activeDoc != null)
                {
                    _mainWndVM.SetCurrentDocumentWindowMenuItem(activeDoc);
                    UpdateCommandHandler(activeDoc);
                    UpdateStatusBar(activeDoc as DisplayDoc);
                }
                // If the window starts minimized, floating dock windows are minimized too, so they
                // do not appear on their own.
                if (_mainWndVM.WindowState == System.Windows.WindowState.Minimized)
                {
                    LayoutFloatingWindowControl[] windows = dockManager.GetFloatingWindows();
                    foreach (LayoutFloatingWindowControl win in windows)
                    {
                        win.WindowState = System.Windows.WindowState.Minimized;
                    }
                }
            }
            else
            {
                Action<object, EventArgs> handler = this.HandleRegisteredDisplaysLoaded;
                this.Dispatcher.BeginInvoke(handler, new object[] {sender, e});
            }
        }

        private void HandleDocumentAdded(object sender, EventArgs e)
        {
            _mainWndVM.UpdateWindowMenuOpenDocuments(dockManager.GetMyDocuments<DispManagerDoc>());
        }

        /// <summary>
        /// After the registered displays have connected, a file given on the command line is opened
        /// the same way as a new display. An empty string means no file was given, and if
        /// LoadDisplayInfo fails the file is skipped without a message.
        /// </summary>
        private void HandleRegisteredDisplaysConnected(object sender, EventArgs e)
        {
            string file = CmdLineParser.GetOpenFile();
            if (file != "")
            {
                DisplayInfo info;
                if (!DocumentLoader.LoadDisplayInfo(file, out info)) { return; }
                NewDisplayEventArgs ev = new NewDisplayEventArgs(info);
                _documentLoader.HandleNewDisplay(this, ev);
            }
        }


        /// <summary>
        /// Queues TestThread on a thread-pool thread instead of running it on the UI thread.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(TestThread));
        }

        private void btnTest2_Click(object sender, RoutedEventArgs e)
        {
            // Reading key 2 from the empty dictionary raises KeyNotFoundException on the UI
            // thread.
            Dictionary<int, string> d = new Dictionary<int, string>();
            string item = d[2];
        }

        private void btnTest3_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnTest4_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnTest5_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TestThread(object stateInfo)
        {
            // Reading key 2 from the empty dictionary raises KeyNotFoundException here on the pool
            // thread.
            Dictionary<int, string> d = new Dictionary<int, string>();
            string item = d[2];
        }





        /// <summary>
        /// Returns the whole file as one string; exceptions from File.ReadAllText are passed on to
        /// the caller.
        /// </summary>
        private string LoadTextFile(string fileName)
        {
            string text = System.IO.File.ReadAllText(fileName);
            return text;
        }

        /// <summary>
        /// Returns the file split into lines without line breaks; exceptions from File.ReadAllLines
        /// are passed on to the caller.
        /// </summary>
        private string[] LoadTextFileLines(string fileName)
        {
            string[] lines = System.IO.File.ReadAllLines(fileName);
            return lines;
        }


        #region Member

        /// <summary>
        /// Supplies the localized message texts for this window, such as the font load error and
        /// the close-to-tray question. The resource base name has to match the embedded resource in
        /// the App assembly.
        /// </summary>
        static System.Resources.ResourceManager _res = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.MainWindowRes", typeof(DispManager.App).Assembly);

        #endregion
    }
}
