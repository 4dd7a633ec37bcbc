/*
 * Holds a list of prefix- and suffix-wrapped text items and two binary-serialized meta data
 * values, and maps them onto the write queue and meta data calls of the base client. Outgoing
 * values are staged in each item's TxValue and sent with TransmitDispData, TransmitTestData1 or
 * TransmitTestDataList. Incoming updates arrive through the overridden Raw...Updated methods,
 * which decode into RxValue and raise the matching event. Received display values are read under
 * _syncDispData and meta data under _syncMetaData, the same locks the update overrides hold while
 * decoding. The display data specification has to be set before connecting, since
 * SetDispDataSpecification refuses while a session is entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    class MySpecificClient : SpecificDispDataClient
    {

        #region Fields

        /// <summary>
        /// Display items in the order their indexes refer to. SetDispDataSpecification replaces the
        /// whole list, and every item is queued on each TransmitDispData.
        /// </summary>
        private List<SpecificAffixStringData> _dispDataSpecification = new List<SpecificAffixStringData>();
        /// <summary>
        /// Meta data items searched by ID when updates arrive. Only the constructor fills it, with
        /// the two fields below, so only their two IDs are ever decoded.
        /// </summary>
        private List<ISpecificData> _metaDataSpecification = new List<ISpecificData>();
        private object _syncDispData = new Object();
        private object _syncMetaData = new Object();
        /// <summary>
        /// Last accepted sequence number per meta data ID, used to drop updates that are older than
        /// one already applied.
        /// </summary>
        private Dictionary<string, int> _metaDataSequenzNb = new Dictionary<string, int>();
        private SpecificData<MyTestData> _specificMetaData1 = new SpecificData<MyTestData>("TestData_1");
        private SpecificData<List<MyTestData>> _specificMetaDataList = new SpecificData<List<MyTestData>>("MyList");

        #endregion Fields



        /// <summary>
        /// Passing true makes the base client send display data with PersistentWrite, keyed by each
        /// item's ID, instead of a plain Write.
        /// </summary>
        public MySpecificClient() : base(true)  // Set "false", if persistent "SetDispData()" are not required
        {
            _metaDataSpecification.Add(_specificMetaData1);
            _metaDataSpecification.Add(_specificMetaDataList);
        }

        #region Properties

        public int DispDataCount
        {
            get { return _dispDataSpecification.Count; }
        }

        #endregion


        #region Public

        /// <summary>
        /// Stores the caller's list reference, so later changes the caller makes to that list are
        /// seen here. Refused while connected. An empty list makes DispDataCount zero, so every
        /// non-negative index given to SetDispData or GetDispData throws.
        /// </summary>
        public void SetDispDataSpecification(List<SpecificAffixStringData> specification)
        {
            if (IsConnected)
                throw new InvalidOperationException();
            
            if (specification == null)
                throw new ArgumentNullException("specification");

            _dispDataSpecification = specification;
        }

        /// <summary>
        /// Only stages the text in TxValue; nothing is sent until TransmitDispData. For example,
        /// with three items index 3 throws while index 2 sets the last item.
        /// </summary>
        public void SetDispData(string data, int index)
        {
            if (index >= DispDataCount)
                throw new ArgumentOutOfRangeException("index");

            if (data == null)
                throw new ArgumentNullException("data");

            _dispDataSpecification[index].TxValue = data;
        }

        /// <summary>
        /// Uses the first item whose ID matches. An unknown ID throws ArgumentOutOfRangeException
        /// rather than adding an item.
        /// </summary>
        public void SetDispData(string data, string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            if (data == null)
                throw new ArgumentNullException("data");

            SpecificAffixStringData item = _dispDataSpecification.Find(p => p.ID == id);
            if (item == null)
                throw new ArgumentOutOfRangeException("id");

            item.TxValue = data;
        }

        /// <summary>
        /// Returns the last received text for the item, or an empty string if RxValue is null. The
        /// lock keeps the read from overlapping a decode in RawDispDataUpdated.
        /// </summary>
        public string GetDispData(int index)
        {
            if (index >= DispDataCount)
                throw new ArgumentOutOfRangeException("index");

            lock (_syncDispData)
            {
                return (_dispDataSpecification[index].RxValue != null ? _dispDataSpecification[index].RxValue : "");
            }
        }

        public string GetDispData(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            lock (_syncDispData)
            {
                SpecificAffixStringData item = _dispDataSpecification.Find(data => data.ID == id);
                if (item == null)
                    throw new ArgumentOutOfRangeException("id");

                return (item.RxValue != null ? item.RxValue : "");
            }
        }


        /// <summary>
        /// The getter returns the last received value, which stays null until an update for
        /// TestData_1 has been decoded. The setter only stages the value for TransmitTestData1.
        /// </summary>
        public MyTestData TestData1
        {
            get
            {
                lock (_syncMetaData)
                {
                    return _specificMetaData1.RxValue;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("TestData1");

                _specificMetaData1.TxValue = value;
            }
        }


        /// <summary>
        /// Same pattern as TestData1 for the list item: the getter returns the received list, which
        /// is null until one arrives, and the setter stages a list for TransmitTestDataList.
        /// </summary>
        public List<MyTestData> TestDataList
        {
            get 
            {
                lock (_syncMetaData)
                {
                    return _specificMetaDataList.RxValue;
                }
            }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("TestDataList");

                _specificMetaDataList.TxValue = value;
            }
        }

        /// <summary>
        /// Queues every item's current prefix, text and suffix bytes under its ID, then starts one
        /// base write cycle for all of them. If not connected, Write raises an error event and the
        /// items stay queued until the next successful session entry clears the queue.
        /// </summary>
        public void TransmitDispData()
        {
            foreach (SpecificAffixStringData data in _dispDataSpecification)
            {
                AddWriteData(data.ID, data.Serialize());
            }

            Write();
        }

        // Returns false if not connected
        public bool TransmitTestData1()
        {
            // Goes straight through SetMetaData rather than the write queue, so no display
            // allocation or retry timer is involved.
            return SetMetaData(_specificMetaData1.ID, _specificMetaData1.Serialize());
        }


        // Returns false if not connected
        public bool TransmitTestDataList()
        {
            return SetMetaData(_specificMetaDataList.ID, _specificMetaDataList.Serialize());
        }


        #endregion Public


        #region Event handling

        /// <summary>
        /// Decodes each incoming ID that matches both a local item and an entry in dispData; IDs
        /// missing on either side are skipped. DispDataUpdated is raised at most once per call,
        /// inside the lock, and only if at least one item was decoded. The base class also calls
        /// this with the initial data after connecting.
        /// </summary>
        protected override void RawDispDataUpdated(string[] dataID, DispDataService.DataContract.RegData[] dispData, string senderClientID)
        {
            lock (_syncDispData)
            {
                bool updated = false;
                List<DispDataService.DataContract.RegData> newData = new List<DispDataService.DataContract.RegData>(dispData);

                foreach (string id in dataID)
                {
                    SpecificAffixStringData data = _dispDataSpecification.Find(p => p.ID == id);
                    DispDataService.DataContract.RegData rawData = newData.Find(p => p.DataId == id);

                    if (data != null && rawData != null)
                    {
                        updated = true;
                        data.Deserialize(rawData.Data);
                    }
                }

                if (updated)
                    OnDispDataUpdated();
            }
        }


        /// <summary>
        /// Applies a meta data update only when its sequence number is newer than the last one
        /// accepted for that ID. Zero is always accepted, which is the value the base class passes
        /// for the initial load after connecting.
        /// </summary>
        protected override void RawMetaDataUpdated(string[] dataID, DispDataService.DataContract.RegData[] metaData, int sequenzNb, string senderClientID)
        {
            // An empty batch raises no events and leaves the sequence numbers unchanged.
            if (metaData.Length == 0)
                return;

            lock (_syncMetaData)
            {
                List<string> updated = new List<string>();
                List<DispDataService.DataContract.RegData> newData = new List<DispDataService.DataContract.RegData>(metaData);

                foreach (string id in dataID)
                {
                    ISpecificData data = _metaDataSpecification.Find(p => p.ID == id);
                    DispDataService.DataContract.RegData rawData = newData.Find(p => p.DataId == id);

                    if (data != null && rawData != null)
                    {
                        int updatedSeqNb;

                        // On the first sighting of an ID, its number is recorded and the previous
                        // one is treated as -1, so the check below passes. For example, a first
                        // update with 5 stores 5, and since 5 > -1 it is decoded.
                        if (!_metaDataSequenzNb.TryGetValue(id, out updatedSeqNb))
                        {
                            updatedSeqNb = -1;

                            _metaDataSequenzNb.Add(id, sequenzNb);
                        }

                        // Example: with 7 stored, an update with 6 is dropped and one with 8 is
                        // decoded and stored. An update with 0 is decoded and resets the stored
                        // number to 0, so a following 1 is accepted too.
                        if (sequenzNb > updatedSeqNb || sequenzNb == 0)
                        {
                            _metaDataSequenzNb[id] = sequenzNb;

                            data.Deserialize(rawData.Data);

                            if (!updated.Contains(data.ID))
                                updated.Add(data.ID);
                        }
                    }
                }

                // Events are raised only after all items are decoded, while _syncMetaData is still
                // held. Each carries the sequence number just stored for that item and the
                // sender's client ID.
                foreach (string item in updated)
                {
                    if (item == _specificMetaData1.ID)
                        OnTestData1Updated(new MetaDataUpdatedEventArgs(_metaDataSequenzNb[item], senderClientID));

                    if (item == _specificMetaDataList.ID)
                        OnTestDataListUpdated(new MetaDataUpdatedEventArgs(_metaDataSequenzNb[item], senderClientID));
                }
            }
        }


        #endregion Event handling


        #region Events

        public event EventHandler DispDataUpdated;
        /// <summary>
        /// Copying the delegate first means an unsubscribe on another thread between the null check
        /// and the call cannot leave a null handler to invoke.
        /// </summary>
        protected virtual void OnDispDataUpdated()
        {
            EventHandler handler = DispDataUpdated;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }


        // This event is signaled, when this application writes the changed meta data!!!!
        public event EventHandler<MetaDataUpdatedEventArgs> TestData1Updated;
        /// <summary>
        /// Called from RawMetaDataUpdated while _syncMetaData is held, with the sequence number
        /// just stored for TestData_1.
        /// </summary>
        protected virtual void OnTestData1Updated(MetaDataUpdatedEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException();

            EventHandler<MetaDataUpdatedEventArgs> handler = TestData1Updated;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        // This event is signaled, when this application writes the changed meta data!!!!
        public event EventHandler<MetaDataUpdatedEventArgs> TestDataListUpdated;
        /// <summary>
        /// Same as OnTestData1Updated, for the list item.
        /// </summary>
        protected virtual void OnTestDataListUpdated(MetaDataUpdatedEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException();

            EventHandler<MetaDataUpdatedEventArgs> handler = TestDataListUpdated;

            if (handler != null)
            {
                handler(this, args);
            }
        }


        #endregion Events
        
    }


    /// <summary>
    /// Needs SerializableAttribute, because SpecificData&lt;T&gt; rejects types without it and
    /// writes values with BinaryFormatter.
    /// </summary>
    [Serializable]
    public class MyTestData
    {
        public int Position { get; set; }

        public string License { get; set; }

        public string Gate { get; set; }

        public DateTime RegisterTime { get; set; }

        public DateTime CallTime { get; set; }
    }
}
