/*
 * Event data carrying a started flag and an error text, which may be empty but never null.
 */
using System;

namespace DispManager.Communication.IcpCon.ET
{
    internal class StartDIOHandlerEventArgs : EventArgs
    {
        #region Constructors
        public StartDIOHandlerEventArgs(bool started, string error)
        {
            if (error == null)
                throw new ArgumentNullException("error");

            Started = started;
            Error = error;
        }
        #endregion
        #region Properties
        public bool Started { get; private set; }
        public string Error { get; private set; }
        #endregion
    }
}
