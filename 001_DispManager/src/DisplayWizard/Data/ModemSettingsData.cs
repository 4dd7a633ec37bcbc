using DispManager.WizardBase;

namespace DispManager.DisplayWizard.Data
{
    /// <summary>
    /// Binding source for the modem page. Each setter raises change notification only when the
    /// value actually changes.
    /// </summary>
    class ModemSettingsData : WizardDataBase
    {
        // The ModemPorts is an array of com ports
        private string[] _modemPorts;

        // Phone number of the modem
        private string _callNumber;

        /// <summary>
        /// Creates a new instance of ModemSettingsData 
        /// </summary>
        public ModemSettingsData()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the com ports the modem can be connected to.
        /// </summary>
        public string[] ModemPorts 
        {
            get
            {
                return _modemPorts;
            }
            set
            {
                // This is a reference comparison, so assigning a newly created array always
                // notifies, even if its contents are equal.
                if (value == _modemPorts) return;
                _modemPorts = value;
                RaisePropertyChanged("ModemPorts");
            }
        }

        /// <summary>
        /// Gets or sets phone number of the modem for calling out.
        /// </summary>
        public string CallNumber 
        {
            get
            {
                return _callNumber;
            }
            set
            {
                // String equality here, so assigning an equal text does not raise a notification.
                if (value == _callNumber) return;
                _callNumber = value;
                RaisePropertyChanged("CallNumber");
            }
        }
    }
}
