using System;

namespace DispManager.Communication.Scanner
{
	/// <summary>
	/// Parsed die Antwort-Bytes auf einen Moxa-Anfrage
	/// nach dem Auffinden neuer Moxa TCP Server's.
	/// </summary>
	class MoxaResponseParser : IUdpResponseParser
	{
		#region Construction and Destruction
		public MoxaResponseParser()
		{
			_moxaResponse = new MoxaResponseEventArgs();
			_moxaResponse.IpAdr = "";
			_moxaResponse.MacAdr = "";
		}

		#endregion

		#region IUdpResponseParser Members
		public bool Parse(byte[] response)
		{
			if (response == null)
			{ throw new ArgumentNullException("response"); }

			// Antwort zurücksetzen, damit bei ungültiger Antwort keine alten Werte bleiben
			_moxaResponse = new MoxaResponseEventArgs();
			_moxaResponse.IpAdr = "";
			_moxaResponse.MacAdr = "";

			// Bytes 0 to 23 are read below, so shorter packets are rejected before any indexing.
			if (response.Length < 24)
			{ return false; }

			//Check if the first 8 byte of received data are identical with those defined as const value ResponeBytes
			//if not return false
			for (int i = 0; i < ResponseBytes.Length; ++i)
			{
				if (response[i] != ResponseBytes[i])
				{
					return false;
				}
			}

			//Check if the device type is identical with those defined as const DeviceType
			for (int i = 0; i < DeviceTypeBytes.Length; i++)
			{
				if (response[8 + i] != DeviceTypeBytes[i])
				{ return false; }
			}

			//IP Address
			for (int i = 20; i <= 23; i++)
			{
				_moxaResponse.IpAdr += response[i];

				if (i < 23)
				{ _moxaResponse.IpAdr += "."; }
			}

			//MAC Address
			for (int i = 14; i <= 19; i++)
			{
				// Bytes 14 to 19 become the MAC address, for example "00:90:e8:01:02:03".
				_moxaResponse.MacAdr += String.Format("{0:x2}", response[i]);
				if (i < 19)
					_moxaResponse.MacAdr += ":";
			}

			return true;
		}

		public UdpResponseEventArgs Response
		{
			get { return _moxaResponse; }
		}

		#endregion

		#region Private fields

		private MoxaResponseEventArgs _moxaResponse;

		// Bytes des UDP-Pakets welches Moxa-Geräte anfordert
		// GetModuleInfo
		public static readonly byte[] RequestBytes = new byte[]
			{
				0x01, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x00
			};

		// Antwort Bytes auf RequestBytes
		private static readonly byte[] ResponseBytes = new byte[]
			{
				0x81, 0x00, 0x00, 0x18, 0x00, 0x00, 0x00, 0x00
			};
		private static readonly byte[] DeviceTypeBytes = new byte[]
			{
				0x00, 0x41, 0x00, 0x80, 0x09, 0x41
			};

		#endregion
	}
}
