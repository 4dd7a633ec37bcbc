using DispManager.DisplayWizard.Data;
using DispManager.WizardBase;
using System.ComponentModel;
using System.IO.Ports;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DispManager.DisplayWizard
{
    /// <summary>
    /// Interaction logic for WizPageComSettings.xaml
    /// </summary>
    public partial class WizPageComSettings : WizPageBase
    {
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.DispWizard.WizPageComSettingsRes", typeof(App).Assembly);

        #region Fields

        private readonly ComSettingsData _data = new ComSettingsData();
        private readonly DispWizardData _wizardData;
        private bool _comPortAvailable = true;

        #endregion Fields

        #region ctor

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="WizPageComSettings"/> class.
        /// </summary>
        public WizPageComSettings(DispWizardData wizardData)
        {
            InitializeComponent();
            _wizardData = wizardData;
            DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }

        #endregion ctor

        #region Methods

        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                string[] portNames = SerialPort.GetPortNames();
                // Ports are sorted with ComPortComparer before being assigned, so the combo box
                // lists them in that order.
                System.Array.Sort(portNames, new Components.Helper.ComPortComparer());
                _data.ComPorts = portNames;
                // The combo boxes follow these default views through
                // IsSynchronizedWithCurrentItem, so moving the current item selects it. If the
                // stored port is no longer listed, no item is current.
                ICollectionView cvs = CollectionViewSource.GetDefaultView(_data.ComPorts);
                cvs.MoveCurrentTo(_wizardData.ComPort);
                cvs = CollectionViewSource.GetDefaultView(_data.BaudRates);
                cvs.MoveCurrentTo(_wizardData.Baudrate);
                // Kept so that DoNext can refuse to advance when no serial port was found.
                _comPortAvailable = portNames.Length != 0;
            }
        }

        /// <summary>
        /// Do action before the page shows.
        /// </summary>
        public override void DoBeforeShow()
        {
        }

        /// <summary>
        /// Do action when command "Next" is clicked.
        /// </summary>
        /// <returns>
        /// Whether the command "Next" can be executed.
        /// </returns>
        public override bool DoNext()
        {
            if (!_comPortAvailable)
            {
                MessageBox.Show(
                    _res.GetString("msgErrNoComPortAvailable"),
                    App.Resx.GetString("appName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            return _comPortAvailable;
        }

        /// <summary>
        /// Do action when command "Prev" is clicked.
        /// </summary>
        /// <returns>
        /// Whether the command "Prev" can be executed.
        /// </returns>
        public override bool DoPrev()
        {
            return base.DoPrev();
        }

        /// <summary>
        /// Update data in wizard.
        /// </summary>
        public override void UpdateWizardData()
        {
            ICollectionView cvs = CollectionViewSource.GetDefaultView(_data.BaudRates);
            // A baud rate must be current here, because a null CurrentItem cannot be cast to int.
            _wizardData.Baudrate = (int)cvs.CurrentItem;
            cvs = CollectionViewSource.GetDefaultView(_data.ComPorts);
            // Stores null when no port is current.
            _wizardData.ComPort = cvs.CurrentItem as string;
        }
        #endregion Methods
    }
}
