/*
 * Holds the serial settings offered by the wizard: a fixed set of six baud rates and a replaceable
 * list of COM port names, whose changes raise a "ComPorts" change notification so bound views
 * refresh.
 */
using DispManager.WizardBase;

namespace DispManager.DisplayWizard.Data
{
	internal class ComSettingsData : WizardDataBase
	{
		private readonly int[] _baudRates;
		private string[]       _comPorts;


		public ComSettingsData()
		{
			_baudRates = new[] {1200, 2400, 4800, 9600, 14400, 19200 };
		}



		public int[] BaudRates
		{
            get
            {
                return _baudRates;
            }
        }



        public string[] ComPorts {
			get { return _comPorts; }
            set {
                // Only the array reference is compared, so a new array with the same port names
                // still raises the notification.
                if (value == _comPorts) return;
                _comPorts = value;
                RaisePropertyChanged("ComPorts");
            }
        }
	}
}
