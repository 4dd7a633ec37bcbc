using System;
using DispManager.Components.Storage;
using DispManager.ViewModel;

namespace DispManager
{
	/// <summary>
	/// Fills the status bar view model from the active display: its connection data and its zoom.
	/// </summary>
	internal class StatusBarUpdater
	{
		private readonly StatusBarVM _statusBarVM;

		public StatusBarUpdater(StatusBarVM statusBarVM)
		{
			if (statusBarVM == null)
				throw new ArgumentNullException("statusBarVM");
			_statusBarVM = statusBarVM;
		}

		/// <summary>
		/// Empties every field and disables the zoom, for when no display is active.
		/// </summary>
		public void Clear()
		{
			SetConnection("", "", "", "", "", "");
			_statusBarVM.Comment = "";
			_statusBarVM.ZoomEnabled = false;
		}

		/// <summary>
		/// Shows the address and the data of the display's own connection: port and baud rate
		/// (serial), plus the call number (modem), or IP address and port (TCP).
		/// </summary>
		public void Update(DisplayInfo dispInfo)
		{
			if (dispInfo == null)
				throw new ArgumentNullException("dispInfo");
			ComInfo com = dispInfo.ComInfo;
			string adr = com.AdrEnabled ? com.DeviceAdr.ToString("D" + com.AdrDigits) : "";
			switch (com.IOMode)
			{
				case IOMode.TCP:
					TcpComInfo[] tcp = dispInfo.GetTcpComInfo();
					if (tcp.Length == 0)
						SetConnection(adr, "", "", "", "", "");
					else
						SetConnection(adr, "", "", tcp[0].IpAdr, tcp[0].Port.ToString(), "");
					break;
				case IOMode.Serial:
					SetConnection(adr, dispInfo.SerialComInfo.Port, dispInfo.SerialComInfo.BaudRate.ToString(), "", "", "");
					break;
				case IOMode.Modem:
					ModemComInfo modem = dispInfo.ModemComInfo;
					SetConnection(adr, modem.Port, modem.BaudRate.ToString(), "", "", modem.CallNumber);
					break;
				default:
					SetConnection("", "", "", "", "", "");
					break;
			}
			_statusBarVM.Comment = dispInfo.Name;
		}

		/// <summary>
		/// Shows the document's zoom; the slider is enabled only for a zoomable document.
		/// </summary>
		public void Update(DocumentVM documentVM)
		{
			if (documentVM == null)
			{
				_statusBarVM.ZoomEnabled = false;
				return;
			}
			_statusBarVM.ZoomTickFrequency = documentVM.ZoomTickFrequency;
			_statusBarVM.ZoomDecPlace = documentVM.ZoomDecPlace;
			_statusBarVM.Zoom = documentVM.Zoom;
			_statusBarVM.ZoomEnabled = documentVM.Zoomable;
		}

		private void SetConnection(string adr, string comPort, string baudRate, string ipAdr, string tcpPort, string callNumber)
		{
			_statusBarVM.DeviceAdr = adr;
			_statusBarVM.ComPort = comPort;
			_statusBarVM.BaudRate = baudRate;
			_statusBarVM.IpAdr = ipAdr;
			_statusBarVM.TcpPort = tcpPort;
			_statusBarVM.CallNumber = callNumber;
		}
	}
}
