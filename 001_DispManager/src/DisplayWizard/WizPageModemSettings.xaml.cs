using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Data;

using DispManager.Components.Helper;
using DispManager.DisplayWizard.Data;
using DispManager.WizardBase;

namespace DispManager.DisplayWizard
{
    /// <summary> 
    /// Interaction logic for WizPageModemSettings.xaml 
    /// </summary>
    public partial class WizPageModemSettings : WizPageBase
    {
        /// <summary>
        /// Shared with the other display wizard pages; this page writes ModemPort and CallNumber.
        /// </summary>
        private readonly DispWizardData _wizardData;
        private readonly ModemSettingsData _data = new ModemSettingsData();
        private bool _comPortAvailable = true;

        /// <summary>
        /// Creates a new instance of WizPageModemSettings with a reference to wizard data.
        /// </summary>
        /// <param name="wizardData">The display wizard data</param>
        public WizPageModemSettings(DispWizardData wizardData) : base()
        {
            // Required to initialise variables 
            InitializeComponent();

            _wizardData = wizardData;
            this.DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }


        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Ports are enumerated again on every show, so a device plugged in meanwhile is
                // listed.
                string[] ports = SerialPort.GetPortNames();
                // Sorted with the project comparer instead of plain string order.
                Array.Sort(ports, new ComPortComparer());
                _data.ModemPorts = ports;
                // The default view is the one the ComboBox follows through
                // IsSynchronizedWithCurrentItem, so moving its current item changes the selection.
                ICollectionView view = CollectionViewSource.GetDefaultView(_data.ModemPorts);
                // If the saved port is no longer present, the view keeps its current position.
                view.MoveCurrentTo(_wizardData.ModemPort);
                // With no port found, DoNext refuses to continue.
                _comPortAvailable = (ports.Length != 0);
            }
        }

        /// <summary>
        /// Is called before UserControl is shown, override to do initialisation stuff
        /// </summary>
        public override void DoBeforeShow()
        {
        }

        /// <summary>
        /// Is called before next page is shown.
        /// </summary>
        /// <returns>True if it is allowed to show next page</returns>
        public override bool DoNext()
        {
            if (!_comPortAvailable)
            {
                string msg = _res.GetString("msgErrNoComPortAvailable");
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Going forward is only possible when at least one port exists.
            return _comPortAvailable;
        }

        /// <summary>
        /// Is called before previous page is shown.
        /// </summary>
        /// <returns>True if it is allowed to show next page</returns>
        public override bool DoPrev()
        {
            return base.DoPrev();
        }

        /// <summary>
        /// Writes data of this WizPage to the wizard data.
        /// </summary>
        public override void UpdateWizardData()
        {
            // The same default view as the ComboBox, so CurrentItem is the selected port. It is
            // null if nothing is selected.
            ICollectionView view = CollectionViewSource.GetDefaultView(_data.ModemPorts);
            _wizardData.ModemPort = view.CurrentItem as string;
            _wizardData.CallNumber = _data.CallNumber;
        }

        private static System.Resources.ResourceManager _res =
            new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.DispWizard.WizPageModemSettingsRes"
            , typeof(App).Assembly);
    }
}
