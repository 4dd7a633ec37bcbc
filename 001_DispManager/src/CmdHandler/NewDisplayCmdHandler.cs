/*
 * Connects the new-display, open-display and new-group commands to handlers that run a modal
 * dialog, turn its result into a DisplayInfo, save it where needed and raise NewDisplay. The
 * constructor builds the three command bindings. AddCommandBindings must be called to attach them
 * to an element before the commands reach these handlers. A NewDisplay subscriber must be attached
 * before any command finishes, because OnNewDisplay throws when none is present.
 */
namespace DispManager.CmdHandler
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Input;
    using AvalonDock;
    using DispManager.Commands;
    using DispManager.Components;
    using DispManager.Components.DispWizard;
    using DispManager.Components.GroupWizard;
    using DispManager.Components.Helper;
    using DispManager.Components.Storage;
    using DispManager.DisplayWizard;
    using DispManager.DisplayWizard.Data;
    using DispManager.Dialogs.GroupWizard;
    using DispManager.Dialogs.GroupWizard.Data;
    using Microsoft.Win32;
    
    
    internal class NewDisplayCmdHandler
    {
        
        private CommandBinding _newDisplayCmdBinding;
        
        private CommandBinding _openDisplayCmdBinding;
        
        private CommandBinding _newGroupCmdBinding;
        
        /// <summary>
        /// Not used for display creation; it is handed only to the group wizard's initializer when
        /// a new group is created.
        /// </summary>
        private DockingManager _dockManager;

        /// <summary>
        /// Raised with the DisplayInfo that was just created and saved, or just loaded from a file.
        /// </summary>
        public event EventHandler<NewDisplayEventArgs> NewDisplay;
        
        public NewDisplayCmdHandler(DockingManager dockManager)
        {
            if ((dockManager == null))
            {
                throw new System.ArgumentNullException("dockManager");
            }
            this._dockManager = dockManager;
            // Each binding names a command, its Executed handler and its CanExecute handler; these
            // instances are reused by every AddCommandBindings call.
            this._newDisplayCmdBinding = new CommandBinding(DispManagerCommands.NewDisplay, new ExecutedRoutedEventHandler(this.HandleNewDisplayExecuted), new CanExecuteRoutedEventHandler(this.HandleNewDisplayCanExecute));
            this._openDisplayCmdBinding = new CommandBinding(DispManagerCommands.OpenDisplay, new ExecutedRoutedEventHandler(this.HandleOpenDisplayExecuted), new CanExecuteRoutedEventHandler(this.HandleOpenDisplayCanExecute));
            this._newGroupCmdBinding = new CommandBinding(DispManagerCommands.NewGroup, new ExecutedRoutedEventHandler(this.HandleNewGroupExecuted), new CanExecuteRoutedEventHandler(this.HandleNewGroupCanExecute));
        }
        
        /// <summary>
        /// Adds the same three binding instances to the given element, so the commands route here
        /// from that element and its descendants.
        /// </summary>
        public void AddCommandBindings(System.Windows.UIElement cmdBindingElement)
        {
            if ((cmdBindingElement == null))
            {
                throw new System.ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(this._newDisplayCmdBinding);
            cmdBindingElement.CommandBindings.Add(this._openDisplayCmdBinding);
            cmdBindingElement.CommandBindings.Add(this._newGroupCmdBinding);
        }
        
        private void HandleNewDisplayCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All three commands are always enabled; none of the CanExecute handlers checks any
            // state.
            e.CanExecute = true;
        }
        
        private void HandleNewDisplayExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DispWizardDlg _dwd = new DispWizardDlg();
            _dwd.Initializer = new DispManager.Components.DispWizard.DefDispWizardInitializer();
            _dwd.Owner = System.Windows.Application.Current.MainWindow;
            _dwd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // ShowDialog returns bool?, and GetValueOrDefault turns null into false, so only an
            // explicit true result goes on to conversion.
            if ((_dwd.ShowDialog().GetValueOrDefault() == true))
            {
                DisplayInfo _dispInfo = this.CreateDisplayInfo(_dwd.Result);
                // If saving fails, the method returns without raising NewDisplay, so listeners
                // never see a display that was not written to its file.
                if ((DocumentLoader.StoreDisplayInfo(_dispInfo.FullFileName, _dispInfo) == false))
                {
                    return;
                }
                this.OnNewDisplay(_dispInfo);
            }
        }
        
        private void HandleOpenDisplayCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        private void HandleOpenDisplayExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog _openFileDlg = new OpenFileDialog();
            _openFileDlg.Filter = PelmetoFiles.DisplayFilter;
            // The && short-circuits, so LoadDisplayInfo runs only after a file was picked, and
            // NewDisplay is raised only when loading returns true.
            if (((_openFileDlg.ShowDialog() == true) 
                        && (DocumentLoader.LoadDisplayInfo(_openFileDlg.FileName, out DisplayInfo _dispInfo) == true)))
            {
                this.OnNewDisplay(_dispInfo);
            }
        }
        
        private void HandleNewGroupCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        private void HandleNewGroupExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GroupWizardDlg _gwd = new GroupWizardDlg();
            _gwd.Initializer = new DefGroupWizardInitializer(this._dockManager);
            _gwd.Owner = System.Windows.Application.Current.MainWindow;
            _gwd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            if ((_gwd.ShowDialog().GetValueOrDefault() == true))
            {
                DisplayInfoStorage _dispInfoStorage = new DisplayInfoStorage();
                List<DispManager.Dialogs.Data.BroadcastClientItem> _items = _gwd.Result.GroupClients;
                // Each group member's own display file is rewritten with the broadcast ids chosen
                // in the wizard before the group display itself is created and saved.
                foreach (var item in _items)
                {
                    // Clearing before AddRange replaces the stored id list rather than appending
                    // to it, so running the group wizard again does not pile up repeated ids.
                    item.DisplayInfo.GetBroadcastDispIds().Clear();
                    item.DisplayInfo.GetBroadcastDispIds().AddRange(item.BroadcastDispIDs);
                    _dispInfoStorage.Store(item.DisplayInfo.FullFileName, item.DisplayInfo);
                }
                DisplayInfo _dispInfo = this.CreateDisplayInfo(_gwd.Result);
                if ((DocumentLoader.StoreDisplayInfo(_dispInfo.FullFileName, _dispInfo) == false))
                {
                    return;
                }
                this.OnNewDisplay(_dispInfo);
            }
        }
        
        private void OnNewDisplay(DisplayInfo dispInfo)
        {
            // The delegate is copied to a local so the null check and the call use the same
            // subscriber list.
            EventHandler<NewDisplayEventArgs> _h = this.NewDisplay;
            if ((_h == null))
            {
                // Throws instead of doing nothing, so a result that nobody handles is not silently
                // lost after it has already been saved.
                throw new System.InvalidOperationException("NewDisplay Event must have a listener");
            }
            NewDisplayEventArgs _args = new NewDisplayEventArgs(dispInfo);
            _h(this, _args);
        }
        
        /// <summary>
        /// Overload used after the display wizard; the converter chooses how to build the
        /// DisplayInfo from the wizard's document type.
        /// </summary>
        private DisplayInfo CreateDisplayInfo(DispWizardData wizardData)
        {
            if ((wizardData == null))
            {
                throw new System.ArgumentNullException("wizardData");
            }
            DispWizardDataConverter _displayDataConverter = new DispWizardDataConverter();
            DisplayInfo _dispInfo = _displayDataConverter.Convert(wizardData);
            return _dispInfo;
        }
        
        /// <summary>
        /// Overload used after the group wizard; it is chosen at compile time because the argument
        /// is typed as GroupWizardData.
        /// </summary>
        private DisplayInfo CreateDisplayInfo(GroupWizardData wizardData)
        {
            if ((wizardData == null))
            {
                throw new System.ArgumentNullException("wizardData");
            }
            GroupWizardDataConverter _converter = new GroupWizardDataConverter();
            DisplayInfo _dispInfo = _converter.Convert(wizardData);
            return _dispInfo;
        }
    }
}
