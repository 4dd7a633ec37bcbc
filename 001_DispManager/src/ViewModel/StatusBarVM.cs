/*
 * Holds the status bar's values as bindable properties: device address, COM and TCP connection
 * details, call number, comment and zoom. Every setter except ZoomDecPlace ignores an unchanged
 * value and otherwise raises PropertyChanged under its own name. Zoom and ZoomDecPlace both
 * rebuild ZoomText, which only this class can set.
 */
namespace DispManager.ViewModel
{
	public class StatusBarVM : ViewModelBase
	{
		private string _devAdr;
		private string _comPort;
		private string _baudRate;
		private string _ipAdr;
		private string _tcpPort;
		private string _callNumber;
		private string _comment;
		private double _zoom;
		private bool _zoomEnabled;
		/// <summary>
		/// _zoom starts at 0 and _zoomText starts empty. Setting Zoom to 0 is ignored as unchanged,
		/// so ZoomText stays empty until Zoom gets another value or ZoomDecPlace is set.
		/// </summary>
		private double _zoomTickFrequency = 1.0d;
		private string _zoomText = "";
		private int _zoomDecPlace;

		public string DeviceAdr
		{
			get { return _devAdr; }
			set
			{
				if (value == _devAdr)
					return;

				_devAdr = value;
				RaisePropertyChanged("DeviceAdr");
			}
		}

		public string ComPort
		{
			get { return _comPort; }
			set
			{
				if (value == _comPort)
					return;

				_comPort = value;
				RaisePropertyChanged("ComPort");
			}
		}

		public string BaudRate
		{
			get { return _baudRate;}
			set
			{
				if (value == _baudRate)
					return;

				_baudRate = value;
				RaisePropertyChanged("BaudRate");
			}
		}

		public string IpAdr
		{
			get { return _ipAdr; }
			set
			{
				if (value == _ipAdr)
					return;

				_ipAdr = value;
				RaisePropertyChanged("IpAdr");
			}
		}

		public string TcpPort
		{
			get { return _tcpPort; }
			set
			{
				if (value == _tcpPort)
					return;

				_tcpPort = value;
				RaisePropertyChanged("TcpPort");
			}
		}

		public string CallNumber
		{
			get { return _callNumber; }
			set
			{
				if (value == _callNumber ) 
					return;

				_callNumber = value;
				RaisePropertyChanged("CallNumber");
			}
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				if (value == _comment)
					return;

				_comment = value;
				RaisePropertyChanged("Comment");
			}
		}

		public double Zoom
		{
			get { return _zoom; }
			set
			{
				// This is an exact double comparison, so any difference, however small, raises the
				// change and reformats ZoomText.
				if (value == _zoom)
					return;

				_zoom = value;
				RaisePropertyChanged("Zoom");
				// The call comes after _zoom is stored, because UpdateZoomText reads the Zoom
				// property.
				UpdateZoomText();
			}
		}

		public bool ZoomEnabled
		{
			get { return _zoomEnabled; }
			set
			{
				if (value == _zoomEnabled)
					return;

				_zoomEnabled = value;
				RaisePropertyChanged("ZoomEnabled");
			}
		}

		public double ZoomTickFrequency
		{
			get { return _zoomTickFrequency; }
			set
			{
				if (value == _zoomTickFrequency)
					return;

				_zoomTickFrequency = value;
				RaisePropertyChanged("ZoomTickFrequency");
			}
		}

		public string ZoomText
		{
			get { return _zoomText; }
			private set
			{
				if (value == _zoomText)
					return;

				_zoomText = value;
				RaisePropertyChanged("ZoomText");
			}
		}

		public int ZoomDecPlace
		{
			get { return _zoomDecPlace; }
			set
			{
				// There is no equality check and no notification for ZoomDecPlace itself. ZoomText
				// still notifies only when the formatted text actually differs.
				_zoomDecPlace = value;
				UpdateZoomText();
			}
		}

		private void UpdateZoomText()
		{
			// Doubled braces escape to literal braces, so a ZoomDecPlace of 2 builds "{0:F2}" and
			// a Zoom of 1.5 then formats as "1.50".
			string formatString = string.Format("{{0:F{0}}}", ZoomDecPlace);
			ZoomText = string.Format(formatString, Zoom);
		}
	}
}
