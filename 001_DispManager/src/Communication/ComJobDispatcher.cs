using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DispManager.Communication
{
    public class ComJobDispatcher : IDisposable
    {
					/// <summary>
		/// Packetsize to be used if data shouldn't be send in packets.
		/// </summary>
		public const int PacketSizeNoPackets = 0;

		/// <summary>
		/// Job index before the first job of the JobList has been started.
		/// </summary>
		private const int JOBINDEX_JOBLIST_EMPTY = -1;

		#region Variables
		/// <summary>
		/// The use 'IComChannel'-object for serial communication.
		/// </summary>
		private IComChannel _comChannel;

		/// <summary>
		/// A List with ComJobs. The data of the ComJobs are send via ComChannel.
		/// </summary>
		private List<ComJob> _jobList = new List<ComJob>();

		/// <summary>
		/// The index of the ComJob which are send at the moment.
		/// </summary>
		private int _currentJobIndex;

		/// <summary>
		/// The data of the ComJob will be send in packets. The packages are stored in a queue.
		/// </summary>
		private Queue<byte[]> _packetQueue = new Queue<byte[]>();

		/// <summary>
		/// The number of packages, which are send by serial communication
		/// </summary>
		private int _packetCount;

		/// <summary>
		/// Size of the current data block which is send.
		/// </summary>
		private int _currentPacketSize;

		/// <summary>
		/// 'True' if the ComJobDispatcher should abort.
		/// </summary>
		protected bool _abort;

		/// <summary>
		/// 'True' if the ComJobDispatcher is not used.
		/// </summary>
		private bool _finished = true;

		/// <summary>
		/// Indicates if the ComJobDispatcher-object is disposed.
		/// </summary>
		private bool _disposed = false;

		/// <summary>
		/// Timer object if a response is expected from the remote station.
		/// </summary>
		private Timer _toutTimer;

		/// <summary>
		/// Will be incremented if the Timeout was raised.
		/// </summary>
		private int _toutRaised;

		/// <summary>
		/// Lock-object for thread safe access to the timeout member variabled.
		/// </summary>
		private object _syncToutTimer = new object();

		/// <summary>
		/// Will be used to wait for data from the remote station.
		/// </summary>
		private ManualResetEvent _eotCompleteEvent = new ManualResetEvent(false);

		/// <summary>
		/// Will be set to 'True' if some data which are expected from remote station have been received.
		/// </summary>
		private bool _dataReceived;

		/// <summary>
		/// The data which are send will divide into packets. The Packetsize is defined here.
		/// </summary>
		private int _packetSize;

		/// <summary>
		/// Current error-code of the ComJobDispatcher.
		/// </summary>
		private ComJobError _error;
		#endregion

		#region Ctor
		/// <summary>
		/// Initializes a new object of the ComJobDispatcher-class.
		/// </summary>
		/// <param name="comChannel">The comChannel object which will use the ComJobDispatcher-object.</param>
		public ComJobDispatcher(IComChannel comChannel)
		{
			if (comChannel == null)
			{
				throw new ArgumentNullException("comChannel");
			}
			PacketSize = 0;

			_comChannel = comChannel;
			// The timer starts disarmed; only TriggerTout arms it, as a one-shot with no repeat
			// period.
			_toutTimer = new Timer(ToutTimer, null, Timeout.Infinite, Timeout.Infinite);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The number of Bytes which should be send.
		/// </summary>
		public int BytesToTransmit { get; protected set; }
		/// <summary>
		/// The number of Bytes which were send.
		/// </summary>
		public int BytesTransmitted { get; protected set; }
		/// <summary>
		/// The number of Bytes which were received from remote station.
		/// </summary>
		public int BytesReceived { get; protected set; }
		/// <summary>
		/// The data, which should be send, will divide into packets. The Packetsize is defined here.
		/// </summary>
		public int PacketSize
		{
			get { return _packetSize; }
			set 
			{
				// Negative sizes are clamped to "no packets" instead of throwing, so the value
				// stays at zero or above.
				if (value < 0)
				{
					_packetSize = PacketSizeNoPackets;
				}
				else
				{
					_packetSize = value;
				}
			}
		}
		/// <summary>
		/// A List with ComJobs. The data of the ComJobs are send via ComChannel.
		/// ComJobDispatcher should not be active.
		/// </summary>
		public List<ComJob> JobList
		{
			get
			{ 
				return _jobList; 
			}
			set
			{
				// The list may only be swapped while idle, because the Eot, RxData and timer
				// callbacks index into it by _currentJobIndex.
				if (!_finished)
				{
					throw new InvalidOperationException("ComJobDispatcher not finished");
				}
				if (value == null)
				{
					throw new ArgumentNullException("JobList");
				}
				_jobList = value; 
				// Byte counters are reset here so progress can be read before Start; e.g. two jobs
				// of 10 and 25 bytes give BytesToTransmit 35.
				BytesToTransmit = CalcBytesToTransmit();
				BytesTransmitted = 0;
				BytesReceived = 0;
			}
		}

		/// <summary>
		/// The ComChannel object which is used by the dispatcher to send the data of the jobs.
		/// </summary>
		public IComChannel ComChannel
		{
			get { return _comChannel; }
		}

		/// <summary>
		/// Current error-code of the ComJobDispatcher.
		/// </summary>
		public ComJobError Error
		{
			get { return _error; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Starts the data transmission of the jobs in the JobList.
		/// </summary>
		public void Start()
		{
			if (_disposed)
			{
				throw new ObjectDisposedException("ComJobDispatcher");
			}

			if (!_finished)
			{
				throw new InvalidOperationException("ComJobDispatcher not finished");
			}
			_error = ComJobError.OK;
			_abort = false;
			_finished = false;
			_toutRaised = 0;
			BytesTransmitted = 0;
			BytesReceived = 0;

			// TransmitNextItem increments the index before use, so starting at -1 makes the first
			// job index 0 and marks that no job has finished yet.
			_currentJobIndex = JOBINDEX_JOBLIST_EMPTY;
			_packetQueue.Clear();
			// Handlers are attached for one run only; Finish detaches them, so a second Start does
			// not add duplicates.
			_comChannel.Eot += HandleComChannelEot;
			_comChannel.RxData += HandleComChannelRxData;
			TransmitNextItem();
		}

		/// <summary>
		/// Aborts the serial communication. 'Finished' will be raised, if aborted.
		/// </summary>
		public void Abort()
		{
			// Only a flag is set here; the run stops at the next packet or job boundary through
			// CheckAbort, which then raises Finished.
			_abort = true;
			_error = ComJobError.AbortedErr;
		}

		/// <summary>
		/// Clears the JobList.
		/// </summary>
		public void ClearJobList()
		{
			if (!_finished)
			{
				throw new InvalidOperationException("ComJobDispatcher not finished");
			}
			_jobList.Clear();
		}

		#endregion

		/// <summary>
		/// Closes the ComJobDispatcher-object, if not used anymore.
		/// </summary>
		private void Finish()
		{
			_finished = true;
			_comChannel.Eot -= HandleComChannelEot;
			_comChannel.RxData -= HandleComChannelRxData;
			OnFinished();
		}

		/// <summary>
		/// Calculates the number of Byte, which should be send.
		/// </summary>
		/// <returns>Number of Bytes of all ComJobs.</returns>
		private int CalcBytesToTransmit()
		{
			int sizeInBytes = 0;

			// Throws if a job's Data is null; an empty list yields 0.
			foreach (ComJob comJob in _jobList)
			{
				sizeInBytes += comJob.Data.Length;
			}
			return sizeInBytes;
		}

		/// <summary>
		/// Adds the data to a queue. If packet size not zero then data will be splitted in chunks
		/// of packet size.
		/// </summary>
		/// <param name="data"></param>
		private void AddToPacketQueue(byte[] data)
		{
			if (PacketSize == PacketSizeNoPackets || data.Length == 0)
			{
				_packetQueue.Enqueue(data);
				return;
			}

			int length = data.Length;
			int startIndex = 0;

			// Example: 2500 bytes with PacketSize 1024 gives packets of 1024, 1024 and 452. Empty
			// data is queued above as a single empty packet.
			while (length > 0)
			{
				int packageSize = (length >= PacketSize) ? PacketSize : length;
				byte[] packet = new byte[packageSize];
				Array.Copy(data, startIndex, packet, 0, packageSize);
				startIndex += packageSize;
				length -= packageSize;
				_packetQueue.Enqueue(packet);
			}
		}

		/// <summary>
		/// Prepares the transmission of the data block. The job index will be incremented.
		/// The data block will be passed to the packet queue.
		/// </summary>
		private void TransmitNextItem()
		{
			int previousJobIndex = _currentJobIndex;
			// Packets of the current job are still pending, so the job index must not advance yet.
			if (_packetQueue.Count > 0)
			{
				if (CheckAbort())
				{
					return;
				}
				TransmitNextPacket();
				return;
			}

			_currentJobIndex++;
			if (_currentJobIndex < _jobList.Count)
			{
				// ComJobFinished for a job is raised only when the next job starts or the list
				// ends, that is, after its response step is over.
				if (previousJobIndex != JOBINDEX_JOBLIST_EMPTY)
				{
					OnComJobFinished(new ComJobDispatcherArgs(_jobList[previousJobIndex]));
				}
				if (CheckAbort())
				{
					return;
				}
				// The response buffer, packet count, received flag, Eot event and port read buffer
				// are all reset before the first packet goes out, so a fast reply cannot be lost
				// or mixed with a previous job.
				_jobList[_currentJobIndex].ClearResponse();
				AddToPacketQueue(_jobList[_currentJobIndex].Data);
				_packetCount = _packetQueue.Count;
				_dataReceived = false;
				_eotCompleteEvent.Reset();
				_comChannel.ClearReadBuffer();
				TransmitNextPacket();
				return;
			}
			// With an empty list the index goes from -1 to 0, no job event is raised, and Finished
			// follows at once.
			if (previousJobIndex != JOBINDEX_JOBLIST_EMPTY)
			{
				OnComJobFinished(new ComJobDispatcherArgs(_jobList[previousJobIndex]));
			}
			Finish();
		}

		/// <summary>
		/// Request serial com channel to send next packet.
		/// </summary>
		private void TransmitNextPacket()
		{
			byte[] packet = _packetQueue.Dequeue();
			_currentPacketSize = packet.Length;
			_comChannel.TransmitAsync(packet, 0, packet.Length);
		}

		/// <summary>
		/// Checks abort flag. If set the ComJobDispatcher-object will be closed.
		/// </summary>
		/// <returns>True if abort flag is set.</returns>
		private bool CheckAbort()
		{
			if (_abort)
			{
				Finish();
				return true;
			}
			return false;
		}

		/// <summary>
		/// End of transmission from serial com channel. Depending on data transmission success
		/// try to transmit next packet or close ComJobDispatcher-object. If for some reason nothing could be send,
		/// close ComJobDispatcher-object.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void HandleComChannelEot(object sender, ComChannelEotResultEventArgs e)
		{
			// A failed transmission ends the run. The event is still set so a thread waiting in
			// the RxData handler or timer callback is released.
			if (!e.Result)
			{
				_error = ComJobError.TransmissionErr;
				Finish();
				_eotCompleteEvent.Set();
				return;
			}
			_packetCount--;
			BytesTransmitted += _currentPacketSize;

			// The event is set only after the last packet of the job has been sent, which tells
			// the RxData and timer paths that sending is complete.
			if (_packetCount <= 0)
			{
				_eotCompleteEvent.Set();
				// A response timeout of 0 means no reply is expected, so the next job starts
				// straight away.
				if (_jobList[_currentJobIndex].ResponseToutms == 0)
				{
					TransmitNextItem();
					return;
				}

				// Check if response from remote station has already been received before
				// Eot-event raised.
				if (!_dataReceived)
				{
					TriggerTout(_jobList[_currentJobIndex].ResponseToutms);
				}
			}
			else
			{
				TransmitNextItem();
			}
		}

		/// <summary>
		/// Input data received. Depending of job-parameter read/check expected response data.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void HandleComChannelRxData(object sender, EventArgs e)
		{
			// Set before the Eot check so a reply arriving ahead of the final Eot suppresses
			// arming the timeout there.
			_dataReceived = true;
			StopTout();

			byte[] data = _comChannel.Read();
			BytesReceived += data.Length;

			// Guards against data that arrives after the index has moved past the last job.
			if (_currentJobIndex >= _jobList.Count)
			{
				return;
			}

			if (_jobList[_currentJobIndex].ResponseToutms != 0)
			{
				_jobList[_currentJobIndex].AddToResponse(data);

				// All expected response bytes received?
				if (_jobList[_currentJobIndex].CheckResponseComplete())
				{
					// Wait until all transmission have been finished, then check expected response in Eot-handler!
					if (_eotCompleteEvent.WaitOne())
					{
						TransmitNextItem();
						return;
					}
				}
				else
				{
					// A partial reply restarts the full timeout for the remaining bytes.
					TriggerTout(_jobList[_currentJobIndex].ResponseToutms);
				}
			}
		}
		#region IDisposable Members

		/// <summary>
		/// Dispose the ComJobDispatcher-object.
		/// </summary>
		public void Dispose()
		{
			//Clean up managed and unmanaged resources
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_toutTimer != null)
					{
						_toutTimer.Dispose();
					}
					_disposed = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Timer callback. Raises timeout.
		/// </summary>
		/// <param name="state"></param>
		private void ToutTimer(object state)
		{
			// Once incremented, TriggerTout refuses to re-arm, so a late RxData cannot restart the
			// timer after it has fired.
			Interlocked.Increment(ref _toutRaised);
			StopTout();
			// Waits until sending has finished, so Finish does not detach handlers while packets
			// are still in flight.
			_eotCompleteEvent.WaitOne();

			ComJobDispatcherArgs args = new ComJobDispatcherArgs(_jobList[_currentJobIndex]);
			OnTimedOut(args);
			Finish();
		}

		/// <summary>
		/// Stop timeout timer.
		/// </summary>
		private void StopTout()
		{
			lock (_syncToutTimer)
			{
				_toutTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Trigger timeout timer.
		/// </summary>
		/// <param name="toutIntervalms">Timeoutinterval in milliseconds.</param>
		private void TriggerTout(int toutIntervalms)
		{
			// The check and re-arm happen under the same lock as StopTout, so a stop and a start
			// cannot interleave.
			lock (_syncToutTimer)
			{
				if (_toutRaised > 0)
				{
					return;
				}
				_toutTimer.Change(toutIntervalms, Timeout.Infinite);
			}
		}

		#region Events
		/// <summary>
		/// The event occurs after the data-transmission of all ComJobs have been finished or aborted.
		/// </summary>
		public event EventHandler<EventArgs> Finished;

		/// <summary>
		/// Raises the event which indicates that the data-transmission of all ComJobs have been finished or aborted.
		/// </summary>
		private void OnFinished()
		{
			if (Finished != null)
			{
				Finished(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The event occurs if the com jobs have been abortet because the respons dates of
		/// jobs have not arrived within timeout time.
		/// </summary>
		public event EventHandler<ComJobDispatcherArgs> TimedOut;

		/// <summary>
		/// Raises the event if the com jobs have been abortet because the respons dates of
		/// jobs have not arrived within timeout time.
		/// </summary>
		/// <param name="eventArgs">Event Arguments</param>
		private void OnTimedOut(ComJobDispatcherArgs eventArgs)
		{
			if (eventArgs == null)
			{
				throw new ArgumentNullException("eventArgs");
			}

			// The error code is set before subscribers run, so handlers already read ToutErr from
			// Error.
			_error = ComJobError.ToutErr;
			if (TimedOut != null)
			{
				TimedOut(this, eventArgs);
			}
		}

		/// <summary>
		/// The event occur if the data from a job have been send.
		/// </summary>
		public event EventHandler<ComJobDispatcherArgs> ComJobFinished;

		/// <summary>
		/// Raises the event if the data from a job have been send.
		/// </summary>
		/// <param name="eventArgs">Event Arguments</param>
		private void OnComJobFinished(ComJobDispatcherArgs eventArgs)
		{
			if (eventArgs == null)
			{
				throw new ArgumentNullException("eventArgs");
			}
	
			if (ComJobFinished != null)
			{
				ComJobFinished(this, eventArgs);
			}
		}
		#endregion

    }
}
