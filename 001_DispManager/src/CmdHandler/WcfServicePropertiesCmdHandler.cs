/*
 * Handles the WCF service properties command by showing a dialog filled from the stored host
 * settings, then saving the edited host name and port, raising WcfServicePropertiesChanged and
 * reconnecting the open display documents that use one of the two display-data service modes. The
 * reconnection runs on a thread-pool delegate while the UI thread waits up to 100 ms on a shared
 * AutoResetEvent. If the work is still running after that, a modal progress dialog is shown. On
 * completion the event is set and the result is marshalled to the dispatcher, which closes the
 * dialog and then either lists the connection failures or refreshes the sub-display connection
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Dialogs;
using AvalonDock;
using System.Threading;
using System.Resources;
using DispManager.Displays;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Displays.Interfaces;
using DispManager.Components;
using DispManager.Components.Storage;
using System.Windows;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// The command becomes usable only after a caller attaches the binding with AddCommandBindings
    /// and assigns DockingManager.
    /// </summary>
    internal class WcfServicePropertiesCmdHandler
    {
        /// <summary>
        /// Progress dialog shown when reconnecting takes longer than the wait; it is null when no
        /// dialog is open, so CloseConnectDlg does nothing when called again.
        /// </summary>
        private ConnectDlg _connectDlg;
        private CommandBinding _servicePropCmdBinding;

        public DockingManager DockingManager { get; set; }

        public event EventHandler<EventArgs> WcfServicePropertiesChanged;
        /// <summary>
        /// Starts unsignaled and is reset before each reconnect, so a signal left over from an
        /// earlier run cannot cut the wait short.
        /// </summary>
        private AutoResetEvent _endConnectDisplaysEvent = new AutoResetEvent(false);


        public WcfServicePropertiesCmdHandler()
        {
            _servicePropCmdBinding = new CommandBinding(DispManagerCommands.WcfServiceProperties, HandleServicePropExecuted, HandleServicePropCanExecute);
        }

        /// <summary>
        /// Throws ArgumentNullException for null; the single binding instance is what gets added,
        /// so every element it is added to shares the same handlers.
        /// </summary>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_servicePropCmdBinding);
        }

        private void HandleServicePropCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only once a DockingManager is assigned, because both reconnecting and
            // refreshing read the open documents from it.
            e.CanExecute = DockingManager != null;
        }

        private void HandleServicePropExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WcfDispDataHostSettings hostSettings = new WcfDispDataHostSettings();
            WcfServicePropertiesDlg dlg = new WcfServicePropertiesDlg();
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.HostName = hostSettings.HostName;
            dlg.Port = hostSettings.Port;
            // ShowDialog returns a nullable bool, and only an explicit true saves, notifies and
            // reconnects; false or null leaves the settings unsaved.
            if (dlg.ShowDialog() == true)
            {
                hostSettings.HostName = dlg.HostName;
                hostSettings.Port = dlg.Port;
                hostSettings.Save();
                // The settings are saved and subscribers notified before any reconnect starts.
                OnWcfServicePropertiesChanged();
                ConnectDisplays();
            }
        }

        private void ConnectDisplays()
        {
            // The document list is read on the UI thread and only the list is handed to the
            // worker.
            List<DisplayDoc> docs = AvDockHelper.GetMyDocuments<DisplayDoc>(DockingManager);
            _endConnectDisplaysEvent.Reset();
            Func<List<DisplayDoc>, List<string>> initConns = InitConnections;
            initConns.BeginInvoke(docs, new AsyncCallback(InitConnectionsDone), null);
            // If the worker finishes within 100 ms, no dialog appears and the results still arrive
            // later through the dispatcher. Otherwise ShowConnectDlg blocks in a modal loop that
            // keeps the dispatcher pumping, so EndConnectDisplays can close the dialog from there.
            if (!_endConnectDisplaysEvent.WaitOne(100))
            {
                ShowConnectDlg();
            }
        }

        /// <summary>
        /// Runs on the worker thread. Each IComDocument in one of the two service modes is
        /// disconnected, reinitialized and connected. Failure descriptions are merged without
        /// empties or duplicates: if one document reports "A" and another reports "A" and "B", the
        /// result is ["A","B"]. The list is empty when every connection succeeds or no document
        /// qualifies.
        /// </summary>
        private List<string> InitConnections(List<DisplayDoc> docs)
        {
            List<string> failedDesc = new List<string>();
            foreach (DisplayDoc doc in docs)
            {
                if (doc is IComDocument)
                {
                    IComDocument cmdDoc = doc as IComDocument;
                    if (cmdDoc.ComMode == IOMode.SpecificDispDataService ||
                        cmdDoc.ComMode == IOMode.DispDataService)
                    {
                        // Drops any existing connection before rebuilding it, so every qualifying
                        // document reconnects from scratch.
                        cmdDoc.Disconnect(true);
                        cmdDoc.InitConnection();
                        List<string> description;
                        if (!cmdDoc.Connect(out description))
                        {
                            foreach (string desc in description)
                            {
                                if (desc != "" && !failedDesc.Contains(desc))
                                {
                                    failedDesc.Add(desc);
                                }
                            }
                        }
                    }
                }
            }
            return failedDesc;
        }

        private void InitConnectionsDone(IAsyncResult ar)
        {
            // Gets the delegate back from the remoting AsyncResult so that EndInvoke can return
            // the list; EndInvoke raises any exception thrown by InitConnections here, on the
            // worker thread.
            Func<List<DisplayDoc>, List<string>> initConn = ((ar as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate as Func<List<DisplayDoc>, List<string>>);
            try
            {
                List<string> failedDesc = initConn.EndInvoke(ar);
                EndConnectDisplays(failedDesc);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void EndConnectDisplays(List<string> failedDesc)
        {
            // Set happens first, so a finish inside the 100 ms wait stops the dialog from ever
            // opening. Results are still reported and sub-displays refreshed on the UI thread.
            _endConnectDisplaysEvent.Set();

            // Called first on the worker thread; it re-posts itself to the application's dispatcher,
            // because closing the dialog and showing message boxes need the UI thread.
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Closes the progress dialog if it was shown; this does nothing when the work
                // finished within the 100 ms wait.
                CloseConnectDlg();
                if (failedDesc.Count != 0)
                {
                    // The message is the localized header followed by one description per line,
                    // for example header, then "\r\nA\r\nB".
                    string sMsg = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.DocumentLoaderRes", typeof(App).Assembly).GetString("msgErrConnection");
                    foreach (string desc in failedDesc)
                    {
                        sMsg = sMsg + "\r\n" + desc;
                    }
                    System.Windows.MessageBox.Show(sMsg, App.Resx.GetString("appName"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // When any connection failed, the method returns before the sub-display
                    // refresh.
                    return;
                }
                InitSubDisplays();//update DispConnection (Sub-Connections and I/O Parameters have to be initialized)
            }
            else
            {
                Action<List<string>> method = new Action<List<string>>(EndConnectDisplays);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(method, failedDesc);
            }
        }

        /// <summary>
        /// ShowDialog blocks here until CloseConnectDlg closes the dialog from the dispatcher
        /// callback.
        /// </summary>
        private void ShowConnectDlg()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.DocumentLoaderRes", typeof(App).Assembly);
            _connectDlg = new Dialogs.ConnectDlg();
            _connectDlg.Owner = System.Windows.Application.Current.MainWindow;
            _connectDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _connectDlg.Message = rm.GetString("msgTryConnect");
            _connectDlg.ShowDialog();
        }

        private void CloseConnectDlg()
        {
            if (_connectDlg != null)
            {
                _connectDlg.Close();
                _connectDlg = null;
            }
        }

        /// <summary>
        /// Reads the documents from the docking manager again and applies the same IComDocument and
        /// mode filter as InitConnections.
        /// </summary>
        private void InitSubDisplays()
        {
            List<DisplayDoc> liDocs = AvDockHelper.GetMyDocuments<DisplayDoc>(DockingManager);
            foreach (DisplayDoc doc in liDocs)
            {
                if (doc is IComDocument)
                {
                    IComDocument cmdDoc = doc as IComDocument;
                    if (cmdDoc.ComMode == IOMode.SpecificDispDataService ||
                        cmdDoc.ComMode == IOMode.DispDataService)
                    {
                        ITcpSubDisplays tcpDoc = doc as ITcpSubDisplays;
                        if (tcpDoc != null)
                        {
                            // Assigning the current value back runs the property setter again
                            // without changing the value.
                            tcpDoc.DispConnectionInfo = tcpDoc.DispConnectionInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The null check skips raising the event when it has no subscribers.
        /// </summary>
        protected virtual void OnWcfServicePropertiesChanged()
        {
            if (WcfServicePropertiesChanged != null)
            {
                WcfServicePropertiesChanged(this, EventArgs.Empty);
            }
        }


    }
}
