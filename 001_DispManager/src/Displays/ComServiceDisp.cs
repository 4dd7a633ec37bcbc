using DispManager.Communication;
using DispManager.Communication.WcfGeneralDispDataClient.Specific;
using DispManager.Components.Storage;
using DispManager.Dialogs;
using DispManager.Displays.Interfaces;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Threading;

namespace DispManager.Displays
{
	/// <summary>
	/// Document base for displays served by a SpecificDispDataClient over the data service. Client
	/// events may arrive on any thread and are moved onto the dispatcher before they touch the UI.
	/// </summary>
	public class ComServiceDisp : DisplayDoc, IComDocument
	{
		protected static ResourceManager _resComServiceDisp = new ResourceManager("DispManager.Resources.LanguageResources.Local.ComServiceDispRes", typeof(App).Assembly);

		protected bool _connectingInProgress;
		private ConnectDlg _connectDlg;
		private Communication.WcfGeneralDispDataClient.Specific.SpecificDispDataClient _serviceClient;
		private Communication.WcfGeneralDispDataClient.DispDataServiceConnectionInit _connectionInitializer;
		private bool _connected;

		public ComServiceDisp()
		{
			//ctor
		}

		/// <summary>
		/// Gets or sets the service client.
		/// </summary>
		/// <value>
		/// The service client.
		/// </value>
		public Communication.WcfGeneralDispDataClient.Specific.SpecificDispDataClient ServiceClient
		{
			get { return _serviceClient; }
			set
			{
				// Replacing the client disposes the previous one and removes its handlers first.
				// The hook then lets subclasses subscribe to extra events.
				if (value == null) { throw new ArgumentNullException(); }
				CleanUpServiceClient();
				_serviceClient = value;
				_serviceClient.Closed += new EventHandler(HandleClientClosed);
				_serviceClient.Connected += new EventHandler(HandleClientConnected);
				_serviceClient.ErrorEvent += new EventHandler<ErrorEventArgs>(HandleClientErrorEvent);
				_serviceClient.WriteDone += new EventHandler<WriteDoneEventArgs>(HandleClientWriteDone);
				SetServiceClientHook(_serviceClient);
			}
		}

		/// <summary>
		/// Gets or sets the connection initializer.
		/// </summary>
		/// <value>
		/// The connection initializer.
		/// </value>
		public Communication.WcfGeneralDispDataClient.DispDataServiceConnectionInit ConnectionInitializer
		{
			get { return _connectionInitializer; }
			set
			{
				if (value == null) { throw new ArgumentNullException(); }
				_connectionInitializer = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this document is connected with the display.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
		/// </value>
		protected bool IsConnected
		{
			get { return _connected; }
			// Any explicit state change also ends a pending connect attempt and updates the main
			// window view model.
			set
			{
				_connected = value;
				_connectingInProgress = false;
				DocMainWindowVM.Connected = _connected;
			}
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// The service client is no com channel, so there are no keys.
		/// </summary>
		protected override void InitComChannelKeys()
		{
		}

		private void HandleClientWriteDone(object sender, WriteDoneEventArgs e)
		{
			// On the GUI thread the handler runs directly. Queuing it there with BeginInvoke could
			// deadlock while the client waits on that same thread.
			if (this.Dispatcher.CheckAccess()) //it must be prevented that the client calls BeginInvoke, as it would result in a deadlock (because the BeginIvokes are queued in the gui thread)
			{
				DispatchClientWriteDone(e.DataId); //call from gui thread
			}
			else
			{
				Action<string[]> a = DispatchClientWriteDone;
				// From other threads the call is queued, so the handler runs later on the GUI
				// thread, not synchronously.
				this.Dispatcher.BeginInvoke(a, new object[] { e.DataId }); //call from none-gui thread; call postponed
			}
		}

		private void HandleClientErrorEvent(object sender, ErrorEventArgs e)
		{
			if (this.Dispatcher.CheckAccess()) //it must be prevented that the client calls BeginInvoke, as it would result in a deadlock (because the BeginIvokes are queued in the gui thread)
			{
				DispatchClientErrorEvent(e.Error, e.Message); //call from gui thread
			}
			else
			{
				Action<SpecificError, string> a = DispatchClientErrorEvent;
				this.Dispatcher.BeginInvoke(a, new object[] { e.Error, e.Message }); //call from none-gui thread; call postponed
			}
		}

		protected virtual void HandleClientConnected(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess()) //it must be prevented that the client calls BeginInvoke, as it would result in a deadlock (because the BeginIvokes are queued in the gui thread)
			{
				DispatchClientConnected(); //call from gui thread
			}
			else
			{
				Action a = DispatchClientConnected;
				this.Dispatcher.BeginInvoke(a, new object[] {}); //call from none-gui thread; call postponed
			}
		}

		protected virtual void HandleClientClosed(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess()) //it must be prevented that the client calls BeginInvoke, as it would result in a deadlock (because the BeginIvokes are queued in the gui thread)
			{
				DispatchClientClosed(); //call from gui thread
			}
			else
			{
				Action a = DispatchClientClosed;
				this.Dispatcher.BeginInvoke(a, new object[] { }); //call from none-gui thread; call postponed
			}
		}

		/// <summary>
		/// Called when [write done].
		/// </summary>
		/// <param name="dataId">The data identifier.</param>
		protected virtual void DispatchClientWriteDone(string[] dataId)
		{

		}

		/// <summary>
		/// Called from Client ErrorEvent (dispatched to gui thread)
		/// </summary>
		/// <param name="err">The error.</param>
		/// <param name="errMsg">The error MSG.</param>
		protected virtual void DispatchClientErrorEvent(SpecificError err, string errMsg)
		{
			// Errors arriving after the client was cleaned up are ignored. This matters for queued
			// calls that run after Close.
			if (ServiceClient == null) { return; }
			string msg = "";
			if (err == SpecificError.ConnectErr)
			{
				// Only a connect error ends the connect dialog and the connected state. Write
				// errors leave the state unchanged.
				CloseConnectDlg();
				IsConnected = false;
				msg = _resComServiceDisp.GetString("msgConnectErr");
				msg = msg + "\r\n" + errMsg;
			}
			else if (err == SpecificError.WriteErrBusy)
			{
				msg = _resComServiceDisp.GetString("msgWriteErrBusy");
				msg = msg + "\r\n" + ServiceClient.Description;
			}
			else if (err == SpecificError.WriteErrConnectionFailed)
			{
				msg = _resComServiceDisp.GetString("msgWriteErrConnectionFailed");
				msg = msg + "\r\n" + ServiceClient.Description;
			}
			else if (err == SpecificError.WriteErrEotFailed)
			{
				msg = _resComServiceDisp.GetString("msgWriteErrEotFailed");
				msg = msg + "\r\n" + ServiceClient.Description;
			}
			else if (err == SpecificError.WriteErrEotTout)
			{
				msg = _resComServiceDisp.GetString("msgWriteErrEotTout");
				msg = msg + "\r\n" + ServiceClient.Description;
			}
			else if (err == SpecificError.WriteErrNotConnected)
			{
				msg = _resComServiceDisp.GetString("msgWriteErrNotConnected");
				msg = msg + "\r\n" + ServiceClient.Description;
			}
			else { throw new NotImplementedException("SpecificError"); }

			string cap = App.Resx.GetString("appName") + " " + DisplayInfo.Name;
			MessageBox.Show(Application.Current.MainWindow, msg, cap, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when [client connected].
		/// </summary>
		protected virtual void DispatchClientConnected()
		{
			CloseConnectDlg();
			IsConnected = true;
		}

		/// <summary>
		/// Called when [client closed].
		/// </summary>
		protected virtual void DispatchClientClosed()
		{
			// The state is reset before the null check, so a late Closed event still marks the
			// document as disconnected.
			IsConnected = false;
			if (ServiceClient == null) { return; }
			string msg = _resComServiceDisp.GetString("msgErrClientClosed");
			msg = msg + "\r\n" + ServiceClient.Description;
			string cap = App.Resx.GetString("appName") + " " + DisplayInfo.Name;
			MessageBox.Show(Application.Current.MainWindow, msg, cap, MessageBoxButton.OK, MessageBoxImage.Error);
		}


		/// <summary>
		/// Sets the service client hook.
		/// </summary>
		/// <param name="serviceClient">The client.</param>
		protected virtual void SetServiceClientHook(Communication.WcfGeneralDispDataClient.Specific.SpecificDispDataClient serviceClient)
		{
			//do nothing
		}

		/// <summary>
		/// Cleans up the client hook.
		/// </summary>
		/// <param name="serviceClient">The client.</param>
		protected virtual void CleanUpServiceClientHook(Communication.WcfGeneralDispDataClient.Specific.SpecificDispDataClient serviceClient)
		{
			//do nothing
		}

		protected virtual void InitServiceConnection()
		{
			// Needs a ConnectionInitializer and the SpecificDispDataService mode. The display
			// address is the first TCP entry.
			if (ConnectionInitializer == null) { throw new ArgumentNullException("ConnectionInitializer"); }
			if (DisplayInfo.ComInfo.IOMode != IOMode.SpecificDispDataService) { throw new InvalidOperationException("IOMode"); }
			WcfDispDataHostSettings settings = new WcfDispDataHostSettings();
			ConnectionInitializer.ServerComInfo = new TcpComInfo() { IpAdr = settings.HostName, Port = settings.Port };
			ConnectionInitializer.DispComInfo = DisplayInfo.GetTcpComInfo()[0];
			ConnectionInitializer.Init(ServiceClient);
		}

		private void CleanUpServiceClient()
		{
			if (_serviceClient != null)
			{
				// Dispose runs before unsubscribing, so events raised during Dispose still reach
				// these handlers.
				_serviceClient.Dispose();

				//unsubscribe
				_serviceClient.Closed -= new EventHandler(HandleClientClosed);
				_serviceClient.Connected -= new EventHandler(HandleClientConnected);
				_serviceClient.ErrorEvent -= new EventHandler<ErrorEventArgs>(HandleClientErrorEvent);
				_serviceClient.WriteDone -= new EventHandler<WriteDoneEventArgs>(HandleClientWriteDone);
				CleanUpServiceClientHook(_serviceClient);
				// Clearing the field makes repeated cleanup from Close and MainWndClosing a no-op.
				_serviceClient = null;
			}
		}

		protected override void Close()
		{
			//dispose ServiceClient
			CleanUpServiceClient();
			base.Close();
		}

		public override bool MainWndClosing()
		{
			CleanUpServiceClient();
			return base.MainWndClosing();
		}

		/// <summary>
		/// Shows the connect dialog.
		/// </summary>
		protected void ShowConnectDlg()
		{
			// At most one connect dialog is open. It is closed again by a connect error or by a
			// successful connect.
			if (_connectDlg != null) { return; }
			_connectDlg = new ConnectDlg();
			_connectDlg.Owner = Application.Current.MainWindow;
			string msg = string.Format(_resComServiceDisp.GetString("msgTryConnect"), ServiceClient.Description);
			_connectDlg.Message = msg;
			// Topmost keeps the modeless dialog visible while the main window stays usable.
			_connectDlg.Topmost = true;
			_connectDlg.Show();
		}

		/// <summary>
		/// Closes the connect dialog.
		/// </summary>
		protected void CloseConnectDlg()
		{
			if (_connectDlg != null)
			{
				_connectDlg.Close();
				_connectDlg = null;
			}
		}

		#region IComDocument Members

		public virtual void Send()
		{
			throw new NotImplementedException();
		}

		public virtual void Receive()
		{
			throw new InvalidOperationException();
		}

		public void Connect()
		{
			ConnectAsync();
		}

		public virtual void ConnectAsync()
		{
			_connectingInProgress = true;
			ShowConnectDlg();
			// The outcome arrives later through the Connected or ErrorEvent handlers, which close
			// the dialog.
			ServiceClient.ConnectAsync();
		}

		public override bool Connect(out List<string> failedComDescriptions)
		{
			failedComDescriptions = new List<string>();
			string errMsg;
			bool connected = ServiceClient.Connect(out errMsg);
			// Each failure adds the client description, so callers can list which connection
			// failed.
			if (!connected && ServiceClient != null)
			{
				failedComDescriptions.Add(ServiceClient.Description);
			}
			if (connected)
			{
				// A synchronous success takes the same path as the asynchronous Connected event.
				DispatchClientConnected();
			}
			return connected;
		}

		/// <summary>
		/// closeComChannel is ignored here. The service client is always disconnected.
		/// </summary>
		public virtual void Disconnect(bool closeComChannel = true)
		{
			ServiceClient.Disconnect();
			IsConnected = false;
		}

		public virtual void InitConnection()
		{
			InitServiceConnection();
		}

		public virtual bool Connected { get { return IsConnected; } }

		public virtual bool CanSend { get { return true; } }

		public virtual bool CanReceive { get { return false; } }

		public override IOMode ComMode { get { return DisplayInfo.ComInfo.IOMode; } }

		#endregion
	}
}
