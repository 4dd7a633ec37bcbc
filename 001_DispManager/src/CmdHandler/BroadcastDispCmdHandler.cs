/*
 * Connects the BroadcastDisplays command to a dialog that links broadcast clients to broadcast
 * displays among the documents open in the docking manager. The constructor builds the binding,
 * and AddCommandBindings attaches it to a UI element. Running the command fills the dialog from
 * the open documents. On confirmation, it writes each client's chosen display IDs back into that
 * client's DisplayInfo, rebuilds the client's broadcast set and saves the file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Components.Helper.AvalonDock;
using DispManager.Displays;
using DispManager.Displays.Interfaces;
using DispManager.Dialogs;
using DispManager.Dialogs.Data;
using DispManager.Components.Storage;

namespace DispManager.CmdHandler
{
    internal class BroadcastDispCmdHandler
    {
        /// <summary>
        /// Built once in the constructor, so every AddCommandBindings call adds this same binding
        /// instance.
        /// </summary>
        private CommandBinding _broadcastDispCmdBinding;
        private AvalonDock.DockingManager _dockManager;

        public BroadcastDispCmdHandler(AvalonDock.DockingManager dockManager)
        {
            if (dockManager == null)
                throw new ArgumentNullException("dockManager");
            // The null check means HandleBroadcastDisplaysExecuted can use the manager without
            // checking it again.
            _dockManager = dockManager;
            // Initialize Command bindings for this class
            _broadcastDispCmdBinding = new CommandBinding(
                DispManagerCommands.BroadcastDisplays,
                new ExecutedRoutedEventHandler(HandleBroadcastDisplaysExecuted),
                new CanExecuteRoutedEventHandler(HandleBroadcastDisplaysCanExecute));
        }

        /// <summary>
        /// Adds the command bindings.
        /// </summary>
        /// <param name="cmdBindingElement">The cmd binding element.</param>
        /// <exception cref="System.ArgumentNullException">cmdBindingElement</exception>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
                throw new ArgumentNullException("cmdBindingElement");
            cmdBindingElement.CommandBindings.Add(_broadcastDispCmdBinding);
        }

        #region Broadcast Displays-Bindings. -----------------------------------
        /// <summary>
        /// The command is always enabled, so the dialog opens even when no open document qualifies.
        /// </summary>
        private void HandleBroadcastDisplaysCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void HandleBroadcastDisplaysExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            BroadcastDisplaysDlg dlg = new BroadcastDisplaysDlg();
            // Configure the dialog to be displayed
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            List<DisplayDoc> docs = AvDockHelper.GetMyDocuments<DisplayDoc>(_dockManager);
            foreach (DisplayDoc doc in docs)
            {
                // The client test comes first and the display test is an else-if. A client whose
                // BroadcastEnabled is false is therefore skipped entirely, even if it also
                // implements IBroadcastDisplay.
                if (doc is IBroadcastClient)
                {
                    if ((doc as IBroadcastClient).BroadcastEnabled)
                        dlg.AddBroadcastClient(new BroadcastClientItem(doc.DisplayInfo, doc as IBroadcastClient));
                }
                else if (doc is IBroadcastDisplay)
                    dlg.AddBroadcastDisplay(new BroadcastDisplayItem(doc.DisplayInfo, doc as IBroadcastDisplay));
            }
            // ShowDialog returns bool?, so false and null both skip this block and leave every
            // document and file unchanged.
            if (dlg.ShowDialog() == true)
            {
                DisplayInfoStorage storageMgr = new DisplayInfoStorage();
                List<BroadcastClientItem> cols = dlg.GetBroadcastClients();
                foreach (BroadcastClientItem col in cols)
                {
                    // GetBroadcastDispIds returns the DisplayInfo's own list, creating it lazily,
                    // so clearing and refilling it changes the stored data in place. A client with
                    // no selection ends up with an empty list.
                    col.DisplayInfo.GetBroadcastDispIds().Clear();
                    col.DisplayInfo.GetBroadcastDispIds().AddRange(col.BroadcastDispIDs);
                    // This must run before the loop below offers the displays again; reordering
                    // the two would discard the newly added set.
                    col.BroadcastClient.ClearBroadcast();
                    // Every open broadcast display is offered to each client; AddBroadcast takes
                    // only those whose IDs were selected above.
                    foreach (DisplayDoc doc in docs)
                    {
                        IBroadcastDisplay displayDoc = doc as IBroadcastDisplay;
                        if (displayDoc != null)
                            col.BroadcastClient.AddBroadcast(displayDoc);
                    }
                    // Update DisplayInfo file
                    storageMgr.Store(col.DisplayInfo.FullFileName, col.DisplayInfo);
                }
            }
        }
        #endregion
    }
}
