/*
 * A WPF dialog for building a list of timed text entries, each tying a text file to a time, a date
 * rule and one display. The window binds to a TextTimerData instance created in the constructor.
 * Callers fill it with AddDisplay and AddTimerItem before showing the dialog and read the result
 * back with GetTimerItems afterwards. Apply turns the current form values and the current display
 * in the sorted view into a new row, and Delete removes the current row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using Microsoft.Win32;
using System.Resources;
using System.Reflection;
using System.IO;
using DispManager.Dialogs.Data;
using DispManager.Components.Helper;
using DispManager.Components.Storage;
using DispManager.Components.OnlineTextTimer;

namespace DispManager.Dialogs {
    /// <summary>
    /// Interaction logic for TextTimerDlg.xaml
    /// </summary>
    public partial class TextTimerDlg : Window {
        /// <summary>
        /// Shared state, set as the DataContext; every handler and helper reads or writes it.
        /// </summary>
        private TextTimerData _myData;
        /// <summary>
        /// Localized strings for this dialog, loaded once from the application assembly; used for
        /// the missing-file message.
        /// </summary>
        private static ResourceManager _res =
          new ResourceManager("DispManager.Resources.LanguageResources.Local.TextTimerDlgRes",
          typeof(App).Assembly);

        /// <summary>
        /// Returns false in every state.
        /// </summary>
        public bool EnableCancelBtn {
            get { return false; }
        }

        #region constructors

        public TextTimerDlg() {
            InitializeComponent();
            _myData = new TextTimerData();
            DataContext = _myData;
            DateTime now = DateTime.Now;
            // Drops seconds and milliseconds so the time picker starts on a whole minute; 14:37:52
            // becomes 14:37:00 today.
            _myData.SelectedTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            _myData.SelectedDate = now;
        }
        #endregion

        #region event handling
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Set here because ActualWidth is only known after layout.
            itemsListView.Width = ActualWidth;
            ICollectionView dispView = CollectionViewSource.GetDefaultView(_myData.Displays);
            SortDescription nameSort =
              new SortDescription("Name",
                                  System.ComponentModel.ListSortDirection.Ascending);
            // Sorting the default view by Name makes CurrentItem, read by Apply, follow the order
            // the user sees.
            dispView.SortDescriptions.Add(nameSort);
            // Makes the first display by name the default selection.
            dispView.MoveCurrentToFirst();
        }

        // ok command handling
        private void HandleOkCommandCanExecute(object sender,
            CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
        private void HandleOkCommandExecuted(object sender,
            ExecutedRoutedEventArgs e) {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }

        // cancel command handling
        private void HandleCancelCommandCanExecute(object sender,
          CanExecuteRoutedEventArgs e) {
            // The cancel command is never enabled, so the handler below is not invoked through it.
            e.CanExecute = false;
        }

        private void HandleCancelCommandExecuted(object sender,
            ExecutedRoutedEventArgs e) {
            DialogResult = false;
        }

        private void btnBrowseFile_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = PelmetoFiles.OnlineTextFilter;
            bool? bValue = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true replaces the path, and a
            // cancelled browse keeps the old one.
            if (bValue == true) {
                _myData.TextFile = dlg.FileName;
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e) {
            // File.Exists is also false for a null or empty path, so an unset file gets the same
            // error.
            if (!File.Exists(_myData.TextFile)) {
                string msg = _res.GetString("msgErrTextFileNotExist");
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            ICollectionView dispView = CollectionViewSource.GetDefaultView(_myData.Displays);
            // The display current in the sorted view, which is the one selected in the list.
            TextTimerDisp selDisp = (TextTimerDisp)dispView.CurrentItem;
            DateOpt selOpt = GetDateOption();
            // Computed even when the option is not DayOfWeek; in that case it falls back to
            // Monday.
            DayOfWeek day = GetDayOfWeek();
            TextTimerItem item = new TextTimerItem(_myData.TextFile, _myData.SelectedTime,
              _myData.SelectedDate, selDisp.DispInfo, selOpt, day);
            // Reuses the selected display's image path instead of deriving it again.
            AddTimerItem(item, selDisp.ImagePath);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            ICollectionView view = CollectionViewSource.GetDefaultView(_myData.TimerItems);
            // The as-cast yields null when no row is current.
            TextTimerDlgItem item = view.CurrentItem as TextTimerDlgItem;
            _myData.TimerItems.Remove(item);
        }
        #endregion

        #region public helper methods

        /// <summary>
        /// Stores the display together with its image path, so the list can show it.
        /// </summary>
        public void AddDisplay(DisplayInfo dispInfo) {
            _myData.Displays.Add(
              new TextTimerDisp(dispInfo, Tools.GetDispImagePath(dispInfo)));
        }
        /// <summary>
        /// Public overload for preloading saved items; it derives the image path from the item's
        /// display.
        /// </summary>
        public void AddTimerItem(TextTimerItem item) {
            AddTimerItem(item, Tools.GetDispImagePath(item.DispInfo));
        }

        /// <summary>
        /// Converts each dialog row back into a TextTimerItem in list order; with no rows the list
        /// is empty.
        /// </summary>
        public List<TextTimerItem> GetTimerItems() {
            List<TextTimerItem> lst = new List<TextTimerItem>();
            foreach (TextTimerDlgItem item in _myData.TimerItems) {
                lst.Add(new TextTimerItem(item));
            }
            return lst;
        }
        #endregion

        #region private helper methods
        private void AddTimerItem(TextTimerItem item, String imgPath) {
            _myData.TimerItems.Add(new TextTimerDlgItem(item, imgPath));
        }

        /// <summary>
        /// Checks in a fixed order: Daily first, then Date, then any weekday.
        /// </summary>
        private DateOpt GetDateOption() {
            if (_myData.DateOptDaily)
                return DateOpt.Daily;

            if (_myData.DateOptDate)
                return DateOpt.Date;

            if (_myData.DateOptMonday || _myData.DateOptTuesday || _myData.DateOptWednesday ||
                _myData.DateOptThursday || _myData.DateOptFriday || _myData.DateOptSaturday || _myData.DateOptSunday)
                return DateOpt.DayOfWeek;

            // Not reached from the dialog: its data starts with Daily checked and the radio
            // buttons keep one option checked.
            throw new InvalidOperationException("DateOpt");
        }

        /// <summary>
        /// The first checked weekday wins, tested from Monday to Sunday; if none is checked, as
        /// when Daily or Date is chosen, the result is Monday.
        /// </summary>
        private DayOfWeek GetDayOfWeek() {
            if (_myData.DateOptMonday)
                return DayOfWeek.Monday;
            if (_myData.DateOptTuesday)
                return DayOfWeek.Tuesday;
            if (_myData.DateOptWednesday)
                return DayOfWeek.Wednesday;
            if (_myData.DateOptThursday)
                return DayOfWeek.Thursday;
            if (_myData.DateOptFriday)
                return DayOfWeek.Friday;
            if (_myData.DateOptSaturday)
                return DayOfWeek.Saturday;
            if (_myData.DateOptSunday)
                return DayOfWeek.Sunday;

            return DayOfWeek.Monday;
        }
        #endregion

    }
}
