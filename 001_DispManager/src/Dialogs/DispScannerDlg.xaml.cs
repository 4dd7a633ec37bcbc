/*
 * Shows a modal scanning dialog whose state is a DispScannerData object made in the constructor
 * and set as the DataContext. Once the window has loaded, the scan is started on that object, and
 * when the window is closing the object's Closing method is called, so a shown window that later
 * closes calls StartScan and then Closing. OK and Cancel can always execute and only set
 * DialogResult; the dialog exposes no data property, so callers see just that result.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace DispManager.Dialogs
{
	/// <summary>
	/// Interaction logic for DispScannerDlg.xaml
	/// </summary>
	public partial class DispScannerDlg : Window
    {
        #region data

        private DispManager.Dialogs.Data.DispScannerData _myData;

        #endregion


        #region public members

        /// <summary>
        /// Returns false, while the other dialogs return true.
        /// </summary>
        public bool EnableCancelBtn
        {
            get { return false; }
        }

        //**************************************************************
        public DispScannerDlg()
        //**************************************************************
        {
            InitializeComponent();
            _myData = new DispManager.Dialogs.Data.DispScannerData();
            DataContext = _myData;
        }

        #endregion


        #region private members

        //**************************************************************
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        //**************************************************************
        {
            e.CanExecute = true;
        }

        //**************************************************************
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            // Closes a window shown with ShowDialog and makes ShowDialog return true; the close
            // goes through the window's Closing event.
            DialogResult = true;
        }

        //**************************************************************
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        //**************************************************************
        {
            e.CanExecute = true;
        }

        //**************************************************************
        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            DialogResult = false;
        }

        //**************************************************************
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        //**************************************************************
        {
            // e.Cancel is left untouched, so the close always goes ahead once the data object's
            // Closing call returns.
            _myData.Closing();
        }

        //**************************************************************
        private void Window_Loaded(object sender, RoutedEventArgs e)
        //**************************************************************
        {
            // Starting the scan here rather than in the constructor means it begins only after the
            // window has loaded.
            _myData.StartScan();
        }

        #endregion
    }
}
