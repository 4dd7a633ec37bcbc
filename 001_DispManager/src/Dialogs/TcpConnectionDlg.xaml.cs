/*
 * Dialog that lets the user view, add, delete and ping-test TCP connections held in one
 * TcpConnectionData object, which is also the window's DataContext so the XAML bindings show its
 * changes. A caller fills the list with AddTcpConnection before showing the dialog and reads the
 * edited list back with GetTcpConnections after it closes. OK and Cancel only set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Resources;
using System.Reflection;

using DispManager.Dialogs.Data;
using DispManager.Components.Data;
using DispManager.Communication;
using DispManager.Components.Helper;
using Tools = DispManager.Components.Helper.Tools;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for TcpConnectionDlg.xaml
    /// </summary>
    public partial class TcpConnectionDlg : Window
    {
        #region Member Vars
        TcpConnectionData                       _myData;
        /// <summary>
        /// Static, so all dialog instances share it; it supplies this dialog's own messages, while
        /// the caption text comes from App.Resx.
        /// </summary>
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.TcpConnectionDataRes", typeof(App).Assembly);
        #endregion

        #region PublicInterface
        /// <summary>
        /// The Cancel button is enabled on this dialog
        /// </summary>
        public bool EnableCancelBtn
        {
            // Hard-coded, so Cancel can never be disabled through this property.
            get { return true; }
        }

        public TcpConnectionDlg()
        {
            InitializeComponent();
            // Created right after InitializeComponent and before any public call;
            // AddTcpConnection, GetTcpConnections and the button handlers all use it and would
            // fail on null.
            _myData = new TcpConnectionData();
            DataContext = _myData;
        }

        /// <summary>
        /// Add a TCP connection to this dialog
        /// </summary>
        public void AddTcpConnection(TcpConnectionInfo tcpConInfo)
        {
            if (tcpConInfo == null)
            {
                // Throwing here means a null argument never reaches the list.
                throw new ArgumentNullException("tcpConInfo");
            }
            // The icon is picked once from Connected at add time; nothing in this class refreshes
            // it if the state changes later.
            string img = Tools.GetTcpConnectionImage(tcpConInfo.Connected);
            TcpConnectionItem item = new TcpConnectionItem(tcpConInfo, img);

            _myData.TcpConnectionItems.Add(item);
        }

        /// <summary>
        /// Get TCP connection set
        /// </summary>
        public List<TcpConnectionInfo> GetTcpConnections()
        {
            // Returns the current items, including user additions and deletions, typed as
            // TcpConnectionInfo.
            List<TcpConnectionInfo> items = _myData.TcpConnectionItems.ToList<TcpConnectionInfo>();
            return items;
        }
        #endregion

        #region EventHandler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always available; nothing is validated before closing.
            e.CanExecute = true;
        }
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Which item counts as current is decided inside the data object.
            _myData.DeleteCurrent();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            string msg;
            // Only a false result shows the msgErrConnectionExist warning; a true result shows
            // nothing.
            if (!_myData.AddNew())
            {
                msg = _res.GetString("msgErrConnectionExist");
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            // Tests NewIpAdr, the address entered for a new connection, not an item already in the
            // list.
            NetConnectionTester tester = new NetConnectionTester(_myData.NewIpAdr);
            string msg;
            if (tester.Ping(1))
            {
                msg = _res.GetString("msgConnectionOK");
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                msg = _res.GetString("msgErrHostUnreachable");
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion
    }
}
