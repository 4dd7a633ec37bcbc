/*
 * Shares communication channels among clients and hands their job dispatchers to one holder at a
 * time. Each client registers integer keys against a dispatcher. Clients whose keys point at the
 * same dispatcher are related, and they share connect and disconnect notifications.
 * RequestComChannel either grants a whole set of dispatchers at once or queues the request.
 * ReleaseComChannel and DeregisterClient free a dispatcher and grant the first queued request that
 * now fits, calling that client back on a thread-pool thread. The request queue and the busy map
 * are changed only under _syncComChannelRequest.
 */
namespace DispManager.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class ComChannelManager : IDisposable
    {
        private bool _disposed = false;
        /// <summary>
        /// For each client, the map from its own keys to dispatchers. Keys of one client or of
        /// different clients can map to the same dispatcher when the creator reported an equal
        /// channel.
        /// </summary>
        private Dictionary<IComChannelClient, Dictionary<int, ComJobDispatcher>> _comClient = new Dictionary<IComChannelClient, Dictionary<int, ComJobDispatcher>>();
        /// <summary>
        /// Every channel created through RegisterClient, handed to creators so they can match an
        /// existing one; a channel leaves this list only when its last sharing client deregisters.
        /// </summary>
        private List<IComChannel> _comChannels = new List<IComChannel>();
        /// <summary>
        /// Maps each channel to its single dispatcher, kept in step with _comChannels by
        /// AddComChannel and RemoveComChannel.
        /// </summary>
        private Dictionary<IComChannel, ComJobDispatcher> _comJobDispatcher = new Dictionary<IComChannel, ComJobDispatcher>();
        /// <summary>
        /// Dispatchers currently granted, each with the client holding it; a dispatcher absent here
        /// is free.
        /// </summary>
        private Dictionary<ComJobDispatcher, IComChannelClient> _busyComJobDispatcher = new Dictionary<ComJobDispatcher, IComChannelClient>();
        /// <summary>
        /// Ungranted requests in arrival order. GetNextRequestItem grants the first one that fits,
        /// so a later request can pass an earlier one whose dispatchers are still busy.
        /// </summary>
        private List<RequestItem> _requestQueue = new List<RequestItem>();
        private object _syncComChannelRequest = new object();

        public event EventHandler<CommunicationClosedEventArgs> ClosedByRemoteStation;

        public ComChannelManager()
        {
        }

        /// <summary>
        /// All-or-nothing: marks each requested dispatcher busy for the client, but at the first
        /// one already busy it rolls back those it just marked and returns an empty array. For keys
        /// {1,2}, where 2's dispatcher is held, 1 is added and then removed, giving length 0. Two
        /// keys that map to the same dispatcher also fail, because the second sees it already
        /// marked. An empty key array gives an empty result, which callers read as not granted.
        /// </summary>
        private ComJobDispatcher[] AllocateComChannel(IComChannelClient client, int[] comChannelKeys)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (comChannelKeys == null)
            {
                throw new ArgumentNullException("comChannelKeys");
            }
            List<ComJobDispatcher> list = new List<ComJobDispatcher>();
            lock (this._syncComChannelRequest)
            {
                for (int i = 0; i < comChannelKeys.Length; i++)
                {
                    ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKeys[i]);
                    if (!this._busyComJobDispatcher.ContainsKey(comChannel))
                    {
                        this._busyComJobDispatcher.Add(comChannel, client);
                        list.Add(comChannel);
                        continue;
                    }
                    foreach (ComJobDispatcher dispatcher in list)
                    {
                        this._busyComJobDispatcher.Remove(dispatcher);
                    }
                    list.Clear();
                    break;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Disconnects the channel, disposes it if it implements IDisposable, then disposes the
        /// dispatcher; neither should be used afterwards.
        /// </summary>
        private void CleanUpComChannel(ComJobDispatcher comJobDispatcher)
        {
            IComChannel comChannel = comJobDispatcher.ComChannel;
            IDisposable disposable = comJobDispatcher.ComChannel as IDisposable;
            comChannel.Disconnect();
            if (disposable != null)
            {
                disposable.Dispose();
            }
            comJobDispatcher.Dispose();
        }

        /// <summary>
        /// Drops every queued request of this client that names the key, even if it also names
        /// other keys, and returns whether any was dropped. Matches are collected first and removed
        /// afterwards, because a List cannot change while it is being enumerated.
        /// </summary>
        private bool CleanUpRequest(IComChannelClient client, int comChannelKey)
        {
            List<RequestItem> list;
            lock (this._syncComChannelRequest)
            {
                list = new List<RequestItem>();
                foreach (RequestItem item in this._requestQueue)
                {
                    if (item.Client == client)
                    {
                        foreach (int key in item.ComChannelKeys)
                        {
                            if (key == comChannelKey)
                            {
                                list.Add(item);
                                break;
                            }
                        }
                    }
                }
                foreach (RequestItem request in list)
                {
                    this._requestQueue.Remove(request);
                }
            }
            return (list.Count != 0);
        }

        /// <summary>
        /// Tells each client with a key on the closed channel that it is disconnected, then raises
        /// the manager's own event, passing the Gracefully flag through. GetComChannelClient yields
        /// one key per client, so a client with two keys on the channel is told only once.
        /// </summary>
        private void ComChannel_ClosedByRemoteStation(object sender, ComChannelClosedEventArgs e)
        {
            IComChannel comChannel = (IComChannel) sender;
            int[] relatedComChannelKeys = null;
            IComChannelClient[] comChannelClient = this.GetComChannelClient(comChannel, out relatedComChannelKeys);
            for (int i = 0; i < comChannelClient.Length; i++)
            {
                comChannelClient[i].HandleConnectionStateChanged(false, relatedComChannelKeys[i]);
            }
            this.OnClosedByRemoteStation(new CommunicationClosedEventArgs(comChannel, e.Gracefully));
        }

        /// <summary>
        /// Connects a channel given directly and reports the outcome for every registered key on it
        /// across all clients. The channel must be one created through RegisterClient. Unlike the
        /// key-based overload, it calls Connect even when the channel is already connected.
        /// </summary>
        public bool Connect(IComChannel comChannel)
        {
            if (comChannel == null)
            {
                throw new ArgumentNullException("comChannel");
            }
            if (this._comChannels.Find(c => c == comChannel) == null)
            {
                throw new InvalidOperationException("comChannel not found");
            }
            bool connected = comChannel.Connect();
            foreach (KeyValuePair<IComChannelClient, Dictionary<int, ComJobDispatcher>> pair in this._comClient)
            {
                foreach (KeyValuePair<int, ComJobDispatcher> keyDispatcher in pair.Value)
                {
                    if (keyDispatcher.Value.ComChannel == comChannel)
                    {
                        pair.Key.HandleConnectionStateChanged(connected, keyDispatcher.Key);
                    }
                }
            }
            return connected;
        }

        /// <summary>
        /// If the channel is already connected, only the caller is told. Otherwise it connects,
        /// then notifies the caller for this key and every related client for each of its keys on
        /// the same dispatcher; the caller's other keys on that dispatcher are not notified.
        /// </summary>
        public bool Connect(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("comClient");
            }
            ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
            if (comChannel.ComChannel.IsConnected)
            {
                client.HandleConnectionStateChanged(true, comChannelKey);
                return true;
            }
            bool connected = comChannel.ComChannel.Connect();
            client.HandleConnectionStateChanged(connected, comChannelKey);
            IComChannelClient[] relatedClients = this.GetRelatedClients(client, comChannelKey);
            foreach (IComChannelClient relatedClient in relatedClients)
            {
                foreach (int key in this.GetClientKeys(relatedClient, comChannel))
                {
                    relatedClient.HandleConnectionStateChanged(connected, key);
                }
            }
            return connected;
        }

        /// <summary>
        /// An unknown client or key throws InvalidOperationException from GetComChannel, as in
        /// ComChannelDescription and IsConnected.
        /// </summary>
        public string ComChannelConnectError(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
            return comChannel.ComChannel.ConnectError;
        }

        public string ComChannelDescription(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
            return comChannel.ComChannel.Description;
        }

        /// <summary>
        /// Runs once; it tears down every channel and its dispatcher, but leaves the registrations
        /// and the request queue as they are.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed && disposing)
            {
                this._disposed = true;
                foreach (ComJobDispatcher dispatcher in this._comJobDispatcher.Values)
                {
                    this.CleanUpComChannel(dispatcher);
                }
            }
        }

        /// <summary>
        /// Closes the link only when no other client still reports itself connected on it. With no
        /// related clients it disconnects at once. Otherwise it asks each related client's
        /// IsConnected for each of its keys on the dispatcher. For example, if A and B share a
        /// dispatcher and B.IsConnected(keyB) is true, the link stays up and only A is told.
        /// </summary>
        public void Disconnect(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            IComChannelClient[] relatedClients = this.GetRelatedClients(client, comChannelKey);
            if (relatedClients.Length == 0)
            {
                ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
                comChannel.ComChannel.Disconnect();
            }
            else
            {
                ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
                bool otherConnected = false;
                foreach (IComChannelClient relatedClient in relatedClients)
                {
                    if (Array.Exists(this.GetClientKeys(relatedClient, comChannel), relatedClient.IsConnected))
                    {
                        otherConnected = true;
                        break;
                    }
                }
                if (!otherConnected)
                {
                    comChannel.ComChannel.Disconnect();
                }
            }
            // The caller is told it is disconnected even when the link was left open for others.
            client.HandleConnectionStateChanged(false, comChannelKey);
        }

        /// <summary>
        /// Forces the link down whatever other clients think, then notifies the caller for its key
        /// and each related client for each of its keys on that dispatcher.
        /// </summary>
        public void DisconnectAll(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
            comChannel.ComChannel.Disconnect();
            client.HandleConnectionStateChanged(false, comChannelKey);
            IComChannelClient[] relatedClients = this.GetRelatedClients(client, comChannelKey);
            foreach (IComChannelClient relatedClient in relatedClients)
            {
                foreach (int key in this.GetClientKeys(relatedClient, comChannel))
                {
                    relatedClient.HandleConnectionStateChanged(false, key);
                }
            }
        }

        /// <summary>
        /// Frees the dispatcher only if this client holds it, then tries to grant a queued request.
        /// The grant runs as a pool work item, so the client's handler does not run on the
        /// releasing thread.
        /// </summary>
        private void ReleaseBusyDispatcher(IComChannelClient client, ComJobDispatcher comJobDispatcher)
        {
            RequestItem requestItem = null;
            bool granted = false;
            ComJobDispatcher[] comChannels = null;
            lock (this._syncComChannelRequest)
            {
                if (!this._busyComJobDispatcher.ContainsKey(comJobDispatcher))
                {
                    return;
                }
                if (this._busyComJobDispatcher[comJobDispatcher] != client)
                {
                    return;
                }
                this._busyComJobDispatcher.Remove(comJobDispatcher);
                granted = this.GetNextRequestItem(out requestItem, out comChannels);
            }
            if (granted)
            {
                RequestedComChannelThreadInfo stateInfo = new RequestedComChannelThreadInfo(requestItem.Client, requestItem.ComChannelKeys, comChannels);
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.HandleRequestedComChannelThread), stateInfo);
            }
        }

        /// <summary>
        /// Walks the queue in order and tries AllocateComChannel on each request. The first success
        /// is removed from the queue, and its dispatchers, already marked busy for that client, are
        /// returned. Callers that already hold the lock can enter it again, because Monitor locks
        /// are reentrant. When nothing fits, requestItem is null and callers ignore comChannels.
        /// </summary>
        private bool GetNextRequestItem(out RequestItem requestItem, out ComJobDispatcher[] comChannels)
        {
            requestItem = null;
            comChannels = null;
            lock (this._syncComChannelRequest)
            {
                foreach (RequestItem item in this._requestQueue)
                {
                    comChannels = this.AllocateComChannel(item.Client, item.ComChannelKeys);
                    if (comChannels.Length != 0)
                    {
                        requestItem = item;
                        break;
                    }
                }
                if (requestItem != null)
                {
                    this._requestQueue.Remove(requestItem);
                }
            }
            return (requestItem != null);
        }

        /// <summary>
        /// Resolves a client and key to their dispatcher, throwing InvalidOperationException for an
        /// unregistered client or an unknown key; most public members depend on these throws.
        /// </summary>
        private ComJobDispatcher GetComChannel(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("comClient");
            }
            Dictionary<int, ComJobDispatcher> dictionary = null;
            if (!this._comClient.TryGetValue(client, out dictionary))
            {
                throw new InvalidOperationException("comChannelClient not registered");
            }
            ComJobDispatcher dispatcher = null;
            if (!dictionary.TryGetValue(comChannelKey, out dispatcher))
            {
                throw new InvalidOperationException("comChannelKey not found " + comChannelKey.ToString());
            }
            return dispatcher;
        }

        /// <summary>
        /// Returns parallel arrays: each client with a key on this channel and, at the same index,
        /// the first such key found for it.
        /// </summary>
        private IComChannelClient[] GetComChannelClient(IComChannel comChannel, out int[] comChannelKeys)
        {
            if (comChannel == null)
            {
                throw new ArgumentNullException("comChannel");
            }
            List<IComChannelClient> list = new List<IComChannelClient>();
            List<int> keys = new List<int>();
            foreach (KeyValuePair<IComChannelClient, Dictionary<int, ComJobDispatcher>> pair in this._comClient)
            {
                foreach (KeyValuePair<int, ComJobDispatcher> keyDispatcher in pair.Value)
                {
                    if (keyDispatcher.Value.ComChannel == comChannel)
                    {
                        list.Add(pair.Key);
                        keys.Add(keyDispatcher.Key);
                        break;
                    }
                }
            }
            comChannelKeys = keys.ToArray();
            return list.ToArray();
        }

        /// <summary>
        /// Lists the other clients that have at least one key on the same dispatcher as this client
        /// and key. An unknown client or key gives an empty array instead of throwing.
        /// </summary>
        private IComChannelClient[] GetRelatedClients(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            List<IComChannelClient> list = new List<IComChannelClient>();
            if (!this._comClient.ContainsKey(client))
            {
                return list.ToArray();
            }
            Dictionary<int, ComJobDispatcher> dictionary = this._comClient[client];
            if (!dictionary.ContainsKey(comChannelKey))
            {
                return list.ToArray();
            }
            ComJobDispatcher dispatcher = dictionary[comChannelKey];
            foreach (KeyValuePair<IComChannelClient, Dictionary<int, ComJobDispatcher>> pair in this._comClient)
            {
                if (pair.Key != client)
                {
                    foreach (KeyValuePair<int, ComJobDispatcher> keyDispatcher in pair.Value)
                    {
                        if (keyDispatcher.Value == dispatcher)
                        {
                            list.Add(pair.Key);
                            break;
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns all keys of the client that map to the dispatcher; the client must be
        /// registered, or the indexer throws KeyNotFoundException.
        /// </summary>
        private int[] GetClientKeys(IComChannelClient client, ComJobDispatcher dispatcher)
        {
            List<int> list = new List<int>();
            foreach (KeyValuePair<int, ComJobDispatcher> pair in this._comClient[client])
            {
                if (pair.Value == dispatcher)
                {
                    list.Add(pair.Key);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Pool-thread callback that hands a granted request's dispatchers to its client, in the
        /// order of its keys.
        /// </summary>
        private void HandleRequestedComChannelThread(object stateInfo)
        {
            RequestedComChannelThreadInfo info = (RequestedComChannelThreadInfo) stateInfo;
            info.Client.HandleRequestedComChannel(info.ComChannels, info.ComChannelKeys);
        }

        public bool IsConnected(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            ComJobDispatcher comChannel = this.GetComChannel(client, comChannelKey);
            return comChannel.ComChannel.IsConnected;
        }

        private void OnClosedByRemoteStation(CommunicationClosedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Copies the handler to a local so that a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<CommunicationClosedEventArgs> closedByRemoteStation = this.ClosedByRemoteStation;
            if (closedByRemoteStation != null)
            {
                closedByRemoteStation(this, e);
            }
        }

        /// <summary>
        /// Asks the creator whether an existing channel matches. A new channel gets its own
        /// dispatcher, is recorded and is subscribed for remote-close events. An equal channel
        /// reuses its stored dispatcher, which makes this client related to the others on it. A
        /// busy channel throws. Registering a key the client already has throws from
        /// Dictionary.Add.
        /// </summary>
        public void RegisterClient(IComChannelClient client, IComChannelCreator comChannelCreator, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (comChannelCreator == null)
            {
                throw new ArgumentNullException("comChannelCreator");
            }
            IComChannel comChannel = null;
            ComChannelExist exist = comChannelCreator.IsComChannelExistentEx(this._comChannels, out comChannel);
            if (exist == ComChannelExist.NewComChannel)
            {
                comChannel = comChannelCreator.GetComChannel();
                ComJobDispatcher comJobDispatcher = new ComJobDispatcher(comChannel);
                this.AddRegistration(client, comJobDispatcher, comChannelKey);
                this.AddComChannel(comJobDispatcher);
                comChannel.ClosedByRemoteStation += new EventHandler<ComChannelClosedEventArgs>(this.ComChannel_ClosedByRemoteStation);
            }
            else if (exist == ComChannelExist.EqualComChannel)
            {
                // Throws KeyNotFoundException if the creator returns a channel that was not
                // created through this manager.
                ComJobDispatcher comJobDispatcher = this._comJobDispatcher[comChannel];
                this.AddRegistration(client, comJobDispatcher, comChannelKey);
            }
            else if (exist == ComChannelExist.ComChannelBusy)
            {
                throw new InvalidOperationException("ComChannel allready in use");
            }
        }

        /// <summary>
        /// Returns silently for an unknown client or key. If no other client shares the dispatcher,
        /// the channel is also removed and torn down; otherwise only this key's mapping goes.
        /// Afterwards the client's queued requests naming the key are dropped, and if the client
        /// held the dispatcher it is freed for the next queued request.
        /// </summary>
        public void DeregisterClient(IComChannelClient client, int comChannelKey)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            ComJobDispatcher comChannel;
            try
            {
                comChannel = this.GetComChannel(client, comChannelKey);
            }
            catch (InvalidOperationException)
            {
                return;
            }
            lock (this._syncComChannelRequest)
            {
                IComChannelClient[] relatedClients = this.GetRelatedClients(client, comChannelKey);
                if (relatedClients.Length == 0)
                {
                    this.RemoveRegistration(client, comChannelKey);
                    this.RemoveComChannel(comChannel.ComChannel);
                    this.CleanUpComChannel(comChannel);
                }
                else
                {
                    this.RemoveRegistration(client, comChannelKey);
                }
                this.CleanUpRequest(client, comChannelKey);
                this.ReleaseBusyDispatcher(client, comChannel);
            }
            client.HandleConnectionStateChanged(false, comChannelKey);
        }

        /// <summary>
        /// Returns the dispatchers for all keys in key order, marked busy for this client. If any
        /// of them is held, it returns an empty array and queues the request. The request is later
        /// granted through HandleRequestedComChannel on a pool thread. Each failing call queues its
        /// own entry.
        /// </summary>
        public ComJobDispatcher[] RequestComChannel(IComChannelClient client, int[] comChannelKeys)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (comChannelKeys == null)
            {
                throw new ArgumentNullException("comChannelKeys");
            }
            lock (this._syncComChannelRequest)
            {
                RequestItem item;
                ComJobDispatcher[] comChannels = this.AllocateComChannel(client, comChannelKeys);
                if (comChannels.Length == 0)
                {
                    item = new RequestItem(client, comChannelKeys);
                    this._requestQueue.Add(item);
                }
                return comChannels;
            }
        }

        /// <summary>
        /// Clears the dispatcher's pending jobs and frees it without checking who holds it, then
        /// grants the first queued request that now fits. Only this one dispatcher is freed, so a
        /// holder of several must release each of them.
        /// </summary>
        public void ReleaseComChannel(ComJobDispatcher comJobDispatcher)
        {
            if (comJobDispatcher == null)
            {
                throw new ArgumentNullException("comJobDispatcher");
            }
            RequestItem requestItem = null;
            bool granted = false;
            ComJobDispatcher[] comChannels = null;
            lock (this._syncComChannelRequest)
            {
                comJobDispatcher.ClearJobList();
                this._busyComJobDispatcher.Remove(comJobDispatcher);
                granted = this.GetNextRequestItem(out requestItem, out comChannels);
            }
            if (granted)
            {
                RequestedComChannelThreadInfo stateInfo = new RequestedComChannelThreadInfo(requestItem.Client, requestItem.ComChannelKeys, comChannels);
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.HandleRequestedComChannelThread), stateInfo);
            }
        }

        /// <summary>
        /// Creates the client's key map on its first registration; a duplicate key for the same
        /// client throws ArgumentException.
        /// </summary>
        private void AddRegistration(IComChannelClient client, ComJobDispatcher comJobDispatcher, int comChannelKey)
        {
            Dictionary<int, ComJobDispatcher> dictionary = null;
            if (this._comClient.TryGetValue(client, out dictionary))
            {
                dictionary.Add(comChannelKey, comJobDispatcher);
            }
            else
            {
                dictionary = new Dictionary<int, ComJobDispatcher>();
                dictionary.Add(comChannelKey, comJobDispatcher);
                this._comClient.Add(client, dictionary);
            }
        }

        private void AddComChannel(ComJobDispatcher comJobDispatcher)
        {
            this._comChannels.Add(comJobDispatcher.ComChannel);
            this._comJobDispatcher.Add(comJobDispatcher.ComChannel, comJobDispatcher);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the client has no map; the map stays even when emptied,
        /// so the client still counts as registered.
        /// </summary>
        private ComJobDispatcher RemoveRegistration(IComChannelClient client, int comChannelKey)
        {
            Dictionary<int, ComJobDispatcher> dictionary = this._comClient[client];
            ComJobDispatcher dispatcher = null;
            dictionary.TryGetValue(comChannelKey, out dispatcher);
            dictionary.Remove(comChannelKey);
            return dispatcher;
        }

        private void RemoveComChannel(IComChannel comChannel)
        {
            this._comChannels.Remove(comChannel);
            this._comJobDispatcher.Remove(comChannel);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// A queued request: the client and the set of keys it must get all at once.
        /// </summary>
        private class RequestItem
        {
            public RequestItem(IComChannelClient client, int[] comChannelKeys)
            {
                this.Client = client;
                this.ComChannelKeys = comChannelKeys;
            }

            public IComChannelClient Client { get; private set; }

            public int[] ComChannelKeys { get; private set; }
        }

        /// <summary>
        /// Carries a granted request to the pool thread, since QueueUserWorkItem passes a single
        /// state object.
        /// </summary>
        private class RequestedComChannelThreadInfo
        {
            public RequestedComChannelThreadInfo(IComChannelClient client, int[] comChannelKeys, ComJobDispatcher[] comChannels)
            {
                this.Client = client;
                this.ComChannelKeys = comChannelKeys;
                this.ComChannels = comChannels;
            }

            public IComChannelClient Client { get; private set; }

            public int[] ComChannelKeys { get; private set; }

            public ComJobDispatcher[] ComChannels { get; private set; }
        }
    }
}
