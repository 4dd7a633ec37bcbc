/*
 * Opens the registered-displays dialog when the RegisteredDisplays command is executed and saves
 * the registration data only if the dialog is closed with a true result. It also passes on the
 * dialog's NewDisplay notifications through this object's own NewDisplay event. AddCommandBindings
 * has to be called on an element in the command's routing path before this handler can receive the
 * command. A NewDisplay subscriber has to be attached before the dialog raises that event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using DispManager.Commands;
using DispManager.Dialogs;
using DispManager.Components.Storage;


namespace DispManager.CmdHandler {
  /// <summary>
  /// Handles command associated to RegisteredDisplaysDlg.
  /// </summary>
  class RegisteredDisplayCmdHandler {

    private CommandBinding _regDispCmdBinding;


    public RegisteredDisplayCmdHandler() {
      // A single binding is built here and reused, so every element passed to AddCommandBindings
      // shares the same Executed and CanExecute handlers.
      _regDispCmdBinding = new CommandBinding(DispManagerCommands.RegisteredDisplays, new ExecutedRoutedEventHandler(HandleRegDispExecuted), new CanExecuteRoutedEventHandler(HandleRegDispCanExecute));
    }


    /// <summary>
    /// Add binding of commands to handler methods.
    /// </summary>
    /// <param name="cmdBindingElement">Element where commands could be raised.</param>
    public void AddCommandBindings(UIElement cmdBindingElement) {
      if (cmdBindingElement == null) {
        throw new ArgumentNullException("cmdBindingElement");
      }

      cmdBindingElement.CommandBindings.Add(_regDispCmdBinding);
    }


    //--------------------------------------------------------------------------------------
    // Provides if executed or not.
    //--------------------------------------------------------------------------------------
    private void HandleRegDispCanExecute(object sender, CanExecuteRoutedEventArgs e) {
      // The command is always allowed, so any button or menu item bound to it stays enabled
      // wherever this binding can be reached.
      e.CanExecute = true;
    }

    //--------------------------------------------------------------------------------------
    // Handles execution of the command.
    //--------------------------------------------------------------------------------------
    private void HandleRegDispExecuted(object sender, ExecutedRoutedEventArgs e) {      
      // Load registered displays
      RegisteredDisplayLoader loader = new RegisteredDisplayLoader();

      // Open dialog
      RegisteredDisplaysDlg dlg = new RegisteredDisplaysDlg();
      // Setting the owner together with CenterOwner places the modal dialog over the main window.
      dlg.Owner = Application.Current.MainWindow;
      dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      // The loader that supplied this data is the one whose StoreRegistration runs below.
      dlg.RegisteredDisplays = loader.RegisteredDisplays;
      dlg.NewDisplay += new EventHandler<NewDisplayEventArgs>(HandleNewDisplay);
      // ShowDialog blocks until the dialog closes, and returns true, false or null.
      bool? result = dlg.ShowDialog();
      
      // If closed with 'OK' then store changes.
      if (result.GetValueOrDefault() && result.HasValue) {
        // Changes are stored only on a true result; false and null skip the save.
        loader.StoreRegistration();
      }
    }


    private void HandleNewDisplay(object sender, NewDisplayEventArgs e) {
      OnNewDisplay(sender, e);
    }


    //-----------------------------------------------------------------------------------
    // Raises the NewDisplay event.
    //-----------------------------------------------------------------------------------
    private void OnNewDisplay(object sender, NewDisplayEventArgs e) {
      // Notify new display to interface
      EventHandler<NewDisplayEventArgs> ceh = this.NewDisplayEvent;
      if (ceh == null) {
        // If no one has subscribed, the exception is raised inside the dialog's NewDisplay call.
        throw new InvalidOperationException("NewDisplay Event must have a listener");
      }
      ceh(sender, e);
    }


    //------------------------------------------------------------------------------------
    public event EventHandler<NewDisplayEventArgs> NewDisplay {
      add { NewDisplayEvent += value; }
      remove { NewDisplayEvent -= value; }
    }


    //-----------------------------------------------------------------------------------
    private EventHandler<NewDisplayEventArgs> NewDisplayEvent;
  }
}
