using System;
using System.Collections.Generic;
using System.Linq;

namespace DispManager.Communication
{
    /// <summary>
    /// Provides a queue that allows to fetch items based on the jobs itself.
    /// </summary>
    internal class ComJobQueue
    {
        /// <summary>
        /// The keyed queue.
        /// </summary>
        private Dictionary<ComJobDispatcher, Queue<ComJobQueueItem>> _keyedQueue = new Dictionary<ComJobDispatcher, Queue<ComJobQueueItem>>();

        /// <summary>
        /// Initializes a new instance of the ComJobQueue class.
        /// </summary>
        public ComJobQueue()
        {
        }

        /// <summary>
        /// Enqueues an item into the specified job queue.
        /// </summary>
        /// <param name="comJobDispatcher">The comdispatcher.</param>
        /// <param name="comJobQueueItem">The comJopob queue item.</param>
        public void Enqueue(ComJobDispatcher comJobDispatcher, ComJobQueueItem comJobQueueItem)
        {
            // Every public method locks the dictionary, so enqueue, dequeue and removal from
            // different threads do not interleave.
            lock (_keyedQueue)
            {
                if (comJobDispatcher == null)
                    throw new ArgumentNullException("comJobDispatcher");
                if (comJobQueueItem == null)
                    throw new ArgumentNullException("comJobQueueItem");

                Queue<ComJobQueueItem> queue;
                // The first item for a dispatcher creates its queue; later items append to it.
                if (_keyedQueue.TryGetValue(comJobDispatcher, out queue))
                    queue.Enqueue(comJobQueueItem);
                else
                {
                    queue = new Queue<ComJobQueueItem>();
                    queue.Enqueue(comJobQueueItem);
                    _keyedQueue.Add(comJobDispatcher, queue);
                }
            }
        }

        /// <summary>
        /// Dequeues an item from the specified job queue.
        /// </summary>
        /// <param name="comJobDispatcher">The comdispatcher.</param>
        /// <returns>The dequeued item or <c>null</c>.</returns>
        public ComJobQueueItem Dequeue(ComJobDispatcher comJobDispatcher)
        {
            lock (_keyedQueue)
            {
                if (comJobDispatcher == null)
                    throw new ArgumentNullException("comJobDispatcher");

                Queue<ComJobQueueItem> queue;
                // Returns null both when the dispatcher has no queue and when its queue is empty,
                // so callers cannot tell the two apart.
                if (_keyedQueue.TryGetValue(comJobDispatcher, out queue))
                {
                    ComJobQueueItem comJobQueueItem = null;
                    if (queue.Count > 0)
                        comJobQueueItem = queue.Dequeue();
                    return comJobQueueItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Removes the key for the specified job dispatcher.
        /// </summary>
        /// <param name="comJobDispatcher">The job dispatcher.</param>
        public void Remove(ComJobDispatcher comJobDispatcher)
        {
            lock (_keyedQueue)
            {
                if (comJobDispatcher == null)
                    throw new ArgumentNullException("comJobDispatcher");
                // Drops every pending item for the dispatcher; an unknown dispatcher is ignored.
                if (_keyedQueue.ContainsKey(comJobDispatcher))
                    _keyedQueue.Remove(comJobDispatcher);
            }
        }

        /// <summary>
        /// Removes the key for the specified job dispatcher.
        /// </summary>
        /// <param name="comJobDispatcher">The job dispatcher.</param>
        /// <param name="comClient">The communication client.</param>
        public void Remove(ComJobDispatcher comJobDispatcher, IComClient comClient)
        {
            // Removes only the items for one client, keeping the rest in their original order.
            lock (_keyedQueue)
            {
                if (comJobDispatcher == null)
                    throw new ArgumentNullException("comJobDispatcher");
                if (comClient == null)
                    throw new ArgumentNullException("comClient");
                
                Queue<ComJobQueueItem> queue;
                if (!_keyedQueue.TryGetValue(comJobDispatcher, out queue))
                    return;
                // The queue is rebuilt from a snapshot because Queue cannot remove items from the
                // middle; clients are compared by reference.
                Queue<ComJobQueueItem> newQueue = new Queue<ComJobQueueItem>();
                ComJobQueueItem[] queueItems = queue.ToArray();
                foreach (ComJobQueueItem queueItem in queueItems)
                    if (queueItem.ComClient != comClient)
                        newQueue.Enqueue(queueItem);
                _keyedQueue[comJobDispatcher] = newQueue;
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            lock (_keyedQueue)
            {
                // Discards every dispatcher's pending items at once.
                _keyedQueue.Clear();
            }
        }

    }
}
