/*
 * Dialog that shows a collection of registered displays and lets the user add or remove entries.
 * Adding opens a file picker, loads display info from the chosen file, and raises NewDisplay so a
 * listener can accept or reject it. An entry is appended only when the listener sets
 * NewDisplayAdded. RegisteredDisplays must be assigned before either button is used, because both
 * handlers take the default collection view of that field. The Ok and Cancel commands close the
 * dialog through DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using DispManager.ViewModel;
using DispManager.Displays;
using DispManager.Components.Storage;
using DispManager.Components;
using Microsoft.Win32;
using DispManager.Components.Helper;
using DispManager.Commands;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for RegisteredDisplaysDlg.xaml
    /// </summary>
    public partial class RegisteredDisplaysDlg : Window
    {
        #region Members
        /// <summary>
        /// Backing collection that is also the data context; it stays null until RegisteredDisplays
        /// is set, and the button handlers use it without a null check.
        /// </summary>
        private RegisteredDispCollection _registeredDisplays;
        #endregion // Members

        #region Props
        /// <summary>
        /// Always returns true, so anything bound to it keeps the cancel button enabled.
        /// </summary>
        public bool EnableCancelBtn
        {
            get
            {
                return true;
            }
        }
        
        public RegisteredDispCollection RegisteredDisplays
        {
            get
            {
                return _registeredDisplays;
            }
            set
            {
                _registeredDisplays = value;
                // Makes the collection the binding source, so the XAML bindings resolve against
                // its items and view directly.
                DataContext = _registeredDisplays;
                // reset current idx to nothing (sorted list, no idx valid)
                ICollectionView collView = CollectionViewSource.GetDefaultView(_registeredDisplays);
                collView.MoveCurrentTo(null);
            }
        } 
        #endregion // Props
        #region Events
        /// <summary>
        /// Raised by the add handler after a display file has loaded. A listener is required,
        /// because OnNewDisplay throws when none is attached. The listener reports acceptance
        /// through NewDisplayAdded.
        /// </summary>
        public event EventHandler<NewDisplayEventArgs> NewDisplay;
        #endregion // Events

        #region Ctor
        public RegisteredDisplaysDlg()
        {
            InitializeComponent();
        }
        #endregion // Ctor

        #region Event Handler
        #region btnAdd_Click
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Clears the current item before the picker opens, so no earlier selection stays
            // current after a new entry is appended.
            ICollectionView collView = CollectionViewSource.GetDefaultView(_registeredDisplays);
            collView.MoveCurrentTo(null);

            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = PelmetoFiles.DisplayFilter;
            // ShowDialog returns a nullable bool; only an explicit true (a file chosen and
            // confirmed) continues, while false or null does nothing.
            if (openFileDlg.ShowDialog() == true)
            {
                DisplayInfo dispInfo;
                // When loading fails, the handler ends without raising NewDisplay and without
                // adding anything.
                if (DocumentLoader.LoadDisplayInfo(openFileDlg.FileName, out dispInfo))
                {
                    NewDisplayEventArgs newDispEventArgs = new NewDisplayEventArgs(dispInfo);
                    OnNewDisplay(newDispEventArgs);

                    // A listener that leaves NewDisplayAdded false rejects the display, and no
                    // entry is created for it.
                    if (newDispEventArgs.NewDisplayAdded == false)
                        return;
                    RegisteredDisplay regDisplay = new RegisteredDisplay();

                    regDisplay.Name = dispInfo.Name;
                    regDisplay.Path = dispInfo.FullFileName;
                    regDisplay.DispImg = Tools.GetDispImagePath(dispInfo);

                    _registeredDisplays.Add(regDisplay);
                }
            }
        }
        #endregion // btnAdd_Click

        #region btnRemove_Click
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            ICollectionView collView = CollectionViewSource.GetDefaultView(_registeredDisplays);

            // With nothing selected there is nothing to remove.
            if (collView.CurrentItem == null)
                return;

            // A current item of another type is not removed, but the selection is still cleared
            // below.
            RegisteredDisplay regDisplay = collView.CurrentItem as RegisteredDisplay;
            if (regDisplay != null)
            {
                _registeredDisplays.Remove(regDisplay);
            }
            // Clears the current position after removal, so the view does not move the selection
            // to a neighbouring entry.
            collView.MoveCurrentTo(null);
        } 
        #endregion // btnRemove_Click
        #endregion // Event Handler

        #region Event Methods
        #region OnNewDisplay
        /// <summary>
        /// Copies the delegate to a local before the null test, so the test and the call use the
        /// same handler list.
        /// </summary>
        private void OnNewDisplay(NewDisplayEventArgs e)
        {
            EventHandler<NewDisplayEventArgs> handler = NewDisplay;
            if (handler == null)
                throw new InvalidOperationException("NewDisplay Event must have a listener");

            handler(this, e);
        } 
        #endregion // OnNewDisplay
        #endregion // Event Methods

        #region Command Handlers
        #region OkCommand
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
        #endregion //OkCommand
        #region Cancel Command
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same as Ok, except that ShowDialog returns false.
            this.DialogResult = false;
        } 
        #endregion // Cancel Command
        #endregion // Commands
    }
}
