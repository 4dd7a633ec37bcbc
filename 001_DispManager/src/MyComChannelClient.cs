using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DispManager.Communication;
using DispManager.Components.Storage;

namespace DispManager
{
	/// <summary>
	/// Implements the IComChannelClient interface for handling serial communication over COM channels.
	/// </summary>
	class MyComChannelClient : IComChannelClient
	{
		#region Types
		/// <summary>
		/// Pairs a connection key with the job list that waits in the queue until that channel is
		/// granted.
		/// </summary>
		private class TxItem
		{
			public int Key { get; private set; }
			public List<ComJob> JobList { get; private set; }

			public TxItem(int key, List<ComJob> jobList)
			{
				Key = key;
				JobList = jobList;
			}
		}
		#endregion

		public const int CONNECTION_1 = 100;
		public const int CONNECTION_2 = 200;

		#region Members
		private int _msg1Count;
		private int _abortCount;

		/// <summary>
		/// The ComChannelManager-object which is used.
		/// </summary>
		private ComChannelManager _comChannelManager;

		/// <summary>
		/// The COM channel (com port and ComJobDispatcher-object) which is used for Connection1.
		/// </summary>
		private ComJobDispatcher[] _comChannel1;

		/// <summary>
		/// The Queue stores the transmit parameter temporarily if the COM channel for 
		/// connection 1 is no available.
		/// </summary>
		private Queue<TxItem> _queueComChannel1 = new Queue<TxItem>();

		/// <summary>
		/// Because the Queue-object is not Thread-safe, all Queue-operations should be protected with a lock-operator.
		/// </summary>
		private object _syncQueueComChannel1 = new object();

		/// <summary>
		/// Indicates the connection state for connection 1.
		/// </summary>
		private bool _connected1;

		/// <summary>
		/// Indicates the connection state for connection 2.
		/// </summary>
		private bool _connected2;

		/// <summary>
		/// Timer is used to transmit data on a time base.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer _testTimer = new System.Windows.Threading.DispatcherTimer();
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the MyComChannelClient-object.
		/// </summary>
		/// <param name="comChannelManager">The ComChannelManager-object to be used.</param>
		public MyComChannelClient(ComChannelManager comChannelManager)
		{
			_testTimer.Tick += new EventHandler(TestTimer_Tick);
			Message = "Message Not Set";
			MessageCycle = 1;
			
			_comChannelManager = comChannelManager;
			_comChannelManager.ClosedByRemoteStation += _comChannelManager_ClosedByRemoteStation;

			// Configure res and register client for connection 1
			SerialComInfo serialComInfoConnection1 = new SerialComInfo()
			{
				BaudRate = 9600,
				DataBits = 8,
				Handshake = System.IO.Ports.Handshake.None,
				Parity = System.IO.Ports.Parity.None,
				Port = "Com1",
				StopBits = System.IO.Ports.StopBits.One
			};
			SerialComChannelCreator serialComChannelCreator = new SerialComChannelCreator(serialComInfoConnection1);

			// The client must be registered for a key before Connect or RequestComChannel is used
			// with that key.
			_comChannelManager.RegisterClient(this, serialComChannelCreator, CONNECTION_1);

			_comChannelManager.Connect(this, CONNECTION_1);
		}

		#endregion

		#region Public Methods
		public string Message { get; set; }

		public int MessageCycle { get; set; }

		/// <summary>
		/// Special 'test'-method. Will transmit Message property content as several ComJobs.
		/// </summary>
		public void Transmit()
		{
			List<ComJob> comJobList;
			string comJobString;

			_msg1Count++;
			comJobList = new List<ComJob>();
			// Builds one job per cycle; e.g. with MessageCycle 3 and Message "Hi", the third send
			// queues "3: Hi 0", "3: Hi 1" and "3: Hi 2", each followed by CR LF.
			for (int i = 0; i < MessageCycle; i++)
			{
				comJobString = string.Format("{0}: {1} {2}\r\n", _msg1Count, Message, i);
				NoResponseComJob comJob = new NoResponseComJob(Encoding.ASCII.GetBytes(comJobString));
				comJobList.Add(comJob);
			}

			TransmitConnection1(comJobList);	
		}

		/// <summary>
		/// For test purpose only.
		/// </summary>
		public void StartTransmitTimer()
		{
			_testTimer.Interval = TimeSpan.FromSeconds(0.5);
			_testTimer.Start();
		}

		/// <summary>
		/// Deregister the MyComChannelClient-object from ComChannelManager.
		/// </summary>
		public void Deregister()
		{
			_comChannelManager.DeregisterClient(this, CONNECTION_1);
			_comChannelManager.DeregisterClient(this, CONNECTION_2);
		}

		/// <summary>
		/// Disconnect the MyComChannelClient-object from ComChannelManager.
		/// </summary>
		public void Disconnect(int connection)
		{
			_comChannelManager.Disconnect(this, connection);
		}

		/// <summary>
		/// Force to disconnect from ComChannelManager and all other Clients using the same serial port.
		/// </summary>
		public void DisconnectForce(int connection)
		{
			_comChannelManager.DisconnectAll(this, connection);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Transmit a ComJob-List for connection 1 to remote station. If the serial COM-Port
		/// for this connection is not available the ComJob-List will be queued.
		/// </summary>
		/// <param name="comJobList">ComJob-List to transmit.</param>
		private void TransmitConnection1(List<ComJob> comJobList)
		{
			// The queue is shared with HandleRequestedComChannel, which can run on another
			// thread. The list is queued before the request so a later grant always finds it.
			lock (_syncQueueComChannel1)
			{
				TxItem txItem = new TxItem(MyComChannelClient.CONNECTION_1, comJobList);
				_queueComChannel1.Enqueue(txItem);
			}

			// An empty result means the port is busy; the manager then grants it later through
			// HandleRequestedComChannel.
			ComJobDispatcher[] comJobDispatcher = _comChannelManager.RequestComChannel(this, new int[] { MyComChannelClient.CONNECTION_1 });

			// If COM-port available attach to events and start data transfer with the oldest
			// queued list. Otherwise the list stays queued until the COM port response.
			if (comJobDispatcher.Length > 0)
			{
				_comChannel1 = comJobDispatcher;
				AttachComChannel(comJobDispatcher[0]);
				lock (_syncQueueComChannel1)
				{
					TxItem txItem = _queueComChannel1.Dequeue();
					StartTransmission(comJobDispatcher[0], txItem.JobList);
				}
			}
		}

		/// <summary>
		/// Start data transmission will set the packet-size and the JobList and the start the serial
		/// communication.
		/// </summary>
		/// <param name="comChannel"></param>
		/// <param name="comJobList"></param>
		private void StartTransmission(ComJobDispatcher comChannel, List<ComJob> comJobList)
		{
			// PacketSize and JobList must be set before Start; the JobList setter throws while a
			// run is active.
			comChannel.PacketSize = 1024;
			comChannel.JobList = comJobList;
			comChannel.Start();
		}

		#endregion

		#region IComChannelClient Members
		public bool IsConnected(int comChannelKey)
		{
			if (comChannelKey == MyComChannelClient.CONNECTION_1)
			{
				return _connected1;
			}

			if (comChannelKey == MyComChannelClient.CONNECTION_2)
			{
				return _connected2;
			}
			// Any key other than the two connection keys is rejected.
			throw new InvalidOperationException("comChannelKey UNKNOWN");
		}

		/// <summary>
		/// Event if connection state has been changed.
		/// </summary>
		/// <param name="connected">'True' if connected.</param>
		/// <param name="comChannelKey">Information which connection.</param>
		public void HandleConnectionStateChanged(bool connected, int comChannelKey)
		{
			if (comChannelKey == MyComChannelClient.CONNECTION_1)
			{
				_connected1 = connected;
			}

			if (comChannelKey == MyComChannelClient.CONNECTION_2)
			{
				_connected2 = connected;
			}
		}

		/// <summary>
		/// Event if component connection to COM port has been established.
		/// </summary>
		/// <param name="comChannels">ComJobDispatcher-object for further data transmission.</param>
		/// <param name="comChannelKeys">Keys for the connections.</param>
		public void HandleRequestedComChannel(ComJobDispatcher[] comChannels, int[] comChannelKeys)
		{
			// Only the first granted channel is used. Dequeue throws if nothing was queued, so
			// each grant must match one earlier queued request.
			if (comChannelKeys[0] == MyComChannelClient.CONNECTION_1)
			{
				// Handlers are attached before Start so no Finished or ComJobFinished event is
				// missed.
				AttachComChannel(comChannels[0]);
				lock (_syncQueueComChannel1)
				{
					TxItem txItem = _queueComChannel1.Dequeue();
					StartTransmission(comChannels[0], txItem.JobList);
				}
			}
		}

		#endregion

		/// <summary>
		/// Attach to the Events of the ComJobDispatcher-objects.
		/// </summary>
		/// <param name="comChannel">ComJobDispatcher-object.</param>
		private void AttachComChannel(ComJobDispatcher comChannel)
		{
			comChannel.Finished += new EventHandler<EventArgs>(comChannel_Finished);
			comChannel.TimedOut += new EventHandler<ComJobDispatcherArgs>(comChannel_TimedOut);
			comChannel.ComJobFinished += new EventHandler<ComJobDispatcherArgs>(comChannel_ComJobFinished);
		}

		/// <summary>
		/// Detach the Events from the ComJobDispatcher-objects.
		/// </summary>
		/// <param name="comChannel">ComJobDispatcher-Object.</param>
		private void DetachComChannel(ComJobDispatcher comChannel)
		{
			comChannel.Finished -= comChannel_Finished;
			comChannel.TimedOut -= comChannel_TimedOut;
			comChannel.ComJobFinished -= comChannel_ComJobFinished;
		}

		/// <summary>
		/// Release the ComJobDispatcher-object and detach the events from the ComJobDispatcher-object.
		/// </summary>
		/// <param name="comChannel">ComJobDispatcher-Object.</param>
		private void ReleaseComChannel(ComJobDispatcher comChannel)
		{
			DetachComChannel(comChannel);
			_comChannelManager.ReleaseComChannel(comChannel);
		}

		/// <summary>
		/// COM channel: A single ComJob finished successful.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void comChannel_ComJobFinished(object sender, ComJobDispatcherArgs e)
		{
			ComJobDispatcher comChannel = (ComJobDispatcher)sender;
			ComJob comJob = e.ComJob;
		}

		/// <summary>
		/// Communication to remote station timed out.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void comChannel_TimedOut(object sender, ComJobDispatcherArgs e)
		{
			ComJobDispatcher comChannel = (ComJobDispatcher)sender;
			ComJob comJob = e.ComJob;
		}

		/// <summary>
		/// COM channel: Communication to remote station has been finished.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event argument.</param>
		private void comChannel_Finished(object sender, EventArgs e)
		{
			ComJobDispatcher comChannel = (ComJobDispatcher)sender;
			_abortCount = 0;

			// Handlers are detached before release, so a later grant of the same dispatcher does
			// not call them twice.
			ReleaseComChannel(comChannel);
		}

		/// <summary>
		/// COM channel: Communication has been closed be remote station.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event argument.</param>
		void _comChannelManager_ClosedByRemoteStation(object sender, CommunicationClosedEventArgs e)
		{
		}

		/// <summary>
		/// For test only.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event argument.</param>
		void TestTimer_Tick(object sender, EventArgs e)
		{
			string comJobString;
			List<ComJob> comJobList = new List<ComJob>();

			// The "hh" format is a 12-hour clock, so morning and evening times look the same.
			comJobString = DateTime.Now.ToString("hh:mm:ss");
			comJobString += "\r\n";
			NoResponseComJob comJob = new NoResponseComJob(Encoding.ASCII.GetBytes(comJobString));
			comJobList.Add(comJob);

			TransmitConnection1(comJobList);
		}
	}
}
