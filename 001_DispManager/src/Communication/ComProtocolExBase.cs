using System;
using System.Threading;

namespace DispManager.Communication
{
    /// <summary>
    /// Implements basic properties and methods to use ComEx.
    /// </summary>
    internal class ComProtocolExBase : IComProtocolEx
    {
        #region data members
        /// <summary>
        /// The event handler used to communicate with attached components.
        /// </summary>
        private EventHandler<EventArgs> _finished;
        // Members linked to interface properties
        protected int _mainComChannelKey;
        /// <summary>
        /// Text converts to bytes with code page 437 unless a derived class changes it.
        /// </summary>
        protected int _codePage = 437;
        /// <summary>
        /// A command response is awaited 10000 ms (10 s) by default.
        /// </summary>
        protected int _responseToutms = 10000;
        #endregion data members ------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="ComProtocolExBase" /> class.
        /// </summary>
        public ComProtocolExBase()
        {
            // One key slot by default; SetComChannels requires exactly as many channels as there
            // are keys.
            this.ComChannelKeys = new int[1];
            // Default data chunk size of 1500 bytes.
            this.PacketSize = 1500;
            this.Result = TransferResult.Success;
            this.ProgressAvailable = false;
            this.DisconnectRequired = false;
        }

        #region IComProtocol properties ----------------

        /// <summary>
        /// Gets or sets The key to the main ComChannel to be used by 
        /// protocol implementation. 
        /// </summary>
        /// <value>
        /// The main COM channel key.
        /// </value>
        public virtual int MainComChannelKey
        {
            get { return _mainComChannelKey; }
            set
            {
                _mainComChannelKey = value;
                // Keeps slot 0 of ComChannelKeys in step with the main key.
                this.ComChannelKeys[0] = _mainComChannelKey;
            }
        }

        /// <summary>
        /// Gets or sets the command response timeout in milliseconds.
        /// </summary>
        /// <value>
        /// The response timeout in milliseconds.
        /// </value>
        public virtual int ResponseToutms
        {
            get { return _responseToutms; }
            set
            {
                // Zero or negative timeouts are rejected.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("ResponseToutms <=0");
                _responseToutms = value;
            }
        }

        /// <summary>
        /// Gets or sets the TransferMode to be used by the protocol.
        /// </summary>
        /// <value>
        /// The transfer mode.
        /// </value>
        public virtual TransferMode TransferMode { get; set; }

        #endregion


        #region IComProtocolEx Properties --------------

        /// <summary>
        /// Gets the com channel keys used by protocol implementation.
        /// </summary>
        /// <value>
        /// The com channel keys.
        /// </value>
        public int[] ComChannelKeys { get; protected set; }

        /// <summary>
        /// Gets the com channels used by protocol implementation.
        /// </summary>
        /// <value>
        /// The com channels.
        /// </value>
        public ComJobDispatcher[] ComChannels { get; protected set; }

        /// <summary>
        /// Gets the ComChannel currently used.
        /// </summary>
        /// <value>
        /// The active COM channel.
        /// </value>
        public ComJobDispatcher ActiveComChannel { get; protected set; }

        #endregion IComProtocolEx Properties ---------

        #region IComProtocolcExp properties ----------------

        /// <summary>
        /// Gets or sets the size of a single data chunk that can be processed at
        /// one iteration.
        /// </summary>
        /// <value>
        /// Size of the packet .
        /// </value>
        public virtual int PacketSize { get;set; }

        /// <summary>
        /// Gets the result of the ComProtocol instance.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public TransferResult Result { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether to show progress bar in ui or not.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if progress is available; otherwise, <c>false</c>.
        /// </value>
        public bool ProgressAvailable { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a reconnect of the modem is needed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if modem disconnect is required; otherwise, <c>false</c>.
        /// </value>
        public bool DisconnectRequired { get; protected set; }

        /// <summary>
        /// Gets the number of bytes that will be transmitted.
        /// </summary>
        /// <remarks>use in combination with TransferProgress event</remarks>
        /// <value>
        /// The number of bytes to transmit.
        /// </value>
        /// <exception cref="System.InvalidOperationException">No ComChannel available</exception>
        public virtual int BytesToTransmit
        {
            get
            {
                // The byte counters read channel 0 only and need SetComChannels to have run first.
                if (this.ComChannels == null)
                    throw new InvalidOperationException("No ComChannel available");
                return this.ComChannels[0].BytesToTransmit;
            }
        }

        /// <summary>
        /// Gets the number of bytes that is actual tansmitted.
        /// </summary>
        /// <value>
        /// The number of bytes to transmitted.
        /// </value>
        /// <exception cref="System.InvalidOperationException">No ComChannel available</exception>
        public virtual int BytesTransmitted
        {
            get
            {
                if (this.ComChannels == null)
                    throw new InvalidOperationException("No ComChannel available");
                return this.ComChannels[0].BytesTransmitted;
            }
        }

        /// <summary>
        /// Gets the number of bytes that has been received so far.
        /// </summary>
        /// <remarks>use in combination together with TransferProgress event</remarks>
        /// <value>
        /// The bytes received.
        /// </value>
        /// <exception cref="System.InvalidOperationException">No ComChannel available</exception>
        public virtual int BytesReceived
        {
            get
            {
                if (this.ComChannels == null)
                    throw new InvalidOperationException("No ComChannel available");
                return this.ComChannels[0].BytesReceived;
            }
        }
        #endregion

        /// <summary>
        /// Associates the instance with a array of ComJobDispatchers (ComJobQueues).
        /// Essential to use the object.
        /// </summary>
        /// <param name="comChannels">The COM channels.</param>
        /// <exception cref="System.ArgumentNullException">comChannels</exception>
        /// <exception cref="System.ArgumentException">comChannels.Length != ComChannelKeys.Length</exception>
        /// <exception cref="System.ArgumentException">comChannels Element == null</exception>
        public void SetComChannels(ComJobDispatcher[] comChannels)
        {
            if (comChannels == null)
                throw new ArgumentNullException("comChannels");
            // A length mismatch is rejected before any assignment, so a failed call leaves the
            // previous channels in place.
            if (comChannels.Length != ComChannelKeys.Length)
                throw new ArgumentException("comChannels.Length != ComChannelKeys.Length");
            foreach (ComJobDispatcher cje in comChannels)
            {
                if (cje == null)
                    throw new ArgumentNullException("comChannels Element == null");
            }

            this.ComChannels = comChannels;
            // The first channel becomes the active one, and the hook runs only after channels are
            // set.
            this.ActiveComChannel = this.ComChannels[0];
            SetComChannelsHook();
        }

        /// <summary>
        /// Prepares and activates the protocol.
        /// </summary>
        /// <remarks>Call this method to start driving the jobs of this protocoll.
        /// The caching occurs before driving. This clears the cache.</remarks>
        public virtual void Start()
        {
            // Subscribes before starting so no finish or timeout event from channel 0 is missed.
            AttachComChannel(this.ComChannels[0]);
            this.ComChannels[0].Start();
        }

        /// <summary>
        /// Aborts the processing of all jobs.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">No ComChannel available</exception>
        public virtual void Abort()
        {
            if (this.ComChannels == null)
                throw new InvalidOperationException("No ComChannel available");
            this.ComChannels[0].Abort();
        }

        #region IComProtocolEx Events ------------------

        /// <summary>
        /// Occurs when the protocol processing is finished.
        /// </summary>
        public event EventHandler<EventArgs> Finished
        {
            add
            {
                // Adds the handler with a compare-and-swap loop: when another thread changed the
                // list meanwhile, the exchange fails and the combine is retried on the new list,
                // so no subscription is lost.
                EventHandler<EventArgs> eventHandler = _finished;
                EventHandler<EventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref _finished, value2, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                // Removal uses the same retry loop so concurrent add and remove calls cannot
                // overwrite each other.
                EventHandler<EventArgs> eventHandler = _finished;
                EventHandler<EventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref _finished, value2, comparand);
                } while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Raises the <see cref="Finished" /> event.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Finished Event must have a listener.</exception>
        protected void OnFinished()
        {
            // Raising without a subscriber throws, so a listener must attach before Start.
            if (_finished == null)
                throw new InvalidOperationException("Finished Event must have a listener.");
            // Copies the delegate to a local before calling it, so a concurrent unsubscribe cannot
            // leave a null between check and call.
            EventHandler<EventArgs> Handler = _finished;
            Handler(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Called after SetComChannel is executed.
        /// </summary>
        protected virtual void SetComChannelsHook()
        { }

        /// <summary>
        /// Subscribes to a ComJobDispatcher instance.
        /// </summary>
        /// <param name="comJobDispatcher">The COM job dispatcher.</param>
        protected void AttachComChannel(ComJobDispatcher comJobDispatcher)
        {
            comJobDispatcher.Finished += ComJobDispatcher_Finished;
            comJobDispatcher.TimedOut += ComJobDispatcher_TimedOut;
            comJobDispatcher.ComJobFinished += ComJobDispatcher_ComJobFinished;
        }

        /// <summary>
        /// Unsubscribes from a ComJonDispatcher instance.
        /// </summary>
        /// <param name="comJobDispatcher">The COM job dispatcher.</param>
        protected void DetachComChannel(ComJobDispatcher comJobDispatcher)
        {
            comJobDispatcher.Finished -= ComJobDispatcher_Finished;
            comJobDispatcher.TimedOut -= ComJobDispatcher_TimedOut;
            comJobDispatcher.ComJobFinished -= ComJobDispatcher_ComJobFinished;
        }

        /// <summary>
        /// Called when a com jobs processing is finished. Used for providing
        /// the process reults.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ComJobDispatcherArgs" /> instance containing the event data.</param>
        protected virtual void ComJobDispatcher_ComJobFinished(object sender, ComJobDispatcherArgs e)
        {
            ComJobDispatcher cjd = (ComJobDispatcher)sender;
        }

        /// <summary>
        /// Called when a com job has timed out.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ComJobDispatcherArgs" /> instance containing the event data.</param>
        protected virtual void ComJobDispatcher_TimedOut(object sender, ComJobDispatcherArgs e)
        {
            ComJobDispatcher cjd = (ComJobDispatcher)sender;
        }

        /// <summary>
        /// Called when the ComJobDispatcher is finished.
        /// Maps ComJobError to TransferResult and invokes the EventHandler <see cref="OnFinished"/><see cref="ComJobDispatcher_FinishedHook"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        protected virtual void ComJobDispatcher_Finished(object sender, EventArgs e)
        {
            ComJobDispatcher cjd = (ComJobDispatcher)sender;
            // Unsubscribes first so later events from the dispatcher no longer reach this
            // protocol.
            DetachComChannel(this.ComChannels[0]);

            // Set protocol specific result of Comm Session
            this.Result = EvaluateComChannelResult(this.ComChannels[0]);

            // The hook may overwrite Result before listeners are told the protocol has finished.
            ComJobDispatcher_FinishedHook(sender);
            OnFinished();
        }

        /// <summary>
        /// Evaluates the result of the ComJobDispatcher instance.
        /// </summary>
        /// <param name="comJobDispatcher">The COM job dispatcher.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException">ComJobError</exception>
        protected TransferResult EvaluateComChannelResult(ComJobDispatcher comJobDispatcher)
        {
            // Any error kind outside the four mapped ones throws instead of returning a result.
            if (comJobDispatcher.Error == ComJobError.OK)
                return TransferResult.Success;
            else if (comJobDispatcher.Error == ComJobError.AbortedErr)
                return TransferResult.ExtAborted;
            else if (comJobDispatcher.Error == ComJobError.ToutErr)
                return TransferResult.ToutErr;
            else if (comJobDispatcher.Error == ComJobError.TransmissionErr)
                return TransferResult.TransmissionErr;
            else
                throw new NotImplementedException("ComJobError");
        }
        /// <summary>
        /// Called after <see cref="ComJobDispatcher_Finished" />. Intended to be overwritten
        /// by inheriting classes to add members used for result evaluation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual void ComJobDispatcher_FinishedHook(object sender)
        { }
    }
}
