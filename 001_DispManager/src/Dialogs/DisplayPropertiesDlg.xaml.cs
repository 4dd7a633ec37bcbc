/*
 * A WPF dialog that edits a DisplayPropertiesData object taken from its DataContext when the
 * window loads. Loaded positions the default collection views of the COM port, baud rate and modem
 * port ranges on the stored values, and OK copies each view's current item back before closing
 * with DialogResult true. The advanced buttons open child dialogs with the same ComTabData as
 * their data context, the test button pings the stored IP address, and the default button resets
 * two display values.
 */
namespace DispManager.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Resources;
    using System.ComponentModel;

    using DispManager.Communication;
    using DispManager.Dialogs.Data.DisplayProperties;

    public partial class DisplayPropertiesDlg : Window
    {
        /// <summary>
        /// Stays null until Window_Loaded runs, and every handler reads it, so DataContext must
        /// hold a DisplayPropertiesData by then or the cast throws.
        /// </summary>
        private DisplayPropertiesData _data;
        /// <summary>
        /// Static, so all instances share it; the network test reads its two result messages from
        /// it by key.
        /// </summary>
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.DisplayPropertiesDlgRes", typeof(App).Assembly);

        #region Properties
        /// <summary>
        /// Fixed at true; no state in this class changes it.
        /// </summary>
        public bool EnableCancelBtn
        {
            get { return true; }
        }
        #endregion

        #region Con-/ Destructor
        public DisplayPropertiesDlg()
        {
            InitializeComponent();
        }
        #endregion

        #region Window Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _data = (DisplayPropertiesData)DataContext;

            // GetDefaultView gives back one view per collection object, so UpdateComProps later
            // reads the current item of this same view.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.ComPortRange);
            // When the stored value is not in the range, MoveCurrentTo leaves no current item, and
            // OK then keeps the stored baud rate.
            dataView.MoveCurrentTo(_data.ComTabData.ComPort);

            dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.BaudRateRange);
            dataView.MoveCurrentTo(_data.ComTabData.Baudrate);

            dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.ModemPortRange);
            dataView.MoveCurrentTo(_data.ComTabData.ModemPort);
        }
        #endregion

        // The _data.ComTabData.Baudrate is not updated yet by data binding to use now.
        // Used to update the Com-Port settings with the curently selected items from combo boxes. 
        #region Update Com-Port properties.
        private void UpdateComProps()
        {
            ICollectionView dataView;

            dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.BaudRateRange);
            // The stored baud rate is kept when the baud rate view has no current item, whereas the
            // two string reads below just yield null.
            if (dataView.CurrentItem is int)
                _data.ComTabData.Baudrate = (int)dataView.CurrentItem;

            dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.ComPortRange);
            _data.ComTabData.ComPort = dataView.CurrentItem as string;

            dataView = CollectionViewSource.GetDefaultView(_data.ComTabData.ModemPortRange);
            _data.ComTabData.ModemPort = dataView.CurrentItem as string;
        }
        #endregion

        #region OK-Button
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Must come before DialogResult is set, because setting it closes the window and the
            // caller would then read the old COM values.
            UpdateComProps();

            DialogResult = true;
        }
        #endregion

        #region Cancel-Button
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes no combo box selection back; changes already made to _data or ComTabData, for
            // example by the child dialogs, are not undone here.
            DialogResult = false;
        }
        #endregion

        #region Button Address Advanced
        private void btnAdrAdvanced_Click(object sender, RoutedEventArgs e)
        {
            DevAdrAdvDlg dlg = new DevAdrAdvDlg();

            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The child dialog gets _data.ComTabData as its data context, the same value the OK
            // path later writes to.
            dlg.DataContext = _data.ComTabData;

            // Blocks until the child closes; its result is ignored.
            dlg.ShowDialog();
        }
        #endregion

        #region Button Com-Port Advanced 
        private void btnComPortAdvanced_Click(object sender, RoutedEventArgs e)
        {
            ComPortAdvDlg dlg = new ComPortAdvDlg();

            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.DataContext = _data.ComTabData;

            // Defaults given to the advanced dialog: 8 data bits, no handshake, no parity and one
            // stop bit.
            dlg.DefaultDataBits = 8;
            dlg.DefaultHandshake = System.IO.Ports.Handshake.None;
            dlg.DefaultParity = System.IO.Ports.Parity.None;
            dlg.DefaultStopBits = System.IO.Ports.StopBits.One;

            dlg.ShowDialog();
        }	
        #endregion

        #region Button Test
        private void btnNetTest_Click(object sender, RoutedEventArgs e)
        {
            // Takes IpAdr as stored at click time; the Ping result alone chooses between the
            // success message with an asterisk icon and the failure message with an exclamation
            // icon.
            NetConnectionTester Tester = new NetConnectionTester(_data.ComTabData.IpAdr);
            if (Tester.Ping(1))
                MessageBox.Show(_res.GetString("msgNetTestOK"), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
                MessageBox.Show(_res.GetString("msgErrNetTestFailed"), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        #endregion

        #region Default Button
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the paging interval to 5 and the brightness to 0; the COM settings stay
            // untouched.
            _data.DispTabData.PagingInterval = 5;
            _data.DispTabData.Brightness = 0;
        }
        #endregion

        #region Button Modem Advanced
        private void btnModemAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same pattern as the other advanced dialogs: it is owned by this window,
            // centred on it and shown modally.
            ModemAdvDlg dlg = new ModemAdvDlg();

            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.DataContext = _data.ComTabData;

            dlg.ShowDialog();
        }
        #endregion
    }
}
