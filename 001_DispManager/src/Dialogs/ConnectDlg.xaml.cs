/*
 * Holds a settable Message string for a window whose Closing handler does nothing, so closing is
 * never cancelled here.
 */
using System.ComponentModel;
using System.Windows;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for ConnectDlg.xaml
    /// </summary>
    public partial class ConnectDlg : Window
    {
        #region Properties

        public string Message { get; set; }

        #endregion Properties

        #region ctor

        public ConnectDlg()
        {
            InitializeComponent();
        }

        #endregion ctor

        #region Handlers

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        #endregion Handlers
    }
}
