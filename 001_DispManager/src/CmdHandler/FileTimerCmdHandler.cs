/*
 * Edits one target's entry in the shared data file timer through a dialog, then saves every entry.
 * The command can run only while FileTimerTarget is set. On execute, the handler copies the
 * timer's item list and finds the target's item by its target ID. It shows that item, or a new
 * empty one, in the dialog. After OK it replaces or appends the item, assigns the whole list back
 * to the timer and writes all items to storage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Components.DataFileTimer;
using DispManager.Components.Storage;
using DispManager.Dialogs;
using DispManager.Displays.Interfaces;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// Edits the data file timer item of the current display and stores all timer items.
    /// </summary>
    internal class FileTimerCmdHandler
    {
        private CommandBinding _fileTimerCmdBinding;
        private FileTimer _fileTimer;

        public FileTimerCmdHandler(FileTimer fileTimer)
        {
            if (fileTimer == null)
            {
                throw new ArgumentNullException("fileTimer");
            }
            _fileTimer = fileTimer;
            _fileTimerCmdBinding = new CommandBinding(XCBoardCommands.FileTimer,
                                                      HandleFileTimerExecuted,
                                                      HandleFileTimerCanExecute);
        }

        /// <summary>
        /// Set by the owner. While it is null, HandleFileTimerCanExecute disables the command, so
        /// HandleFileTimerExecuted can read it without a null check.
        /// </summary>
        public IFileTimerTarget FileTimerTarget { get; set; }

        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_fileTimerCmdBinding);
        }

        private void HandleFileTimerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FileTimerTarget != null;
        }

        private void HandleFileTimerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string targetID = FileTimerTarget.TargetID;
            // A copy is edited and assigned as a whole, since the timer only locks the exchange
            // of its list.
            List<FileTimerItem> items = new List<FileTimerItem>(_fileTimer.TimerItems);
            // The result is -1 when the target has no item yet; the dialog then starts from a new
            // FileTimerItem, and the result is appended. Only the first matching item is used.
            int index = items.FindIndex(item => item.TargetID == targetID);

            FileTimerDlg dlg = new FileTimerDlg();
            dlg.Title = dlg.Title + " '" + targetID + "'";
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.SetTimerItem((index < 0) ? new FileTimerItem() : items[index]);
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            FileTimerItem newItem = dlg.GetTimerItem();
            // The target ID is set again after the dialog, so the item stays tied to this target
            // whatever the dialog returns.
            newItem.TargetID = targetID;
            if (index < 0)
            {
                items.Add(newItem);
            }
            else
            {
                items[index] = newItem;
            }
            // Assigning the list is the only step that changes the timer; cancelling above leaves
            // it untouched.
            _fileTimer.TimerItems = items;

            FileTimerItemStorage storage = new FileTimerItemStorage();
            // The whole list is stored, including the items of other targets.
            storage.Store(items);
        }
    }
}
