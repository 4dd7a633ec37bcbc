/*
 * View model for the main window. It holds toolbar visibility and band placement, window size,
 * position and state, a status bar view model, and the dynamic Window menu. The constructor builds
 * routed-command bindings for the toolbar toggles and for document activation; the host attaches
 * them to an element with AddCommandBindings. SetCurrentDocument runs when the active document
 * changes: it swaps the per-document view models, rebinds the fixed Window menu entries to that
 * document's layout commands, checks the matching open-document entry and enables text commands by
 * the interfaces the document implements. Zoom changes in the status bar are forwarded to the
 * current DocumentVM.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.ObjectModel;
using AvalonDock;
using AvalonDock.Controls;
using AvalonDock.Layout;
using System.Resources;
using DispManager.Commands;
using DispManager.Displays;
using DispManager.ViewModel.EventArguments;
using System.Windows.Controls;
using DispManager.WizardBase.Command;
using DispManager.Components;
using System.Collections.Generic;
using DispManager.Components.Storage;
using DispManager.Displays.Interfaces;

namespace DispManager.ViewModel
{
    public class MainWndVM : ViewModelBase
    {
        #region Member
        #region TB
        #region Member
        /// <summary>
        /// All three toolbars start visible; the toggle command handlers below flip these flags.
        /// </summary>
        private bool _showFixTextTB = true;
        private bool _showFormatTB = true;
        private bool _showDefaultTB = true;

        /// <summary>
        /// Both start true, but SetCurrentDocument recomputes them from the interfaces the current
        /// document implements.
        /// </summary>
        private bool _textCmdsEnabled = true;
        private bool _fixTextCmdsEnabled = true;
        #endregion // Member

        #region Properties
        public bool ShowFixTextTB
        {
            get { return _showFixTextTB; }
            set
            {
                // Each setter in this class raises PropertyChanged only when the value actually
                // changes, so writing back the same value from a two-way binding triggers no
                // further notification.
                if (value != _showFixTextTB)
                {
                    _showFixTextTB = value;
                    RaisePropertyChanged("ShowFixTextTB");                    
                }
            }
        }

        public bool ShowFormatTB
        {
            get { return _showFormatTB; }
            set
            {
                if (value != _showFormatTB)
                {
                    _showFormatTB = value;
                    RaisePropertyChanged("ShowFormatTB");
                }
            }
        }

        public bool ShowDefaultTB
        {
            get { return _showDefaultTB; }
            set
            {
                if (value != _showDefaultTB)
                {
                    _showDefaultTB = value;
                    RaisePropertyChanged("ShowDefaultTB");
                }
            }
        }
        #endregion // Properties
        #endregion // TB

        #region TB Docking
        #region Member
        /// <summary>
        /// Initial placement: fix-text in band 1 at index 1, format in band 1 at index 0, and
        /// default in band 0 at index 0, since unset ints are 0.
        /// </summary>
        private int _fixTextTBBand = 1;
        private int _fixTextTBBandIndex = 1;
        private int _formatTBBand = 1;
        private int _formatTBBandIndex;
        private int _defaultTBBand;
        private int _defaultTBBandIndex;
        #endregion // Member

        #region Properties
        //
        // FixText ToolBand
        //
        public int FixTextTBBand
        {
            get { return _fixTextTBBand; }
            set
            {
                if (value != _fixTextTBBand)
                {
                    _fixTextTBBand = value;
                    RaisePropertyChanged("FixTextTBBand");
                }
            }
        }

        public int FixTextTBBandIndex
        {
            get { return _fixTextTBBandIndex; }
            set
            {
                if (value != _fixTextTBBandIndex)
                {
                    _fixTextTBBandIndex = value;
                    RaisePropertyChanged("FixTextTBBandIndex");
                }
            }
        }
        //
        // Format ToolBand
        //
        public int FormatTBBand
        {
            get { return _formatTBBand; }
            set
            {
                if (value != _formatTBBand)
                {
                    _formatTBBand = value;
                    RaisePropertyChanged("FormatTBBand");
                }
            }
        }

        public int FormatTBBandIndex
        {
            get { return _formatTBBandIndex; }
            set
            {
                if (value != _formatTBBandIndex)
                {
                    _formatTBBandIndex = value;
                    RaisePropertyChanged("FormatTBBandIndex");
                }
            }
        } 
        //
        // Default ToolBand
        //
        public int DefaultTBBand
        {
            get { return _defaultTBBand; }
            set
            {
                if (value != _defaultTBBand)
                {
                    _defaultTBBand = value;
                    RaisePropertyChanged("DefaultTBBand");
                }
            }
        }

        public int DefaultTBBandIndex
        {
            get { return _defaultTBBandIndex; }
            set
            {
                if (value != _defaultTBBandIndex)
                {
                    _defaultTBBandIndex = value;
                    RaisePropertyChanged("DefaultTBBandIndex");
                }
            }
        }
        #endregion // Properties
        #endregion // TB Docking

        #region WindowDimension
        #region Member
        /// <summary>
        /// Default geometry before any other values are assigned is 800 by 600 at (10, 10);
        /// _windowState starts as WindowState.Normal, the enum's zero value.
        /// </summary>
        private double _windowWidth = 800;
        private double _windowHeight = 600;
        private WindowState _windowState;
        private double _windowLeft = 10;
        private double _windowTop = 10;
        #endregion // Member

        #region Properties
        public double WindowWidth
        {
            get { return _windowWidth; }
            set
            {
                if (value != _windowWidth)
                {
                    _windowWidth = value;
                    RaisePropertyChanged("WindowWidth");
                }
            }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                if (value != _windowHeight)
                {
                    _windowHeight = value;
                    RaisePropertyChanged("WindowHeight");
                }
            }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set
            {
                if (value != _windowState)
                {
                    _windowState = value;
                    RaisePropertyChanged("WindowState");
                }
            }
        }

        public double WindowLeft
        {
            get { return _windowLeft; }
            set
            {
                if (value != _windowLeft)
                {
                    _windowLeft = value;
                    RaisePropertyChanged("WindowLeft");
                }
            }
        }

        public double WindowTop
        {
            get { return _windowTop; }
            set
            {
                if (value != _windowTop)
                {
                    _windowTop = value;
                    RaisePropertyChanged("WindowTop");
                }
            }
        } 
        #endregion
        #endregion // WindowDimension

        #region Window Menu
        #region Member
        /// <summary>
        /// Typed as object because the list mixes DynMenuItemVM entries with a Separator.
        /// </summary>
        private ObservableCollection<object> _windowMenuItems = new ObservableCollection<object>();
        /// <summary>
        /// The four fixed document entries, built once by CreateWindowBaseMenu;
        /// UpdateWindowBaseMenu only swaps their commands afterwards.
        /// </summary>
        private List<DynMenuItemVM> _windowBaseMenu = new List<DynMenuItemVM>();
        /// <summary>
        /// Placeholder whose CanExecute always returns false, so fixed entries show as disabled
        /// while no layout item is supplied.
        /// </summary>
        private RelayCommand _nothingCmd = new RelayCommand(() => { }, () => { return false; });
        #endregion // Member

        #region Properties
        /// <summary>
        /// Getter only; the same instance is cleared and refilled, so bindings keep receiving
        /// collection-change notifications.
        /// </summary>
        public ObservableCollection<object> WindowMenuItems
        {
            get { return _windowMenuItems; }
        }
        #endregion // Properties
        #endregion // Window Menu

        #region Misc
        #region Properties
        /// <summary>
        /// Follows XcBoard of the current DocMainWndVM and is set by that property's setter; it is
        /// false when there is none.
        /// </summary>
        public bool XcEnabled
        {
            get { return _xcEnabled; } 
            set
            {
                if (value != _xcEnabled)
                {
                    _xcEnabled = value;
                    RaisePropertyChanged("XcEnabled");
                }
            }
        }
        
        private DocMainWndVM _docMainWndVM;
        private DocumentVM _docVM;
        private bool _xcEnabled;
        /// <summary>
        /// Created once in the constructor; AddCommandBindings adds these same instances to an
        /// element.
        /// </summary>
        private CommandBinding _toggleFixTextTBCmdBinding;
        private CommandBinding _toggleFormatTBCmdBinding;
        private CommandBinding _toggleDefaultTBCmdBinding;

        private CommandBinding _activateDocumentCmdBinding;
        #endregion // Properties

        /// <summary>
        /// Created at field initialisation, so the constructor can subscribe to its
        /// PropertyChanged.
        /// </summary>
        private StatusBarVM _statusBarVM = new StatusBarVM();
        #endregion // Misc

        #endregion // Member

        public MainWndVM()
        {
            CloseToTrayIcon = false;
            RequestCloseToTrayIcon = true;

            //
            // Init Command bindings
            //
            _toggleFixTextTBCmdBinding = new CommandBinding(DispManagerCommands.ToggleFixTextTB,
                HandleToggleFixTextTBExecuted,
                HandleToggleFixTextTBCanExecute);
            _toggleFormatTBCmdBinding = new CommandBinding(DispManagerCommands.ToggleFormatTB,
                HandleToggleFormatTBExecuted,
                HandleToggleFormatTBCanExecute);
            _toggleDefaultTBCmdBinding = new CommandBinding(DispManagerCommands.ToggleDefaultTB,
                HandleToggleDefaultTBExecuted,
                HandleToggleDefaultTBCanExecute);

            _activateDocumentCmdBinding = new CommandBinding(DispManagerCommands.ActivateDocument,
                HandleActivateDocumentExecuted,
                HandleActivateDocumentCanExecute);

            // Lets status bar zoom changes reach the current document through
            // StatusBarVM_PropertyChanged.
            StatusBarVM.PropertyChanged += new PropertyChangedEventHandler(StatusBarVM_PropertyChanged);

            // Only fills _windowBaseMenu; WindowMenuItems stays empty until
            // UpdateWindowMenuOpenDocuments copies these entries in.
            CreateWindowBaseMenu();
        }

        public StatusBarVM StatusBarVM
        {
            get { return _statusBarVM; }
        }

        /// <summary>
        /// The element must lie on the routed-command path of the menus and toolbars, or the toggle
        /// and activate commands never reach these handlers.
        /// </summary>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
                throw new ArgumentNullException("cmdBindingElement");

            cmdBindingElement.CommandBindings.Add(_toggleFixTextTBCmdBinding);
            cmdBindingElement.CommandBindings.Add(_toggleFormatTBCmdBinding);
            cmdBindingElement.CommandBindings.Add(_toggleDefaultTBCmdBinding);

            cmdBindingElement.CommandBindings.Add(_activateDocumentCmdBinding);
        }

        /// <summary>
        /// curDoc is dereferenced at once, so it must not be null. curDocLayoutItem may be null, in
        /// which case the fixed menu entries fall back to _nothingCmd. The view models are assigned
        /// first, then the menu and command flags are updated.
        /// </summary>
        public void SetCurrentDocument(DispManagerDoc curDoc, LayoutItem curDocLayoutItem)
        {
            DocMainWndVM = curDoc.DocMainWindowVM;
            DocumentVM = curDoc.DocumentVM;

            UpdateWindowBaseMenu(curDocLayoutItem);
            // Only marks entries already in WindowMenuItems; if the open-documents list has not
            // been rebuilt to include curDoc, nothing is checked.
            SetCurrentDocumentWindowMenuItem(curDoc);
            EnableTextCmds(curDoc);
            EnableFixTextCmds(curDoc);
        }

        public DocMainWndVM DocMainWndVM
        {
            get { return _docMainWndVM; }
            set
            {
                if (value != _docMainWndVM)
                {
                    _docMainWndVM = value;
                    RaisePropertyChanged("DocMainWndVM");
                    // XcEnabled is read from XcBoard only when a different DocMainWndVM is
                    // assigned; this setter does not pick up later changes on the same instance.
                    if (_docMainWndVM != null)
                        XcEnabled = _docMainWndVM.XcBoard;
                    else
                        XcEnabled = false;
                }
            }
        }

        public DocumentVM DocumentVM
        {
            get { return _docVM; }
            set
            {
                if (value != _docVM)
                {
                    _docVM = value;
                    RaisePropertyChanged("DocumentVM");
                }
            }
        }

        public bool TextCmdsEnabled
        {
            get
            {
                return _textCmdsEnabled;
            }
            set
            {
                if (value != _textCmdsEnabled)
                {
                    _textCmdsEnabled = value;
                    RaisePropertyChanged("TextCmdsEnabled");
                }
            }
        }

        public bool FixTextCmdsEnabled
        {
            get
            {
                return _fixTextCmdsEnabled;
            }
            set
            {
                if (value != _fixTextCmdsEnabled)
                {
                    _fixTextCmdsEnabled = value;
                    RaisePropertyChanged("FixTextCmdsEnabled");
                }
            }
        }
        #region Window Events
        /// <summary>
        /// Always returns true, so a caller asking whether the window may close always gets yes.
        /// </summary>
        public bool Close()
        {
            return true;
        }

        #region Properties
        public bool CloseToTrayIcon { get; set; }
        public bool RequestCloseToTrayIcon { get; set; }
        #endregion // Properties
        #endregion // Window Events

        /// <summary>
        /// Rebuild order is the fixed entries, then a Separator, then one entry per document in
        /// list order. For example, two documents give 4 + 1 + 2 = 7 items, and an empty list still
        /// gives the four fixed entries plus a trailing separator. Every document entry starts
        /// unchecked; SetCurrentDocumentWindowMenuItem marks the active one afterwards.
        /// </summary>
        public void UpdateWindowMenuOpenDocuments(List<DispManagerDoc> documents)
        {
            if (documents == null)
                throw new ArgumentNullException("documents");

            _windowMenuItems.Clear();

            foreach (DynMenuItemVM windowMenu in _windowBaseMenu)
            {
                WindowMenuItems.Add(windowMenu);
            }
            WindowMenuItems.Add(new Separator());

            DynMenuItemVM dynMenuItemVM;
            foreach (DispManagerDoc doc in documents)
            {
                dynMenuItemVM = new DynMenuItemVM();

                dynMenuItemVM.Text = doc.DocName;
                // The entry carries its document as the command parameter;
                // HandleActivateDocumentExecuted reads it back from e.Parameter.
                dynMenuItemVM.Command = DispManagerCommands.ActivateDocument;
                dynMenuItemVM.CmdParameter = doc;
                dynMenuItemVM.IsCheckable = true;
                dynMenuItemVM.IsChecked = false;
                dynMenuItemVM.Id = "ActivateDocumentCmd";

                WindowMenuItems.Add(dynMenuItemVM);
            }
        }

        /// <summary>
        /// Only entries whose CmdParameter is a DispManagerDoc are touched; the Separator fails the
        /// cast and is skipped.
        /// </summary>
        public void SetCurrentDocumentWindowMenuItem(DispManagerDoc curDocument)
        {
            if (curDocument == null)
                throw new ArgumentNullException("curDocument");

            DynMenuItemVM dynMenuItemVM;
            DispManagerDoc cmdParameter;
            foreach (object obj in WindowMenuItems)
            {
                dynMenuItemVM = obj as DynMenuItemVM;
                if (dynMenuItemVM != null)
                {
                    cmdParameter = dynMenuItemVM.CmdParameter as DispManagerDoc;
                    if (cmdParameter != null)
                    {
                        // If curDocument occurs once in the list, exactly that entry ends checked;
                        // if it is absent, every document entry is unchecked.
                        dynMenuItemVM.IsChecked = (curDocument == cmdParameter);
                    }
                }
            }
        }

        #region Events
        public event EventHandler<ActivateDocEventArgs> ActivateDocument;
        #endregion // Events

        #region Command Handlers
        #region DispManagerCommands.ToggleFixTextTB
        private void HandleToggleFixTextTBCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleToggleFixTextTBExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Flipping the property goes through its setter, so the change notification updates
            // the bound toolbar.
            ShowFixTextTB = !ShowFixTextTB;
        }
        #endregion // DispManagerCommands.ToggleFixTextTB

        #region DispManagerCommands.ToggleFormatTB
        private void HandleToggleFormatTBCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleToggleFormatTBExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ShowFormatTB = !ShowFormatTB;
        }
        #endregion // DispManagerCommands.ToggleFormatTB

        #region DispManagerCommands.ToggleDefaultTB
        private void HandleToggleDefaultTBCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleToggleDefaultTBExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ShowDefaultTB = !ShowDefaultTB;
        } 
        #endregion // DispManagerCommands.ToggleDefaultTB

        #region DispManagerCommands.ActivateDocumentCmd
        private void HandleActivateDocumentCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// A parameter that is not a DispManagerDoc throws ArgumentException. ActivateDocument is
        /// raised before the check marks change, so if OnActivateDocument throws for want of a
        /// listener, the marks stay as they were.
        /// </summary>
        private void HandleActivateDocumentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DispManagerDoc itemObject = e.Parameter as DispManagerDoc;
            if (itemObject == null)
                throw new ArgumentException("Command Parameter invalid");

            OnActivateDocument(new ActivateDocEventArgs(itemObject));

            DynMenuItemVM dynMenuItemVM;
            DispManagerDoc cmdParameter;
            foreach (object obj in WindowMenuItems)
            {
                dynMenuItemVM = obj as DynMenuItemVM;
                if (dynMenuItemVM != null)
                {
                    cmdParameter = dynMenuItemVM.CmdParameter as DispManagerDoc;
                    if (cmdParameter != null)
                    {
                        if (cmdParameter == itemObject)
                            dynMenuItemVM.IsChecked = true;
                        else
                            dynMenuItemVM.IsChecked = false;
                    }
                }
            }
        }
        #endregion // DispManagerCommands.ActivateDocument
        #endregion // Command Handlers

        #region Methods
        /// <summary>
        /// Takes labels from AvalonDock's own string resources in the DockingManager assembly, so
        /// the texts match the docking library's document menu. Every entry starts on _nothingCmd
        /// until a layout item arrives. The Clear call makes a repeat call rebuild the list rather
        /// than append duplicates.
        /// </summary>
        private void CreateWindowBaseMenu()
        {
            ResourceManager resmngr = new ResourceManager("AvalonDock.Properties.Resources", typeof(DockingManager).Assembly);

            _windowBaseMenu.Clear();
            // %Avalon_String[Document_CloseAllButThis]%
            DynMenuItemVM dynMenuItemVM = new DynMenuItemVM()
            {
                Id = "CloseAllButThisCmd",
                Text = resmngr.GetString("Document_CloseAllButThis"),
                Command = _nothingCmd
            };
            _windowBaseMenu.Add(dynMenuItemVM);

            // %Avalon_String[Document_Close]%
            dynMenuItemVM = new DynMenuItemVM()
            {
                Id = "CloseThisCmd",
                Text = resmngr.GetString("Document_Close"),
                Command = _nothingCmd
            };
            _windowBaseMenu.Add(dynMenuItemVM);

            // %Avalon_String[Document_NewVerticalTabGroup]%
            dynMenuItemVM = new DynMenuItemVM()
            {
                Id = "NewVerticalTabGroupCmd",
                Text = resmngr.GetString("Document_NewVerticalTabGroup"),
                Command = _nothingCmd,
            };
            // Pack URI pointing into the theme assembly's resources for the menu icon.
            dynMenuItemVM.UriImagePath = "/DispManager.Themes.Aero;component/Images/VTabGroup.png";
            _windowBaseMenu.Add(dynMenuItemVM);

            // %Avalon_String[Document_NewHorizontalTabGroup]%
            dynMenuItemVM = new DynMenuItemVM()
            {
                Id = "NewHorizontalTabGroupCmd",
                Text = resmngr.GetString("Document_NewHorizontalTabGroup"),
                Command = _nothingCmd,
            };
            dynMenuItemVM.UriImagePath = "/DispManager.Themes.Aero;component/Images/HTabGroup.png";
            _windowBaseMenu.Add(dynMenuItemVM);
        }

        /// <summary>
        /// The Id strings must match those set in CreateWindowBaseMenu; an entry with any other Id
        /// keeps its current command. A null layoutItem puts all four entries back on _nothingCmd.
        /// </summary>
        private void UpdateWindowBaseMenu(LayoutItem layoutItem)
        {
            foreach (DynMenuItemVM menuItem in _windowBaseMenu)
            {
                if (menuItem.Id == "CloseAllButThisCmd")
                    menuItem.Command = (layoutItem != null) ? layoutItem.CloseAllButThisCommand : _nothingCmd;
                else if (menuItem.Id == "CloseThisCmd")
                    menuItem.Command = (layoutItem != null) ? layoutItem.CloseCommand : _nothingCmd;
                else if (menuItem.Id == "NewVerticalTabGroupCmd")
                    menuItem.Command = (layoutItem != null) ? layoutItem.NewVerticalTabGroupCommand : _nothingCmd;
                else if (menuItem.Id == "NewHorizontalTabGroupCmd")
                    menuItem.Command = (layoutItem != null) ? layoutItem.NewHorizontalTabGroupCommand : _nothingCmd;
            }
        }
        #endregion // Methods

        #region StatusBarVM_PropertyChanged
        /// <summary>
        /// Only "Zoom" is forwarded. A zoom change made while DocumentVM is null is dropped, and
        /// SetCurrentDocument does not push the status bar zoom later.
        /// </summary>
        private void StatusBarVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Zoom")
            {
                if (DocumentVM != null)
                    DocumentVM.Zoom = StatusBarVM.Zoom;
            }
        } 
        #endregion // StatusBarVM_PropertyChanged

        #region Events
        #region OnActivateDocument
        /// <summary>
        /// Requires non-null arguments and at least one subscriber; either missing case throws
        /// rather than being ignored.
        /// </summary>
        protected virtual void OnActivateDocument(ActivateDocEventArgs eventArgs)
        {
            if (eventArgs == null)
                throw new ArgumentNullException("eventArgs");

            // The local copy keeps the null test and the call on the same delegate.
            EventHandler<ActivateDocEventArgs> handler = ActivateDocument;
            if (handler == null)
                throw new InvalidOperationException("ActivateDocument event must have a listener");

            handler(this, eventArgs);
        }
        #endregion OnActivateDocument

        #endregion // Events

        #region EnableTextCmds
        private void EnableTextCmds(DispManagerDoc curDoc)
        {
            // Both interfaces are required. A document implementing ISXTextDisplay without
            // ISXEditDisplay gets false, and a null curDoc fails both checks.
            if ((curDoc is ISXEditDisplay) && (curDoc is ISXTextDisplay))
                TextCmdsEnabled = true;
            else
                TextCmdsEnabled = false;
        } 
        #endregion // EnableTextCmds

        #region EnableFixTextCmds
        private void EnableFixTextCmds(DispManagerDoc curDoc)
        {
            // Decided independently of the text commands, so a document implementing all three
            // interfaces enables both groups.
            if ((curDoc is ISXEditDisplay) && (curDoc is ISXFixTextDisplay))
                FixTextCmdsEnabled = true;
            else
                FixTextCmdsEnabled = false;
        }
        #endregion // EnableFixTextCmds
    }
}
