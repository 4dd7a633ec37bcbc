namespace DispManager.DisplayWizard.Data
{
	// This class handles data input from the DisplayWizard form.
	// The data class represents the wizard tab items. Data is stored
	// in standard parameter format.
	internal class CommunicationData : WizardBase.WizardDataBase
	{
		//=========================================================================
		//  Public members
		//=========================================================================

		// Constructor
		public CommunicationData()
		{
			// These are always true
			ModeTextEnabled = true;
			// ModeModemEnabled is not set here, so it starts as false.
			ModeTcpEnabled = true;
			ModeComEnabled = true;
		}

		// Online
		public bool ModeOnline
		{
			get
			{
				return _modeOnline;
			}
			set
			{
				// Each setter returns early for an unchanged value, so PropertyChanged is only
				// raised on a real change.
				if(value == _modeOnline)
				{
					return;
				}

				// Set value
				_modeOnline = value;

				// The name passed here must match the property name, or bound controls will not
				// refresh.
				RaisePropertyChanged("ModeOnline");
			}
		}

		// Fix
		public bool ModeFix
		{
			get
			{
				return _modeFix;
			}
			set
			{
				if(value == _modeFix)
				{
					return;
				}

				// Set value
				_modeFix = value;

				RaisePropertyChanged("ModeFix");
			}
		}

		// Tcp
		public bool ModeTcp
		{
			get
			{
				return _modeTcp;
			}
			set
			{
				if(value == _modeTcp)
				{
					return;
				}

				// Set value
				_modeTcp = value;

				RaisePropertyChanged("ModeTcp");
			}
		}

		// Com
		public bool ModeCom
		{
			get
			{
				return _modeCom;
			}
			set
			{
				if(value == _modeCom)
				{
					return;
				}

				// Set value
				_modeCom = value;

				RaisePropertyChanged("ModeCom");
			}
		}

		// Modem
		public bool ModeModem
		{
			get
			{
				return _modeModem;
			}
			set
			{
				if(value == _modeModem)
				{
					return;
				}

				// Set value
				_modeModem = value;

				RaisePropertyChanged("ModeModem");
			}
		}

		// Text is enable
		public bool ModeTextEnabled
		{
			get
			{
				return _modeTextEnabled;
			}
			set
			{
				if(value == _modeTextEnabled)
				{
					return;
				}

				// Set value
				_modeTextEnabled = value;

				RaisePropertyChanged("ModeTextEnabled");
			}
		}

		// Tcp is enableéd
		public bool ModeTcpEnabled
		{
			get
			{
				return _modeTcpEnabled;
			}
			set
			{
				if(value == _modeTcpEnabled)
				{
					return;
				}

				// Set value
				_modeTcpEnabled = value;

				RaisePropertyChanged("ModeTcpEnabled");
			}
		}

		// Com is enabled
		public bool ModeComEnabled
		{
			get
			{
				return _modeComEnabled;
			}
			set
			{
				if(value == _modeComEnabled)
				{
					return;
				}

				// Set value
				_modeComEnabled = value;

				RaisePropertyChanged("ModeComEnabled");
			}
		}

		// Modem is enabled
		public bool ModeModemEnabled
		{
			get
			{
				return _modeModemEnabled;
			}
			set
			{
				if(value == _modeModemEnabled)
				{
					return;
				}

				// Set value
				_modeModemEnabled = value;

				RaisePropertyChanged("ModeModemEnabled");
			}
		}

		//=========================================================================
		//  Member data
		//=========================================================================

		// Online
		private bool _modeOnline;

		// Fix
		private bool _modeFix;

		// Tcp
		private bool _modeTcp;

		// Com
		private bool _modeCom;

		// Modem
		private bool _modeModem;

		// Text is enabled
		private bool _modeTextEnabled;

		// TCP is enabled
		private bool _modeTcpEnabled;

		// COMMX is enabled
		private bool _modeComEnabled;

		// MODEMX is enabled
		private bool _modeModemEnabled;
	}
}
