/*
 * Sends byte buffers over a TCP channel from ComChannelFactory and keeps them in order with one
 * FIFO queue. Send transmits at once only when the channel is connected, idle and nothing is
 * waiting. Otherwise the buffer is queued, and each end-of-transmission event from the channel
 * dequeues and sends the next item. When the remote side closes, the handler waits
 * ReconnectWaitSec and retries until it reconnects or reaches MaxReconnectAttempts, then raises
 * ReconnectAborted. A manual Disconnect drops the queue and blocks reconnects until ConnectSync or
 * ConnectAsync succeeds again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DispManager.Components.Storage;

namespace DispManager.Communication.TcpSubConnection
{
    /// <summary>
    /// Sends buffers over a TCP channel, queueing them while it is disconnected or busy. One queued
    /// item goes out per end-of-transmission while connected.
    /// </summary>
    class RawTcpSender
    {
        /// <summary>
        /// Any negative MaxReconnectAttempts, this value included, skips the limit check, so
        /// retries go on until a connect succeeds or Disconnect sets the manual flag.
        /// </summary>
        public const int InfiniteConnectAttempts = -1; // unlimited reconnect attempts

        #region event
        /// <summary>
        /// Raised from the ConnectAsync callback whether or not the connection was made; listeners
        /// read Connected to learn the result.
        /// </summary>
        public event EventHandler<EventArgs> ConnectDone;
        protected virtual void OnConnectDone()
        {
            if (ConnectDone != null)
            {
                ConnectDone(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised on the thread that reported the remote close, once the failed-attempt count
        /// reaches the limit.
        /// </summary>
        public event EventHandler<EventArgs> ReconnectAborted;
        protected virtual void OnReconnectAborted()
        {
            if (this.ReconnectAborted != null)
            {
                this.ReconnectAborted(this, EventArgs.Empty);
            }
        }
        #endregion
        #region prop
        public TcpComInfo TcpComInfo { get; private set; }

        public bool Connected
        {
            get { return _tcpComChannel.IsConnected; }
        }

        /// <summary>
        /// The value is multiplied by 1000 for Thread.Sleep, so 3 gives a 3000 ms pause before each
        /// reconnect attempt.
        /// </summary>
        public int ReconnectWaitSec
        {
            get { return _reconnectWaitSec; }
            set 
            {
                if(value < 0)
                {
                    throw new ArgumentOutOfRangeException("has to be >=0");
                }
                _reconnectWaitSec = value; 
            }
        }

        /// <summary>
        /// Not range checked: negative means unlimited, and 0 makes the first remote close abort at
        /// once, because 0 &gt;= 0 passes the limit test before any attempt.
        /// </summary>
        public int MaxReconnectAttempts
        {
            get { return _maxReconnectAttempts; }
            set { _maxReconnectAttempts = value; }
        }
        #endregion
        #region ctor 
        /// <summary>
        /// The close, EOT and receive handlers are attached here, before any connect, so every
        /// channel event from the first connection reaches this instance.
        /// </summary>
        public RawTcpSender(TcpComInfo tcpComInfo)
        {
            if (tcpComInfo == null)
            {
                throw new ArgumentNullException("tcpComInfo");
            }
            this.TcpComInfo = tcpComInfo;

            ComChannelFactory factory = new ComChannelFactory();
            factory.TcpParameter = this.TcpComInfo;
            _tcpComChannel = factory.GetComChannel(ComChannelType.Tcp);
            _tcpComChannel.ClosedByRemoteStation += HandleClosedByRemoteStation;
            _tcpComChannel.Eot += HandleEot;
            _tcpComChannel.RxData += HandleRxData;

            ReconnectWaitSec = 3;  // seconds
            MaxReconnectAttempts = 5; // Attempts to reconnect
        }
        #endregion

        #region public methods
        /// <summary>
        /// Blocks the caller during Connect. After a manual disconnect, including the initial
        /// state, it sends the head of the queue so buffers submitted while offline start flowing;
        /// the rest follow one per EOT.
        /// </summary>
        public bool ConnectSync()
        {
            bool isConnected = _tcpComChannel.Connect();
            if (isConnected)
            {
                _reconnectAttempts = 0; // init connect attempts
                if (_manuallyDisconnected)
                {
                    TransmitNextItem();
                }
                _manuallyDisconnected = false;
            }
            return isConnected;
        }

        public void ConnectAsync()
        {
            // Connect runs on a thread-pool thread through the delegate's BeginInvoke; the
            // delegate itself is passed as state so the callback can call EndInvoke on it.
            Func<bool> target = _tcpComChannel.Connect;
            target.BeginInvoke(ConnectAsyncDone, target);
        }

        /// <summary>
        /// Buffers still queued are discarded. The flag stops HandleClosedByRemoteStation from
        /// reconnecting and makes the next successful connect resume sending.
        /// </summary>
        public void Disconnect()
        {
            _tcpComChannel.Disconnect();

            // reset _sendQueue
            _manuallyDisconnected = true;
            lock (_syncSendQueue)
            {
                ClearSendQueue();
            }            
        }

        public void Send(byte[] buffer)
        {
            // A null buffer throws NullReferenceException when Length is read.
            Send(buffer, 0, buffer.Length);
        }

        public void Send(byte[] buffer, int offset, int count)
        {
            lock (_syncSendQueue)
            {
                // The non-empty-queue test keeps order: a new buffer never overtakes queued ones
                // even when the channel is free. The lock makes this check and the send or enqueue
                // one step with respect to TransmitNextItem.
                if( (!_tcpComChannel.IsConnected) ||
                    _tcpComChannel.IsBusy ||
                    (SendItemsCount() != 0) )
                {
                    // channel is busy
                    // queue job
                    EnqueueSendItem(new SendItem(buffer, offset, count));
                }
                else
                {
                    _tcpComChannel.TransmitAsync(buffer, offset, count);
                }
            }
        }
        #endregion

        #region eventhandling
        /// <summary>
        /// Runs on the pool thread and applies the same success handling as ConnectSync before
        /// raising ConnectDone.
        /// </summary>
        void ConnectAsyncDone(IAsyncResult ar)
        {
            try
            {
                Func<bool> target = ar.AsyncState as Func<bool>;
                bool connected = target.EndInvoke(ar);
                if (connected)
                {
                    _reconnectAttempts = 0; // init connect attempts
                    if (_manuallyDisconnected)
                    {
                        TransmitNextItem();
                    }
                    _manuallyDisconnected = false;
                }
                OnConnectDone();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns false when the queue is empty. The lock keeps the dequeue and transmit from
        /// interleaving with Send.
        /// </summary>
        bool TransmitNextItem()
        {
            lock (_syncSendQueue)
            {
                if (SendItemsCount() == 0)
                {
                    return false;
                }

                SendItem item = DequeueSendItem();
                _tcpComChannel.TransmitAsync(item.Buffer, item.Offset, item.Count);
                return true;
            }
        }

        /// <summary>
        /// Calls Read on each receive notification and keeps nothing from it in this class.
        /// </summary>
        void HandleRxData(object sender, EventArgs e)
        {
            _tcpComChannel.Read();
        }

        void HandleEot(object sender, ComChannelEotResultEventArgs e)
        {
            // A failed transmission on a lost connection does not advance the queue. The remaining
            // items wait for the reconnect; while the connection stays open they go on at once.
            if (!e.Result && !_tcpComChannel.IsConnected)
            {
                // error handling, nothing to do here
                return;
            }

            TransmitNextItem();
        }

        /// <summary>
        /// Runs on the thread that raised the close event and blocks it through every wait and
        /// attempt. With the defaults (5 attempts, 3 s), five failed connects each follow a 3 s
        /// sleep; the count then reaches 5 and ReconnectAborted is raised.
        /// </summary>
        void HandleClosedByRemoteStation(object sender, ComChannelClosedEventArgs e)
        {
        retry:
            if (_manuallyDisconnected)
            {
                return;
            }

            // Infinite connect Attempts ?
            if ((MaxReconnectAttempts >= 0) &&
                (_reconnectAttempts >= MaxReconnectAttempts))
            {
                OnReconnectAborted();
                return;  // abort
            }

            // The manual flag is false here, so ConnectSync does not touch the queue and the head
            // item is sent below after a successful reconnect.
            System.Threading.Thread.Sleep(ReconnectWaitSec*1000); // this is no goog solution to wait for the client
            // open the virtual serial port at remote location
            // it would be better to transmit to the "virtual port" with
            // an retransmit timeout

            if (ConnectSync())
            {
                // connect again successfull
                // transmit lost data again
                TransmitNextItem();
            }
            else
            {
                // sometimes there is no condition for setting ReconnectAborted exception
                // i.e. MaxReconnctAttempt = 0 : wrong usage 
                _reconnectAttempts++; // prevent endless loum

                // connect not successfull, try again
                goto retry;
            }
        }
        #endregion

        #region members
        IComChannel _tcpComChannel;
        /// <summary>
        /// Counts consecutive failed reconnects; it is reset only by a successful connect.
        /// </summary>
        private int _reconnectAttempts;
     
        private int _reconnectWaitSec;
        private int _maxReconnectAttempts;
       
        Queue<SendItem> _sendQueue = new Queue<SendItem>();
        /// <summary>
        /// Guards check-and-act sequences on the queue. The helpers also lock _sendQueue, and each
        /// caller takes _syncSendQueue first, so the two locks are always taken in the same order.
        /// </summary>
        object _syncSendQueue = new object();
        /// <summary>
        /// True at start, so the first successful connect sends anything queued before it, and a
        /// remote close before then starts no reconnect.
        /// </summary>
        bool _manuallyDisconnected = true; // init : manually disconnect !
        #endregion
        #region helpers
        void EnqueueSendItem(SendItem item)
        {
            lock (_sendQueue)
            {
                _sendQueue.Enqueue(item);
            }
        }

        SendItem DequeueSendItem()
        {
            lock (_sendQueue)
            {
                return _sendQueue.Dequeue();
            }  
        }

        void ClearSendQueue()
        {
            lock (_sendQueue)
            {
                _sendQueue.Clear();
            }  
        }

        int SendItemsCount()
        {
            lock (_sendQueue)
            {
                return _sendQueue.Count;
            }  
        }
        #endregion
        #region class SendItem
        /// <summary>
        /// Holds a reference to the caller's array, not a copy, so the caller must leave those
        /// bytes unchanged until the item has been transmitted.
        /// </summary>
        class SendItem
        {
            #region prop
            public Byte[] Buffer { get; private set; }
            public int Offset { get; private set; }
            public int Count { get; private set; }
            #endregion
            #region ctor
            public SendItem(Byte[] buffer, int offset, int count)
            {
                this.Buffer = buffer;
                this.Offset = offset;
                this.Count = count;
            }
            #endregion
        }
        #endregion
    }
}
