using System;

namespace DispManager.Communication {
	/// <summary>
	/// Implements the factory pattern to create communication channels.
	/// </summary>
	internal class ComChannelFactory {
		/// <summary>
		/// Gets or sets parameter for the serial communication channel.
		/// </summary>
		public DispManager.Components.Storage.SerialComInfo SerialParameter { get; set; }
		/// <summary>
		/// Gets or sets parameter for the tcp communication channel.
		/// </summary>
		public DispManager.Components.Storage.TcpComInfo TcpParameter { get; set; }
		/// <summary>
		/// Gets or sets parameter for the modem communication channel.
		/// </summary>
		public DispManager.Components.Storage.ModemComInfo ModemParameter { get; set; }

		/// <summary>
		/// Gets a new instance of IComChannel.
		/// </summary>
		public IComChannel GetComChannel(ComChannelType type) {
			// Each call creates a new channel, set up from the current parameter properties.
			IComChannel res = CreateComChannel(type);
			return res;
		}

		/// <summary>
		/// Create a communication channel of the given type.
		/// </summary>
		protected virtual IComChannel CreateComChannel(ComChannelType type) {
			if(type == ComChannelType.Serial) {
				SerialCom channel = new SerialCom();
				InitSerialCom(channel);
				return channel;
			} else if(type == ComChannelType.Tcp) {
				TcpCom channel = new TcpCom();
				InitTcpCom(channel);
				return channel;
			} else if(type == ComChannelType.Modem) {
				ModemCom com = new ModemCom();
				InitModemCom(com);
				return com;
			} else throw new NotImplementedException("ComChannelType");
		}

		private void InitSerialCom(SerialCom serCom) {
			// The matching parameter property must be set before a channel of that type is
			// requested, otherwise this throws InvalidOperationException.
			if(SerialParameter == null) {
				throw new InvalidOperationException("SerialParameter = null");
			}
			serCom.BaudRate = SerialParameter.BaudRate;
			serCom.DataBits = SerialParameter.DataBits;
			serCom.Handshake = SerialParameter.Handshake;
			serCom.Parity = SerialParameter.Parity;
			serCom.PortName = SerialParameter.Port;
			serCom.StopBits = SerialParameter.StopBits;
		}

		private void InitTcpCom(TcpCom tcpCom) {
			if(TcpParameter == null) {
				throw new InvalidOperationException("TcpParameter = null");
			}
			tcpCom.HostName = TcpParameter.IpAdr;
			tcpCom.Port = TcpParameter.Port;
		}

		private void InitModemCom(ModemCom modemCom) {
			if(ModemParameter == null) {
				throw new InvalidOperationException("ModemParameter = null");
			}
			modemCom.CallNumber = ModemParameter.CallNumber;
			modemCom.ConnectTimeout = ModemParameter.ConnectTimeout;
			modemCom.ModemInitExt = ModemParameter.ModemInitExt;
			modemCom.ModemResponseTimeout = ModemParameter.ModemResponseTimeout;

			// The modem also uses serial port settings in addition to its dial settings.
			modemCom.BaudRate = ModemParameter.BaudRate;
			modemCom.DataBits = ModemParameter.DataBits;
			modemCom.Handshake = ModemParameter.Handshake;
			modemCom.Parity = ModemParameter.Parity;
			modemCom.PortName = ModemParameter.Port;
			modemCom.StopBits = ModemParameter.StopBits;
		}
	}
}
