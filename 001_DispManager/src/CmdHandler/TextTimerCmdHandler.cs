/*
 * Connects the TextTimer routed command to a dialog that edits the timer items of one shared
 * TextTimer. The constructor builds the CommandBinding, but the command only routes once
 * AddCommandBindings has attached that binding to an element. When the command runs, the dialog is
 * filled with the timer's current items and with the open display documents that use this timer in
 * online text mode. If the user confirms, the timer's item list is replaced with the dialog's
 * result and then written out through TextTimerItemStorage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Printing;
using DispManager.Displays;
using DispManager.Components.OnlineTextTimer;
using DispManager.Dialogs;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Commands;
using DispManager.Displays.Interfaces;
using DispManager.Components.Storage;

namespace DispManager.CmdHandler
{
    class TextTimerCmdHandler
    {
        /// <summary>
        /// Created once in the constructor, so every element passed to AddCommandBindings receives
        /// this same binding instance.
        /// </summary>
        private CommandBinding _textTimerCmdBinding;
        private TextTimer _textTimer;
        private AvalonDock.DockingManager _dockManager;

        public TextTimerCmdHandler(TextTimer textTimer, AvalonDock.DockingManager dockManager)
        {
            if (textTimer == null)
                throw new ArgumentNullException("textTimer");
            if (dockManager == null)
                throw new ArgumentNullException("dockManager");

            _textTimer = textTimer;
            _dockManager = dockManager;
            _textTimerCmdBinding = new CommandBinding(DispManagerCommands.TextTimer, HandleTextTimerExecuted, HandleTextTimerCanExecute);
        }

        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
                throw new ArgumentNullException("cmdBindingElement");

            cmdBindingElement.CommandBindings.Add(_textTimerCmdBinding);
        }

        private void HandleTextTimerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, whatever state the timer or the displays are in.
            e.CanExecute = true;
        }

        private void HandleTextTimerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TextTimerDlg dlg = new TextTimerDlg();
            // Setting the owner to the main window is what makes CenterOwner position the dialog
            // over it.
            dlg.Owner = App.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            foreach (TextTimerItem item in _textTimer.TimerItems)
            {
                dlg.AddTimerItem(item);
            }

            // Only docked documents of type DisplayDoc are considered as possible targets.
            List<DisplayDoc> displayDocs = AvDockHelper.GetMyDocuments<DisplayDoc>(_dockManager);

            foreach (DisplayDoc doc in displayDocs)
            {
                ITextTimerTarget target = doc as ITextTimerTarget;
                // Only displays bound to this exact timer instance (reference comparison) and in
                // online text mode are offered. Others are skipped silently.
                if (target != null  &&  target.TextTimer == _textTimer)
                {
                    if (doc.DisplayInfo.ViewInfo.TextMode == TextMode.onlineText)
                    {
                        dlg.AddDisplay(doc.DisplayInfo);
                    }
                }
            }

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation;
            // false or null leaves the timer untouched and stores nothing.
            if (dlg.ShowDialog() == true)
            {
                // The whole list is replaced, not merged, and is saved only after the assignment,
                // so the stored list is exactly the list the timer now holds.
                _textTimer.TimerItems = dlg.GetTimerItems();
                TextTimerItemStorage textTimerStorage = new TextTimerItemStorage();
                textTimerStorage.Store(_textTimer.TimerItems);
            }
        }
    }
}
