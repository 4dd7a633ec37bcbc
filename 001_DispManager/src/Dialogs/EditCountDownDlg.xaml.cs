/*
 * Hosts a modal dialog for an EditCountDownData object, which is created once in the constructor,
 * set as the DataContext and handed back through Data. The caller reads Data after ShowDialog
 * returns. The OK and Cancel handlers only set DialogResult to true or false, and both commands
 * can execute at all times, with no check of the data before OK.
 */
using System.Windows;
using System.Windows.Input;


namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for EditCountDownDlg.xaml
    /// </summary>
    public partial class EditCountDownDlg : Window
    {
        #region data

        /// <summary>
        /// One instance for the window's lifetime; Data returns this same object.
        /// </summary>
        private DispManager.Dialogs.Data.EditCountDownData _data;

        #endregion


        #region properties

        public bool EnableCancelBtn
        {
            get { return true; }
        }

        #endregion


        #region constructor
        //**************************************************************
        public EditCountDownDlg()
        //**************************************************************
        {
            InitializeComponent();

            _data = new DispManager.Dialogs.Data.EditCountDownData();
            DataContext = _data;
        }
        #endregion

        #region public members

        public DispManager.Dialogs.Data.EditCountDownData Data
        {
            get { return _data; }
        }

        #endregion


        #region private members

        //**************************************************************
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            DialogResult = true;
        }

        //**************************************************************
        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            // Closes a window shown with ShowDialog and makes that call return false; values
            // already edited in the data object stay as they are, so a caller has to check the
            // result before using Data.
            DialogResult = false;
        }

        //**************************************************************
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        //**************************************************************
        {
            // Nothing in the data is checked, so OK stays available even when fields are blank.
            e.CanExecute = true;
        }

        //**************************************************************
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        //**************************************************************
        {
            e.CanExecute = true;
        }

        #endregion
    }
}
