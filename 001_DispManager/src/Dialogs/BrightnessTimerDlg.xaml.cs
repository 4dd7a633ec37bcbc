/*
 * Dialog that edits one brightness timer entry through a BrightnessTimerData bound as DataContext.
 * SetTimerItem copies an item's values in, the bindings edit them, and GetTimerItem builds a new
 * item from the edited state. OK and Cancel set DialogResult, which closes the window when it was
 * opened with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Dialogs.Data;
using DispManager.Components.DisplayBrightnessTimer;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for BrightnessTimerDlg.xaml
    /// </summary>
    public partial class BrightnessTimerDlg : Window
    {
        public bool EnableCancelBtn
        {
            // for popup command handling
            get { return true; }
        }

        public BrightnessTimerDlg()
        {
            InitializeComponent();
            // The brightness range 0 to 1 is fixed here for the bound controls.
            _myData = new BrightnessTimerData();
            _myData.MinBrightness = 0;
            _myData.MaxBrightness = 1;
            this.DataContext = _myData;
        }

        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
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

        #region public methods
        public void SetTimerItem(BrightnessTimerItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("BrightnessTimerItem");
            }

            _myData.Enabled = item.Enabled;
            _myData.Brightness1 = item.LightedBrightness;
            _myData.Brightness2 = item.DimmedBrightness;
            _myData.Time1 = item.LightedTime;
            _myData.Time2 = item.DimmedTime;
        }

        public BrightnessTimerItem GetTimerItem()
        {
            // Time2 and Brightness2 hold the dimmed values and Time1 and Brightness1 the lighted
            // ones, as SetTimerItem fills them; they are passed in that order.
            BrightnessTimerItem item = new BrightnessTimerItem(
                _myData.Time2,
                _myData.Time1,
                _myData.Brightness2,
                _myData.Brightness1,
                _myData.Enabled);

            return item;
        }
        #endregion

        #region members
        BrightnessTimerData _myData;
        #endregion
    }
}
