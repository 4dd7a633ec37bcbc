/*
 * Connects the app's brightness-timer command to a modal editing dialog. The constructor builds
 * one CommandBinding around the supplied timer, and AddCommandBindings attaches it to a UI element
 * so the routed command reaches the handlers here. Executing the command opens the dialog filled
 * with the timer's current item. Accepting the dialog replaces that item and persists it through
 * storage; cancelling leaves both unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.Storage;
using DispManager.Dialogs;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// Represents the brightness timer command handler.
    /// </summary>
    class BrightnessTimerCmdHandler
    {
        private CommandBinding _brightnessTimerCmdBinding;
        private BrightnessTimer _brightnessTimer;

        /// <summary>
        /// Creates a new CommandHandler instance for the app.
        /// </summary>            
        public BrightnessTimerCmdHandler(BrightnessTimer brightnessTimer)
        {
            if (brightnessTimer == null)
            {
                throw new ArgumentNullException("brightnessTimer");
            }

            _brightnessTimer = brightnessTimer;
            // The binding is created once, so every element passed to AddCommandBindings shares
            // this same instance and the same timer.
            _brightnessTimerCmdBinding = new CommandBinding(DispManagerCommands.BrightnessTimer,
                                                        HandleBrightnessTimerExecuted,
                                                        HandleBrightnessTimerCanExecute);
        }

        /// <summary>
        /// Registers the brightness timer command with specified element.
        /// </summary>
        /// <param name="cmdBindingElement">Element that receives the command binding.</param>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }

            // Register the command handlers
            cmdBindingElement.CommandBindings.Add(_brightnessTimerCmdBinding);
        }

        private void HandleBrightnessTimerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, with no check on the timer's state.
            e.CanExecute = true;
        }

        private void HandleBrightnessTimerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            BrightnessTimerDlg timerDlg = new BrightnessTimerDlg();
            // CenterOwner needs an Owner to center on, so the owner is set before the startup
            // location.
            timerDlg.Owner = Application.Current.MainWindow;
            timerDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            timerDlg.SetTimerItem(_brightnessTimer.TimerItem);
            // ShowDialog returns a nullable bool, so only an explicit true applies the edit; false
            // or null discards it.
            if (timerDlg.ShowDialog() == true)
            {
                _brightnessTimer.TimerItem = timerDlg.GetTimerItem();

                // The timer's item is saved only after it has been assigned, so storage holds the
                // same item the timer now uses.
                var bls = new BrightnessTimerItemStorage();
                bls.Store(_brightnessTimer.TimerItem);
            }
        }

    }
}
