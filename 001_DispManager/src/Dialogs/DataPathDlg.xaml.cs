/*
 * Hosts a modal dialog whose state is a DataPathData object, created once in the constructor and
 * exposed through Data, so the caller reads the user's entries after the dialog closes. The OK and
 * Cancel handlers only set DialogResult, which ends a ShowDialog call with true or false, and both
 * commands can execute at all times.
 */
using System.Windows;
using System.Windows.Input;


namespace DispManager.Dialogs
{
	/// <summary>
	/// Interaction logic for DataPathDlg.xaml
	/// </summary>
    public partial class DataPathDlg : Window
    {
        /// <summary>
        /// Created in the constructor and never replaced, so Data and the DataContext always refer
        /// to the same object.
        /// </summary>
        private DispManager.Dialogs.Data.DataPathData _data;

        /// <summary>
        /// A constant true here; the scanner dialog returns false for the same property.
        /// </summary>
        public bool EnableCancelBtn
        {
            get { return true; }
        }


        #region constructor

        //**************************************************************
        public DataPathDlg()
        //**************************************************************
        {
            InitializeComponent();

            // The DataContext is set to this instance so the window's bindings resolve against the
            // same object that Data hands back.
            _data = new DispManager.Dialogs.Data.DataPathData();
            DataContext = _data;
        }
        #endregion


        #region public members

        public DispManager.Dialogs.Data.DataPathData Data
        {
            get { return _data; }
        }

        #endregion


        #region private members

        //**************************************************************
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        //**************************************************************
        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        //**************************************************************
        {
            this.DialogResult = false;
        }

        //**************************************************************
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        //**************************************************************
        {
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
