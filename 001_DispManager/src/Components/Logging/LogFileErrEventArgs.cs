using System;

namespace DispManager.Components.Logging
{
    /// <summary>
    /// This Event args class is used by the logging facilities
    /// to report a logfile error.
    /// </summary>
    public class LogFileErrEventArgs : EventArgs
    {
        /// <summary>
        /// A string Message
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The message is required because handlers receive it as the only description of the log
        /// file error; null is rejected, an empty string is accepted.
        /// </summary>
        public LogFileErrEventArgs(string message)
        {
            if(message == null)
            {
                throw new ArgumentNullException();
            }
            Message = message;
        }
        
    }//LogFileErrEventArgs
}
