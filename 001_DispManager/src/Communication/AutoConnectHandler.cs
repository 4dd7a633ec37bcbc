using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DispManager.Dialogs;
using System.Windows;
using System.Windows.Threading;
using System.Resources;
using System.Threading;

namespace DispManager.Communication {
	/// <summary>
	/// Handles auto connects on unexpected connection interrupts (by remote station).
	/// </summary>
	internal class AutoConnectHandler : DispatcherObject{
		/// <summary>
		/// Gets or sets the maximum number of reconnect attempts.
		/// </summary>
		public int MaxAttempts { get; set; }

		/// <summary>
		/// Initializes a new instance of the AutoConnectHandler class.
		/// </summary>
		public AutoConnectHandler() {
			// Default limit; a value below 1 turns reconnecting off.
			MaxAttempts = 3;
		}

		/// <summary>
		/// Deal with unexpected (by remote station) communication channel interrupt.
		/// Handle this event in order to start reconnect.
		/// No need to call Resume or GetFinalPacketFragments for ComReadHandler.
		/// </summary>
		/// <param name="sender">ComChannelManager.</param>
		/// <param name="e">CommunicationClosedEventArgs</param>
		public void HandleClosedByRemoteStation(object sender, CommunicationClosedEventArgs e) {
			ComChannelManager ccm = (ComChannelManager)sender;
			// Only a connection that broke starts a reconnect; a regular close is ignored.
			if(!e.Gracefully) {
				HandleReconnectRequest(e.ComChannel, ccm);
			}
		}

		/// <summary>
		/// Call this function from thread run by Dispatcher in case of async calls.
		/// </summary>
		private void HandleReconnectRequest(IComChannel comChannel, ComChannelManager comChannelManager) {
			// The dialogs below need the UI thread, so calls from other threads are queued to the
			// Dispatcher.
			if(Dispatcher.CheckAccess()){
				string msg = String.Format(_res.GetString("msgErrConnectionInterrupted"), 
					comChannel.Description);
				TimedDlg dlg = new TimedDlg() {
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
					Title = App.Resx.GetString("appName"),
					Message = msg,
					Image = MessageBoxImage.Exclamation,
					Seconds = 10
				};
				// Modal, so the reconnect starts only after the notice closes or its 10 seconds
				// run out.
				dlg.ShowDialog();

				Reconnect(comChannel, comChannelManager);

			}else{
				Action<IComChannel, ComChannelManager> del = HandleReconnectRequest;
				Dispatcher.BeginInvoke(del, comChannel, comChannelManager);
			}
		}

		private void Reconnect(IComChannel comChannel, ComChannelManager comChannelManager) {
			if(MaxAttempts < 1) {
				return;
			}

			// Adds a counter of 0 only if the channel has none yet, so the count carries over
			// across failed retries.
			RegisterComChannel(comChannel);
			int attempt = IncrementAttempts(comChannel);
			// With the default of 3, the fourth failure in a row gives up and resets the counter.
			if(attempt > MaxAttempts) {
				string msg = String.Format(_res.GetString("msgErrReconnect"), comChannel.Description);
				MessageBox.Show(msg, App.Resx.GetString("appName"),
					MessageBoxButton.OK, MessageBoxImage.Exclamation);
				DeregisterComChannel(comChannel);
			} else {
				ConnectAsync(comChannel, comChannelManager);
			}
		}

		/// <summary>
		/// Connect async.
		/// </summary>
		/// <param name="comChannel">Communication channel.</param>
		/// <param name="comChannelManager">Communication channel manager.</param>
		private void ConnectAsync(IComChannel comChannel, ComChannelManager comChannelManager) {
			ConnectDlg dlg = new ConnectDlg();
			string msg = String.Format(_res.GetString("msgTryConnect"), comChannel.Description);
			dlg.Message = msg;

			Func<IComChannel, bool> caller = comChannelManager.Connect;

			ConnectAsyncInfo info = new ConnectAsyncInfo(caller, dlg, comChannel, comChannelManager);

			// The progress dialog is shown before the connect starts, so the completion always has
			// an open dialog to close.
			ShowConnectDlg(dlg);

			// Connect runs on a thread-pool thread; the result returns through ConnectAsyncDone.
			caller.BeginInvoke(comChannel, new AsyncCallback(ConnectAsyncDone), info);
		}

		private void ConnectAsyncDone(IAsyncResult ar) {
			ConnectAsyncInfo info = (ConnectAsyncInfo)ar.AsyncState;
			try {
				bool connected = info.Caller.EndInvoke(ar);
				if(connected) {
					// A success removes the counter, so a later interruption starts again with the
					// full number of attempts.
					DeregisterComChannel(info.ComChannel);
				}
				HandleConnectResult(connected, info.Dlg, info.ComChannel, info.ComChannelManager);
			} catch(Exception ex) {
				// Rethrowing this way resets the stack trace, and an exception here is raised on a
				// thread-pool thread.
				throw ex;
			}
		}

		private void HandleConnectResult(bool connected, ConnectDlg dlg, IComChannel comChannel, ComChannelManager comChannelManager) {
			if(Dispatcher.CheckAccess()) {
				CloseConnectDlg(dlg);
				// A failure shows a notice and then tries again, which loops until the attempt
				// limit is reached.
				if(!connected) {
					string msg = _res.GetString("msgErrConnectionFailed") + "\r\n" + comChannel.Description;
					TimedDlg msgBox = new TimedDlg() {
						Owner = Application.Current.MainWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Title = App.Resx.GetString("appName"),
						Message = msg,
						Image = MessageBoxImage.Exclamation,
						Seconds = 10
					};
					msgBox.ShowDialog();

					Reconnect(comChannel, comChannelManager);

				}
			} else {
				Action<bool, ConnectDlg, IComChannel, ComChannelManager> del = HandleConnectResult;
				Dispatcher.BeginInvoke(del, connected, dlg, comChannel, comChannelManager);
			}
		}

		private void RegisterComChannel(IComChannel comChannel) {
			bool lockTaken = false;
			try {
				// The counters are touched both from the UI thread and from connect callbacks, so
				// all access holds this lock.
				Monitor.Enter(_connectAttempts, ref lockTaken);
				int attempts;
				if(!_connectAttempts.TryGetValue(comChannel, out attempts)) {
					_connectAttempts.Add(comChannel, 0);
				}
			} finally {
				if(lockTaken) Monitor.Exit(_connectAttempts);
			}
		}

		private int IncrementAttempts(IComChannel comChannel) {
			bool lockTaken = false;
			int ret;
			try {
				Monitor.Enter(_connectAttempts, ref lockTaken);
				// Needs RegisterComChannel first, otherwise the lookup throws
				// KeyNotFoundException.
				_connectAttempts[comChannel] = _connectAttempts[comChannel] + 1;
				ret = _connectAttempts[comChannel];
			} finally {
				if(lockTaken) Monitor.Exit(_connectAttempts);
			}
			return ret;
		}

		private void DeregisterComChannel(IComChannel comChannel) {
			bool lockTaken = false;
			try {
				Monitor.Enter(_connectAttempts, ref lockTaken);
				_connectAttempts.Remove(comChannel);
			} finally {
				if(lockTaken) Monitor.Exit(_connectAttempts);
			}
		}

		/// <summary>
		/// Maps a ComChannel to the number of reconnect attempts taken.
		/// </summary>
		private Dictionary<IComChannel, int> _connectAttempts = 
			new Dictionary<IComChannel,int>();

		private void ShowConnectDlg(ConnectDlg dlg) {
			dlg.Owner = Application.Current.MainWindow;
			// Topmost keeps the non-modal progress dialog visible while the connect runs.
			dlg.Topmost = true;
			dlg.Show();
		}

		private void CloseConnectDlg(ConnectDlg dlg) {
			dlg.Close();
		}

		/// <summary>
		/// Aggregates some data needed as AsyncState for the asynchronous connect.
		/// </summary>
		private class ConnectAsyncInfo {
			/// <summary>
			/// Gets the connect method.
			/// </summary>
			public Func<IComChannel, bool> Caller { get; private set; }
			/// <summary>
			/// Gets a dialog to indicate to the user that a connect is in progress.
			/// </summary>
			public ConnectDlg Dlg { get; private set; }
			/// <summary>
			/// Gets the communication channel.
			/// </summary>
			public IComChannel ComChannel { get; private set; }
			/// <summary>
			/// Gets the communication channel manager.
			/// </summary>
			public ComChannelManager ComChannelManager { get; private set; }

			/// <summary>
			/// Initializes a new instance of the ConnectAsyncInfo class.
			/// </summary>
			/// <param name="caller">Connect method.</param>
			/// <param name="dlg">Dialog to indicate to the user that a connect is in progress.</param>
			/// <param name="comChannel">Communication channel.</param>
			/// <param name="comChannelManager">Communication channel manager.</param>
			/// <exception cref="ArgumentNullException">
			/// If one of the paramter is null.</exception>
			public ConnectAsyncInfo(Func<IComChannel, bool> caller, ConnectDlg dlg, IComChannel comChannel, ComChannelManager comChannelManager) {
				if(caller == null) throw new ArgumentNullException("caller");
				if(dlg == null) throw new ArgumentNullException("dlg");
				if(comChannel == null) throw new ArgumentNullException("comChannel");
				if(comChannelManager == null) throw new ArgumentNullException("comChannelManager");
				Caller = caller;
				Dlg = dlg;
				ComChannel = comChannel;
				ComChannelManager = comChannelManager;
			}
		}

		/// <summary>
		/// Resource manager for local language strings.
		/// </summary>
		private static ResourceManager _res = new ResourceManager(
			"DispManager.Resources.LanguageResources.Local.AutoConnectHandlerRes",
			typeof(App).Assembly);
	}
}
