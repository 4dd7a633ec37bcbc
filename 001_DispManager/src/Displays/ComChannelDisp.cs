using DispManager.Communication;
using DispManager.Components.Storage;
using Pelmeto.SXTools.Fonts;
using System;
using System.Collections.Generic;

namespace DispManager.Displays
{
	/// <summary>
	/// Document base for displays reached through a ViewComChannelClient. Subclasses must override
	/// InitComChannelKeys, because the base version throws. The first key in ComChannelKeys is the
	/// one InitComChannel opens.
	/// </summary>
	public class ComChannelDisp : DisplayDoc
	{
		public ComChannelDisp()
		{
			//ctor
		}

		/// <summary>
		/// Gets or sets the com channel client
		/// </summary>
		public override ViewComChannelClient ComChannelClient
		{
			
			get { return _comChannelClient; }
			set
			{
				// Assigning the same client again is a no-op, so handlers are never subscribed
				// twice. A new client first has the old client's channels disconnected and
				// deregistered and its handlers removed.
				if (value != _comChannelClient)
				{
					CleanUpComChannelClient();
					_comChannelClient = value;
					// Before Init the display info may still be unset. DisplayInfoHook sets the
					// name later in that case.
					if (DisplayInfo != null)
					{
						_comChannelClient.ClientName = DisplayInfo.Name;
					}
					// Assigning null passes the equality check but throws here. ComChannelClient
					// has to be given a real client.
					_comChannelClient.TransmissionCompleted += HandleTransmissionCompleted;
					_comChannelClient.ConnectionStateChanged += HandleConnectionStateChanged;
					_comChannelClient.ConnectAsyncCompleted += HandleConnectAsyncCompleted;
				}
			}
		}
		private ViewComChannelClient _comChannelClient;

		/// <summary>
		/// Gets or sets the list of com channel keys
		/// </summary>
		public override List<int> ComChannelKeys
		{
			get { return _comChannelKeys; }
			protected set { _comChannelKeys = value; }
		}
		private List<int> _comChannelKeys = new List<int>();

		/// <summary>
		/// DisplayDoc.Init fills the keys before InitComChannel, which reads _comChannelKeys[0]. An
		/// empty list there throws ArgumentOutOfRangeException.
		/// </summary>
		public override void Init()
		{
			base.Init();
		}

		protected override void DisplayInfoHook(DisplayInfo dispInfo)
		{
			if (ComChannelClient != null)
			{
				ComChannelClient.ClientName = dispInfo.Name;
			}
		}

		protected override void InitComChannelKeys()
		{
			throw new NotImplementedException("InitComChannelKeys has to be overridden");
		}

		/// <summary>
		/// Builds a channel creator for the configured IO mode and registers it under the first key
		/// only. Broadcast registers nothing. Any mode not listed, including
		/// SpecificDispDataService, throws.
		/// </summary>
		protected override void InitComChannel()
		{
			if (DisplayInfo.ComInfo.IOMode == IOMode.Serial)
			{
				SerialComChannelCreator factory = new SerialComChannelCreator(DisplayInfo.SerialComInfo);
				ComChannelClient.InitComChannel(_comChannelKeys[0], factory);
			}
			else if (DisplayInfo.ComInfo.IOMode == IOMode.Tcp)
			{
				// Only the first TCP entry is used, even when GetTcpComInfo returns several.
				TcpComChannelCreator factory = new TcpComChannelCreator(DisplayInfo.GetTcpComInfo()[0]);
				ComChannelClient.InitComChannel(_comChannelKeys[0], factory);
			}
			else if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
			{
				ModemComChannelCreator factory = new ModemComChannelCreator(DisplayInfo.ModemComInfo);
				ComChannelClient.InitComChannel(_comChannelKeys[0], factory);
			}
			else if (DisplayInfo.ComInfo.IOMode == IOMode.Broadcast)
			{
			}
			else if (DisplayInfo.ComInfo.IOMode == IOMode.DispDataService)
			{
				// Host name and port of the data service come from WcfDispDataHostSettings. The
				// display's own address goes in DispComInfo.
				Communication.WcfGeneralDispDataClient.DispTypeGenerator typeGenerator = new Communication.WcfGeneralDispDataClient.DispTypeGenerator() { DispInfo = DisplayInfo };
				WcfDispDataHostSettings settings = new WcfDispDataHostSettings();
				Communication.WcfGeneralDispDataClient.DispDataClientCreator creator = new Communication.WcfGeneralDispDataClient.DispDataClientCreator()
				{
					DispComInfo = DisplayInfo.GetTcpComInfo()[0],
					DispName = DisplayInfo.Name,
					DispType = typeGenerator.Generate(),
					ServerComInfo = new TcpComInfo() { IpAdr = settings.HostName, Port = settings.Port }
				};
				ComChannelClient.InitComChannel(_comChannelKeys[0], creator);
			}
			else
			{
				throw new InvalidOperationException("IOMode");
			}
		}

		/// <summary>
		/// Runs both on client replacement and on Close. Every key in _comChannelKeys is released,
		/// not only the first one.
		/// </summary>
		protected override void CleanUpComChannelClient()
		{
			if (ComChannelClient != null)
			{
				foreach (int key in _comChannelKeys)
				{
					// false keeps the underlying port open, so the port stays usable after this
					// document lets go of its channels.
					ComChannelClient.Disconnect(key, false); //don't close the port in Display!
					ComChannelClient.DeregisterComChannel(key);
				}
				//unsubscribe
				ComChannelClient.TransmissionCompleted -= HandleTransmissionCompleted;
				ComChannelClient.ConnectionStateChanged -= HandleConnectionStateChanged;
				ComChannelClient.ConnectAsyncCompleted -= HandleConnectAsyncCompleted;
			}
		}

		/// <summary>
		/// Handles the ConnectionStateChanged event of the comChannelClient, for all com channels keys - not only for the main com channel key!
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ConnectionStateEventArgs" /> instance containing the event data.</param>
		protected override void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
		{
			// One disconnected channel marks the whole document as disconnected.
			if (e.Connected == false)
			{
				DocMainWindowVM.Connected = false;
				_connected = false;
			}
			else //might be, that previously was set not connected
			{
				bool isConnected = true; //all must be connected
				foreach (int comKey in ComChannelKeys)
				{
					if (ComChannelClient.IsConnected(comKey) == false)
					{
						isConnected = false;
						break;
					}
				}
				DocMainWindowVM.Connected = isConnected;
				_connected = isConnected;
			}
		}
		protected bool _connected;
		/// <summary>
		/// Handles the TransmissionCompleted event of the comChannelClient.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="TransmissionCompletedEventArgs" /> instance containing the event data.</param>
		protected override void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
		{
			ProcessComResponse(e.ComProtocol);
		}

		/// <summary>
		/// Handles the ConnectAsyncCompleted event of the comChannelClient.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		protected virtual void HandleConnectAsyncCompleted(object sender, EventArgs e)
		{
			// Cleared whether the connect succeeded or failed. Connection state itself is tracked
			// by HandleConnectionStateChanged.
			_connectingInProgress = false;
		}
		protected bool _connectingInProgress;

		/// <summary>
		/// Processes a com response.
		/// This default function has to be overridden
		/// </summary>
		protected override void ProcessComResponse(IComProtocolEx comProtocol)
		{
			//do nothing
		}

		/// <summary>
		/// Sends raw (serial) data to an address
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected override void SendData(string data, string adr, int comChannelKey)
		{
			if (data == null) { throw new ArgumentNullException("data"); }
			if (adr == null) { throw new ArgumentNullException("adr"); }
			RawDataComProtocolEx comProtocol = new RawDataComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.Text = data;
			// Timeout 0 and no response, so the send is fire-and-forget and ProcessComResponse
			// gets nothing back for it.
			ComChannelClient.Transmit(comProtocol, 0, false); //no response expected
		}

		/// <summary>
		/// Sends text with online protocol
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected virtual void SendText(string data, string adr, int comChannelKey)
		{
			if (data == null) { throw new ArgumentNullException("data"); }
			if (adr == null) { throw new ArgumentNullException("adr"); }
			OnlineTextComProtocolEx comProtocol = new OnlineTextComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.Text = data;
			ComChannelClient.Transmit(comProtocol, 0, false); //no response expected
		}

		/// <summary>
		/// Sends text with online protocol and wait for response
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected virtual void SendTextEcho(string data, string adr, int comChannelKey)
		{
			if (data == null) { throw new ArgumentNullException("data"); }
			if (adr == null) { throw new ArgumentNullException("adr"); }
			EchoTextComProtocolEx comProtocol = new EchoTextComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.Text = data;
			ComChannelClient.Transmit(comProtocol, 0, true); //response expected
		}

		/// <summary>
		/// Sends a list of fixed texts
		/// </summary>
		/// <param name="textList">The text list.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected override void SendFixText(List<string> textList, string adr, int comChannelKey)
		{
			if (textList == null) { throw new ArgumentNullException("textList"); }
			if (adr == null) { throw new ArgumentNullException("adr"); }
			FixTextComProtocolEx comProtocol = new FixTextComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.TransferMode = TransferMode.Send;
			comProtocol.TextList = textList;
			// The second argument is 1024 here, unlike the 0 passed for single texts.
			ComChannelClient.Transmit(comProtocol, 1024, true); //response expected
		}

		/// <summary>
		/// Receive fixed texts
		/// </summary>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected override void ReceiveFixText(string adr, int comChannelKey)
		{
			if (adr == null) { throw new ArgumentNullException("adr"); }
			FixTextComProtocolEx comProtocol = new FixTextComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.TransferMode = TransferMode.Receive;
			ComChannelClient.Transmit(comProtocol, 0, true);
		}

		/// <summary>
		/// Sends a SX font
		/// </summary>
		/// <param name="sxcharSet">The SX character set.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected override void SendSXFont(SXCharacterSet sxcharSet, string adr, int comChannelKey)
		{
			if (sxcharSet == null) { throw new ArgumentNullException("sxcharSet"); }
			if (adr == null) { throw new ArgumentNullException("adr"); }
			// A character set whose FontFile is empty is rejected before anything is built.
			if (sxcharSet.FontFile == string.Empty) { throw new InvalidOperationException("sxcharSet not initialized"); }

			SXFontComProtocolEx comProtocol = new SXFontComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.TransferMode = TransferMode.Send;
			comProtocol.CharacterSet = sxcharSet;

			// TCP waits up to 6000 ms for the font response. Other modes pass 0.
			if (DisplayInfo.ComInfo.IOMode == IOMode.Tcp)
			{
				comProtocol.ResponseToutms = 6000;
			}
			else
			{
				comProtocol.ResponseToutms = 0;
			}
			ComChannelClient.Transmit(comProtocol, 1024, true);
		}

		/// <summary>
		/// Receives a SX font
		/// </summary>
		/// <param name="sxUserFont">The SX user font.</param>
		/// <param name="adr">The adr.</param>
		/// <param name="comChannelKey">The com channel key.</param>
		protected override void ReceiveSXFont(FontHeight sxUserFont, string adr, int comChannelKey)
		{
			if (adr == null) { throw new ArgumentNullException("adr"); }
			SXFontComProtocolEx comProtocol = new SXFontComProtocolEx();
			comProtocol.MainComChannelKey = comChannelKey;
			comProtocol.Address = adr;
			comProtocol.RxFontMode = sxUserFont;
			comProtocol.TransferMode = TransferMode.Receive;
			ComChannelClient.Transmit(comProtocol, 0, true);
		}

		protected override void Close()
		{
			// Channels are released before the base close runs.
			CleanUpComChannelClient();
			base.Close();
		}

		public override bool MainWndClosing()
		{
			return base.MainWndClosing();
		}
	}
}
