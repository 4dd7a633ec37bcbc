using System;

namespace DispManager.Communication
{
    /// <summary>
    /// Result of an asynchronous transmission of an IComChannel (Eot event).
    /// </summary>
    public class ComChannelEotResultEventArgs : EventArgs
    {
        /// <summary>
        /// True if all data has been transmitted.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Error text when Result is false; empty otherwise.
        /// </summary>
        public string Error { get; private set; }

        public ComChannelEotResultEventArgs(bool result, string error)
        {
            Result = result;
            Error = error;
        }
    }
}
