using System;
using System.Collections.Generic;

namespace DispManager.Communication
{
    /// <summary>
    /// One block of data that ComJobDispatcher sends, together with the response collected for it.
    /// A ResponseToutms of 0 means that no response is expected.
    /// </summary>
    public abstract class ComJob
    {
        private List<byte> _response = new List<byte>();

        private object _syncResponse = new object();

        protected ComJob(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Data = data;
        }

        /// <summary>
        /// The data to send.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// A copy of the response received so far.
        /// </summary>
        public byte[] Response
        {
            get
            {
                lock (_syncResponse)
                {
                    return _response.ToArray();
                }
            }
        }

        /// <summary>
        /// Time in milliseconds to wait for (the next part of) the response; 0 = no response.
        /// </summary>
        public int ResponseToutms { get; set; }

        public void AddToResponse(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            lock (_syncResponse)
            {
                _response.AddRange(data);
            }
        }

        public virtual void ClearResponse()
        {
            lock (_syncResponse)
            {
                _response.Clear();
            }
        }

        /// <summary>
        /// Returns true once the whole response has arrived.
        /// </summary>
        public abstract bool CheckResponseComplete();
    }
}
