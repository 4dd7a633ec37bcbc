/*
 * Opens display documents in the first document pane of the docking layout. A display opens either
 * when the user adds one, and is then registered and, if online, connected, or when registered
 * displays are loaded on a thread-pool thread and marshalled back to the dispatcher. AddDisplay
 * checks the version and a duplicate name, builds the document through DisplayFactory from the
 * timer and channel properties, links broadcast clients with servers, and activates it. After
 * loading, the com channels of the online displays connect on a background delegate while a modal
 * dialog shows. The dialog is closed on the dispatcher and failures are reported. Events mark the
 * loaded, added and connected stages, and static helpers read and write display files, showing a
 * message box on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Threading;

using AvalonDock;
using AvalonDock.Layout;

using DispManager.Communication;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Components.Storage;
using DispManager.Displays;
using DispManager.Displays.Interfaces;
using DispManager.Dialogs;

using Pelmeto.SXDisplay.SX502;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.DataFileTimer;

namespace DispManager.Components
{
    class DocumentLoader : System.Windows.Threading.DispatcherObject
    {
        DockingManager _dockManager;
        /// <summary>
        /// The dialog is kept here so that EndConnectDisplays can close the modal dialog
        /// ShowConnectDlg opened.
        /// </summary>
        ConnectDlg _connectDlg;

        // 에러가 난 경우, 전역변수에 저장후, loadDisplay 작업 종료 후 처리한다.
        List<string> _errDispPathList;

        /// <summary>
        /// Static, so the static file helpers below share the same localized messages.
        /// </summary>
        static System.Resources.ResourceManager _res =
        new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.DocumentLoaderRes", typeof(App).Assembly);

        public DocumentLoader(DockingManager dockManager) 
        {
            if (dockManager == null)
                throw new ArgumentNullException("dockManager");

            _dockManager = dockManager;
        }

        /// <summary>
        /// A new DisplayFactory takes these values on each CreateDisplay, so they must be set
        /// before any display is loaded.
        /// </summary>
        public SX502FontDisposer FontDisposer { get; set; }
        public DispManager.Communication.ComChannelManager ComChannelManager { get; set; }
        public TextTimer TextTimer { get; set; }
        public BrightnessTimer BrightnessTimer { get; set; }
        public FileTimer FileTimer { get; set; }

        public void HandleNewDisplay(object sender, NewDisplayEventArgs e)
        {
            // Displays that the user adds are written to the registration store; reloaded ones are
            // not written again.
            bool register = true;

            // 사용자가 디스플레이를 추가했을 때 동작
            var added = AddDisplay(e.DisplayInfo, register);
            if (added == null)
            {
                e.NewDisplayAdded = false;
                return;
            }

            // Only online-text displays that do not use a modem connect at once; the rest stay
            // unconnected here.
            if (added.DisplayInfo.ViewInfo.TextMode != TextMode.onlineText)
                return;
            if ((added.DisplayInfo.ComInfo.IOMode == IOMode.Modem))
                return;

            // 온라인 디스플레이인 경우 포트 연결 시도
            IComDocument comDoc = added as IComDocument;
            if (comDoc != null)
                comDoc.Connect();
        }

        void HandleNewRegisteredDisplay(object sender, NewDisplayEventArgs e)
        {
            // The loader raises NewDisplay from the worker thread; when marshalled, the handler
            // returns before AddDisplay runs, so the raiser cannot see NewDisplayAdded set to
            // false at that point.
            if (Dispatcher.CheckAccess())
            {
                // 등록되어 있던 디스플레이를 불러온 경우 동작
                bool register = false;
                var added = AddDisplay(e.DisplayInfo, register);
                if (added == null)
                {
                    e.NewDisplayAdded = false;
                    return;
                }
            }
            else
            {
                Action<object, NewDisplayEventArgs> act = HandleNewRegisteredDisplay;
                Dispatcher.BeginInvoke(act, System.Windows.Threading.DispatcherPriority.Normal, new object[] { sender, e });
            }
        }

        /// <summary>
        /// Returns null after a failed version check, a duplicate name or a failed creation, and
        /// each of these has already shown a message box; registration happens only once creation
        /// has succeeded.
        /// </summary>
        DisplayDoc AddDisplay(DisplayInfo dispInfo, bool register = false)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            if (CheckDisplayVersion(dispInfo) == false)
                return null;

            if (IsDisplayAlreadyOpen(dispInfo))
                return null;

            DisplayDoc newDisplay = CreateDisplay(dispInfo);
            if (newDisplay == null)
                return newDisplay;

            if (register)
                RegisterDisplay(dispInfo);

            AttachBroadcast(newDisplay);

            LayoutDocument doc = new LayoutDocument();
            doc.Title = dispInfo.Name;
            doc.Content = newDisplay;
            doc.ContentId = dispInfo.Name;
            newDisplay.LayoutDoc = doc;

            // 첫 번째 DocumentPane을 찾아 디스플레이를 추가한다
            LayoutDocumentPane myDocPane = _dockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
            myDocPane.Children.Add(doc);

            OnDocumentAdded();

            // 새로 추가된 디스플레이가 업데이트 되도록 함.
            _dockManager.Layout.ActiveContent = doc;
            newDisplay.Activate();

            return newDisplay;
        }

        DisplayDoc CreateDisplay(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            // A new factory is built on each call, so changes to the timer and channel properties
            // apply to displays created afterwards.
            var displayFactory = new DisplayFactory()
            {
                FontDisposer = FontDisposer,
                ComChannelManager = ComChannelManager,
                TextTimer = TextTimer,
                BrightnessTimer = BrightnessTimer,
                FileTimer = FileTimer
            };

            DisplayDoc newDisplay;
            try
            {
                newDisplay = displayFactory.GetDisplay(dispInfo);
            }
            catch(NotSupportedException)
            {
                newDisplay = null;

                string exStr = string.Format(_res.GetString("msgErrDispType"), dispInfo.Name);
                MessageBox.Show(exStr,
                        App.Resx.GetString("appName"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }

            return newDisplay;
        }

        void RegisterDisplay(DisplayInfo dispInfo) 
        {
            RegisteredDisplayLoader registeredDispLoader = new RegisteredDisplayLoader();

            // With null, every open DisplayDoc is registered again; otherwise only the given
            // display is. The registration is stored either way.
            if (dispInfo == null)
            {
                List<DisplayDoc> disDocs = _dockManager.GetMyDocuments<DisplayDoc>();
                foreach (DisplayDoc doc in disDocs)
                {
                    if (doc != null)
                        registeredDispLoader.RegisterDisplay(doc .DisplayInfo);
                }
            }
            else
            {
                registeredDispLoader.RegisterDisplay(dispInfo);
            }

            registeredDispLoader.StoreRegistration();
        }

        void AttachBroadcast(DisplayDoc dispDoc)
        {
            List<DisplayDoc> docs = _dockManager.GetMyDocuments<DisplayDoc>();
          
            // DisplayDoc중 IBroadcastClient 는 클라이언트, IBroadcastDisplay는 서버 역할을 한다. 
            IBroadcastClient client = dispDoc as IBroadcastClient;
            // A new client subscribes to every open server, and a new server is added to every
            // open client; a document that implements both interfaces is handled only as a client
            // because of the early return.
            if (client != null)
            {
                foreach (DisplayDoc doc in docs)
                {
                    IBroadcastDisplay server = doc as IBroadcastDisplay;
                    if (server != null)
                        client.AddBroadcast(server);
                }
                return;
            }

            IBroadcastDisplay server2 = dispDoc as IBroadcastDisplay;
            if (server2 != null)
            {
                foreach (DisplayDoc doc in docs)
                {
                    IBroadcastClient c = doc as IBroadcastClient;
                    if (c != null)
                        c.AddBroadcast(server2);
                }
                return;
            }
        }

        bool IsDisplayAlreadyOpen(DisplayInfo dispInfo) 
        {
            List<DisplayDoc> docs = _dockManager.GetMyDocuments<DisplayDoc>();
            foreach (DisplayDoc doc in docs)
            {
                DisplayDoc dispDoc = doc as DisplayDoc;
                if (dispDoc != null)
                {
                    // Names are compared with exact, case-sensitive string equality.
                    if (dispDoc.DocName == dispInfo.Name)
                    {
                        string warn = string.Format(_res.GetString("msgErrDispAlreadyInExistence"), dispInfo.Name);
                            MessageBox.Show(warn,
                                App.Resx.GetString("appName"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return true;                           
                    }
                }
            }
            return false;
        }
        bool CheckDisplayVersion(DisplayInfo dispInfo) 
        {
            // Only this exact version string is accepted, and any other value, null included,
            // shows an error and stops the add.
            if (dispInfo.Version == "1.00.001")
                return true;

            string str = string.Format(_res.GetString("msgErrInvalidDispVersion"), dispInfo.Name);
            MessageBox.Show(str,
                App.Resx.GetString("appName"),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return false;
        }

        public void LoadRegisteredDisplays() 
        {
            // Loading runs on a thread-pool thread, so the UI stays responsive while the files are
            // read.
            ThreadPool.QueueUserWorkItem(LoadRegisteredDisplaysThread);
        }

        void LoadRegisteredDisplaysThread(object state) 
        {
            try
            {
                RegisteredDisplayLoader loader = new RegisteredDisplayLoader();
                loader.NewDisplay += HandleNewRegisteredDisplay;
                
                try
                {
                    loader.LoadDisplays();
                    OnRegisteredDisplaysLoaded();
                }
                catch (Exception ex)
                {
                    // RegisteredDisplaysLoaded is raised even when loading fails, and connecting
                    // still starts afterwards.
                    OnRegisteredDisplaysLoaded();

                    // The failed paths come from the exception's Data under "DispPath"; if that
                    // entry is missing or is not a List<string>, the list is null and no path
                    // message is shown.
                    _errDispPathList = ex.Data["DispPath"] as List<string>;
                    ShowDispPathErr();
                }

                StartConnectDisplays();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        void StartConnectDisplays()
        {
            // Dispatcher Requested but it is OK
            if (Dispatcher.CheckAccess())
            {
                // The async call must start before ShowDialog, because the modal dialog blocks
                // until closed while the dispatcher keeps pumping, which lets EndConnectDisplays
                // run and close it.
                List<DispManagerDoc> docs = _dockManager.GetMyDocuments<DispManagerDoc>();

                // 온라인 통신을 하는 디스플레이가 통신포트를 연결하는 시간이 오래 걸리기 때문에
                // 연결은 비동기로 호출하고 그 동안 연결 다이얼로그를 화면에 표시한다.
                Func<List<DispManagerDoc>, List<string>> connectDelegate = this.ConnectDisplays;
                // The delegate is passed as the async state so that ConnectDisplaysDone can call
                // EndInvoke on it.
                connectDelegate.BeginInvoke(docs, ConnectDisplaysDone, connectDelegate);
                ShowConnectDlg();
            }
            else
            {
                Action act = StartConnectDisplays;
                Dispatcher.BeginInvoke(act, null);
            }
        }

        List<string> ConnectDisplays(List<DispManagerDoc> docs)
        {
            // Failure descriptions are kept once each, so a channel that fails for two displays is
            // reported on one line.
            List<string> failedDesc = new List<string>();

            foreach (DispManagerDoc doc in docs)
            {
                DisplayDoc displayDoc = doc as DisplayDoc;
                if ((displayDoc != null) &&
                    (displayDoc.DisplayInfo.ViewInfo.TextMode == TextMode.onlineText) &&
                    (displayDoc.DisplayInfo.ComInfo.IOMode != IOMode.Modem))
                {
                    ViewComChannelClient client = displayDoc.ComChannelClient;
                    if (client == null)
                        continue;

                    // Each channel key is tried on its own, and a failed connection does not stop
                    // the remaining keys.
                    foreach (int comPath in displayDoc.ComChannelKeys)
                    {
                        if (client.Connect(comPath) == false)
                        {
                            string desc = client.GetComChannelDescription(comPath);
                            if (failedDesc.Contains(desc) == false)
                                failedDesc.Add(desc);
                        }
                    }
                }
            }

            return failedDesc;
        }

        void ConnectDisplaysDone(IAsyncResult ar)
        {
            Func<List<DispManagerDoc>, List<string>> connectDelegate = (Func<List<DispManagerDoc>, List<string>>)ar.AsyncState;

            try
            {
                // EndInvoke rethrows here, on the callback thread, any exception that
                // ConnectDisplays raised.
                List<string> failedDesc = connectDelegate.EndInvoke(ar);
                EndConnectDisplays(failedDesc);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        void EndConnectDisplays(List<string> failedDesc)
        {
            if (Dispatcher.CheckAccess())
            { 
                 if (failedDesc == null)
                    throw new ArgumentNullException("failedDesc");
                // Closing the dialog lets ShowDialog in StartConnectDisplays return.
                CloseConnectDlg();

                if (failedDesc.Count != 0)
                {
                    string warn = _res.GetString("msgErrConnection");
                    // The message is the heading followed by each failed channel on its own line.
                    foreach (string str in failedDesc)
                    {
                        warn += "\r\n" + str;
                    }

                    MessageBox.Show(warn, 
                        App.Resx.GetString("appName"),
                        MessageBoxButton.OK,                           
                        MessageBoxImage.Error);
                }

                // Raised only after any error message box has been dismissed.
                OnRegisteredDisplaysConnected();
            }
            else
            {
                Action<List<string>> act = EndConnectDisplays;
                Dispatcher.BeginInvoke(act, failedDesc);
            }  
        }

        void ShowConnectDlg()
        {
            _connectDlg = new ConnectDlg();
            _connectDlg.Owner = Application.Current.MainWindow;
            _connectDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _connectDlg.Message = _res.GetString("msgTryConnect");
            _connectDlg.ShowDialog();
        }

        void CloseConnectDlg()
        {
            if (_connectDlg != null)
            {
                _connectDlg.Close();
                _connectDlg = null;
            }
        }

        void ShowDispPathErr()
        {
            // From the worker thread, the Wait makes loading block until the message box is
            // closed, so connecting starts only after the user has seen the errors.
            if (Dispatcher.CheckAccess())
            {
                if (_errDispPathList == null)
                    return;

                string strPath = "";
                foreach (string str in _errDispPathList)
                {
                    strPath += str + "\r\n";
                }
                // Removes the line break after the last path; the paths a and b give "a\r\nb".
                strPath = strPath.Trim('\r', '\n');

                string strErr = string.Format(_res.GetString("msgErrLoadFiles"), strPath);

                MessageBox.Show(strErr,
                    App.Resx.GetString("appName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            else
            {
                Action action = ShowDispPathErr;
                Dispatcher.BeginInvoke(action).Wait();
            }    
        }

        public event EventHandler RegisteredDisplaysLoaded;
        protected virtual void OnRegisteredDisplaysLoaded()
        {
            EventHandler handler = RegisteredDisplaysLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler DocumentAdded;
        protected virtual void OnDocumentAdded()
        {
            EventHandler handler = DocumentAdded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler RegisteredDisplaysConnected;
        protected virtual void OnRegisteredDisplaysConnected()
        {
            EventHandler handler = RegisteredDisplaysConnected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void StoreDisplays()
        {
            List<DispManagerDoc> dispManDocs = _dockManager.GetMyDocuments<DispManagerDoc>();
            foreach (DispManagerDoc doc in dispManDocs)
            {
                DisplayDoc displayDoc = doc as DisplayDoc;
                // Every display is saved back to the path it was loaded from.
                // A file that cannot be written is reported.
                if (displayDoc != null)
                    StoreDisplayInfo(displayDoc.DisplayInfo.FullFileName, displayDoc.DisplayInfo);
            }
        }

        public static bool LoadDisplayInfo(string filePath, out DisplayInfo dispInfo)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");

            DisplayInfoStorage displayInfoStorage = new DisplayInfoStorage();
            // On failure the out value is whatever Load left in it, and the caller should use it
            // only when true is returned.
            if (displayInfoStorage.Load(filePath, out dispInfo) == false)
            {
                string str = string.Format(_res.GetString("msgErrLoadFile"), filePath);
                MessageBox.Show(str,
                    App.Resx.GetString("appName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        public static bool StoreDisplayInfo(string filePath, DisplayInfo dispInfo)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            DisplayInfoStorage disStorage = new DisplayInfoStorage();
            // The file is written only through DisplayInfoStorage.Store; a false result shows the
            // path in an error box and is passed back to the caller.
            if (disStorage.Store(filePath, dispInfo) == false)
            {
                string str = string.Format(_res.GetString("msgErrStoreFile"), filePath);
                MessageBox.Show(str,
                   App.Resx.GetString("appName"),
                   MessageBoxButton.OK,
                   MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }
}
