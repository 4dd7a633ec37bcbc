using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Components;
using DispManager.Dialogs;
using DispManager.Dialogs.Data.DisplayProperties;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager.CmdHandler.Display
{
    /// <summary>
    /// Edits the properties of the current display (brightness, paging interval, connection),
    /// stores them in its display file and reconnects the display with them if it was connected.
    /// </summary>
    internal class DispPropertiesCmdHandler
    {
        private CommandBinding _dispPropertiesCmdBinding;

        public DispPropertiesCmdHandler()
        {
            _dispPropertiesCmdBinding = new CommandBinding(DispManagerCommands.DispProperties,
                                                           HandleDispPropertiesExecuted,
                                                           HandleDispPropertiesCanExecute);
        }

        public event EventHandler DispPropertiesChanged;

        public DisplayDoc Display { get; set; }

        public IComDocument ComDocument { get; set; }

        public ISXEditDisplay SXEditDisplay { get; set; }

        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_dispPropertiesCmdBinding);
        }

        private void HandleDispPropertiesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Display != null;
        }

        private void HandleDispPropertiesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DisplayPropertiesDataConverter converter = new DisplayPropertiesDataConverter();
            DisplayPropertiesData data = converter.ToDisplayProperties(Display.DisplayInfo);

            DisplayPropertiesDlg dlg = new DisplayPropertiesDlg();
            dlg.Title = dlg.Title + " '" + Display.DocName + "'";
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The dialog reads its data from the DataContext when it loads.
            dlg.DataContext = data;
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            converter.ToDisplayInfo(data, Display.DisplayInfo);
            DocumentLoader.StoreDisplayInfo(Display.DisplayInfo.FullFileName, Display.DisplayInfo);

            if (SXEditDisplay != null)
            {
                SXEditDisplay.SetPagingInterval(data.DispTabData.PagingInterval);
            }
            // The new connection settings and the brightness (sent when a connection is set up)
            // take effect with a new connection; only a display that was connected is connected again.
            if (ComDocument != null)
            {
                bool connected = ComDocument.Connected;
                ComDocument.Disconnect(true);
                ComDocument.InitConnection();
                if (connected)
                    ComDocument.Connect();
            }
            OnDispPropertiesChanged();
        }

        protected virtual void OnDispPropertiesChanged()
        {
            if (DispPropertiesChanged != null)
            {
                DispPropertiesChanged(this, EventArgs.Empty);
            }
        }
    }
}
