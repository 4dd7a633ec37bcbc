/*
 * Edits one file timer entry in a modal dialog. The caller fills the form with SetTimerItem, shows
 * the dialog and, when it returns true, reads the edited values back with GetTimerItem. Every
 * field reaches the form through a single FileTimerData object that serves as the binding source.
 * The OK and Cancel commands can always run, and each one closes the dialog by setting
 * DialogResult.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Components.DataFileTimer;
using DispManager.Dialogs.Data;
using Microsoft.Win32;

#endregion

namespace DispManager.Dialogs
{
    /// <summary>
    /// </summary>
    public partial class FileTimerDlg
    {
        /// <summary>
        /// </summary>
        private readonly FileTimerData _myData = new FileTimerData();

        /// <summary>
        /// </summary>
        public FileTimerDlg()
        {
            InitializeComponent();

            // The allowed interval runs from 1 second up to 60*60 = 3600 seconds, one hour.
            _myData.MinTimerIntervalSec = 1;
            _myData.MaxTimerIntervalSec = 60*60;


            // The XAML bindings use this object as their source, so edits made in the form and
            // values set in code both land in _myData.
            DataContext = _myData;
        }

        /// <summary>
        /// </summary>
        public bool EnableCancelBtn
        {
            get { return true; }
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // returns this value to the caller.
            DialogResult = true;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien(*.*)|*.*";
            dlg.FilterIndex = 0;

            bool? userClickedOK = dlg.ShowDialog();
            // ShowDialog returns null or false when the user cancels, so the path changes only
            // after a confirmed choice.
            if ((userClickedOK != null) && userClickedOK != false)
            {
                _myData.FilePath = dlg.FileName;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="item"></param>
        public void SetTimerItem(FileTimerItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _myData.FilePath = item.FilePath;
            // The cast drops any fractional seconds, so a period of 90.7 s shows as 90.
            _myData.TimerIntervalSec = (int) item.Period.TotalSeconds;
            _myData.TimerEnabled = item.Enabled;
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public FileTimerItem GetTimerItem()
        {
            // The result always gets an empty description, whatever item SetTimerItem was given.
            var result = new FileTimerItem
                             {
                                 FilePath = _myData.FilePath,
                                 Period = TimeSpan.FromSeconds(_myData.TimerIntervalSec),
                                 Enabled = _myData.TimerEnabled,
                                 Description = ""
                             };

            return result;
        }
    }
}
