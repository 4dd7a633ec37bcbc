using System;
using System.ComponentModel;
using System.Windows;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Progress of a data transfer, shown modally by ViewComChannelClient. Abort (button or closing
    /// the window) asks for the transfer to stop; the window closes through CloseDlg when the
    /// transfer has finished.
    /// </summary>
    public partial class TxDataDlg : Window
    {
        private bool _closeRequested;

        public TxDataDlg()
        {
            InitializeComponent();
        }

        public event EventHandler<EventArgs> Abort;

        /// <summary>
        /// Bytes of the whole transfer; -1 when no progress is available.
        /// </summary>
        public int ProgressMax
        {
            get { return (int)progressBar.Maximum; }
            set
            {
                progressBar.IsIndeterminate = value < 0;
                progressBar.Maximum = Math.Max(value, 0);
            }
        }

        /// <summary>
        /// Bytes transferred so far.
        /// </summary>
        public int ProgressVal
        {
            get { return (int)progressBar.Value; }
            set { progressBar.Value = value; }
        }

        public string Description
        {
            get { return descriptionText.Text; }
            set { descriptionText.Text = value; }
        }

        /// <summary>
        /// Closes the dialog without raising Abort.
        /// </summary>
        public void CloseDlg()
        {
            _closeRequested = true;
            Close();
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            OnAbort();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_closeRequested)
            {
                e.Cancel = true;
                OnAbort();
            }
        }

        private void OnAbort()
        {
            EventHandler<EventArgs> handler = Abort;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
