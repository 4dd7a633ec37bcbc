/*
 * Event argument types with read-only properties for updates of display data and metadata and for
 * errors, each naming what changed or failed. The constructors reject null strings and arrays but
 * take counters and the error value as given, and they store arrays by reference.
 */
using System;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    public class DispDataUpdatedEventArgs : EventArgs
    {
        #region Properties
        public string[] DataID { get; private set; }
        public string SenderClientID { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// Like UpdatedDataEventArgs, but it carries only the changed IDs and the sender, without
        /// the data itself.
        /// </summary>
        public DispDataUpdatedEventArgs(string[] dataID, string senderClientID)
        {
            if (dataID == null)
            {
                throw new ArgumentNullException("dataID");
            }
            if (senderClientID == null)
            {
                throw new ArgumentNullException("senderClientID");
            }

            this.DataID = dataID;
            this.SenderClientID = senderClientID;
        } 
        #endregion
    }

    public class MetaDataUpdatedEventArgs : EventArgs
    {
        #region Properties
        public int SequenzNb { get; private set; }
        public string SenderClientID { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// The sequence number is stored unchecked; only the sender ID must be non-null.
        /// </summary>
        public MetaDataUpdatedEventArgs(int sequenzNb, string senderClientID)
        {
            if (senderClientID == null)
            {
                throw new ArgumentNullException("senderClientID");
            }

            this.SequenzNb = sequenzNb;
            this.SenderClientID = senderClientID;
        } 
        #endregion
    }

    public class ErrorEventArgs : EventArgs
    {
        #region Properties
        public SpecificError Error { get; private set; }
        public string Message { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// An empty message is accepted, and the SpecificError value is not validated.
        /// </summary>
        public ErrorEventArgs(SpecificError error, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            this.Error = error;
            this.Message = message;
        } 
        #endregion
    }
}
