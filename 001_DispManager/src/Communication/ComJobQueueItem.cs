using System;
using System.Collections.Generic;

namespace DispManager.Communication
{
    /// <summary>
    /// Represents a queue item.
    /// </summary>
    internal class ComJobQueueItem
    {
        /// <summary>
        /// Gets the <see cref="IComClient" />.
        /// </summary>
        public IComClient ComClient { get; private set; }

        /// <summary>
        /// Gets a list of <see cref="ComJob" />.
        /// </summary>
        public List<ComJob> ComJobList { get; private set; }

        /// <summary>
        /// Gets the maximum size of a frag in bytes.
        /// </summary>
        public int PacketSize { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ComJobQueueItem class.
        /// </summary>
        /// <param name="comClient">The <see cref="IComClient" />.</param>
        /// <param name="comJobList">The list of <see cref="ComJob" />.</param>
        /// <param name="packetSize">The normal packet size in bytes.</param>
        public ComJobQueueItem(IComClient comClient, List<ComJob> comJobList, int packetSize)
        {
            // Client and job list must be non-null; packetSize is stored without any range check.
            if (comClient == null)
                throw new ArgumentNullException("comClient");
            if (comJobList == null)
                throw new ArgumentNullException("comJobList");
           
            ComClient = comClient;
            ComJobList = comJobList;
            PacketSize = packetSize;
        }
    }
}
