using System;

namespace DispManager.Communication
{
    /// <summary>
    /// Published when the remote station closed a communication channel.
    /// </summary>
    public class ComChannelClosedEventArgs : EventArgs
    {
        /// <summary>
        /// True if the channel was closed regularly; false if the connection broke.
        /// </summary>
        public bool Gracefully { get; private set; }

        public ComChannelClosedEventArgs(bool gracefully)
        {
            Gracefully = gracefully;
        }
    }
}
