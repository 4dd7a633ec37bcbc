using System;

namespace DispManager.Communication
{
    /// <summary>
    /// Published by ViewComChannelClient when a protocol has finished; its Result tells the outcome.
    /// </summary>
    public class TransmissionCompletedEventArgs : EventArgs
    {
        public IComProtocolEx ComProtocol { get; private set; }

        public TransmissionCompletedEventArgs(IComProtocolEx comProtocol)
        {
            ComProtocol = comProtocol;
        }
    }
}
