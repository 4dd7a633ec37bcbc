/*
 * Event argument types with read-only properties, raised around the display-data service proxy for
 * session entry, end of transmission, received bytes and updated data. Each constructor rejects
 * null references and stores what it receives by reference, without copying arrays.
 */
using System;
using DispDataService.DataContract;

namespace DispManager.Communication.WcfGeneralDispDataClient
{
    public class EnterSessionDoneEventArgs : EventArgs
    {
        #region Properties
        public bool IsSessionEntered { get; private set; }
        public string Error { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// An empty error string is allowed, since only null is rejected, and entered is stored
        /// whatever err holds.
        /// </summary>
        public EnterSessionDoneEventArgs(bool entered, string err)
        {
            if (err == null)
            {
                throw new ArgumentNullException("err");
            }

            this.IsSessionEntered = entered;
            this.Error = err;
        } 
        #endregion
    }

    public class EotEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// DispDataClientCom reads Result.Result and Result.Error from this to build its own
        /// end-of-transmission arguments.
        /// </summary>
        public EotResult Result { get; private set; }
        #endregion

        #region ctor
        public EotEventArgs(EotResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            this.Result = result;
        } 
        #endregion
    }

    public class ReceiveEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// The buffer is not copied here; DispDataClientCom.AddRxData copies it before buffering.
        /// </summary>
        public Byte[] Buffer { get; private set; }
        #endregion

        #region ctor
        public ReceiveEventArgs(Byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            this.Buffer = buffer;
        } 
        #endregion
    }

    public class UpdatedDataEventArgs : EventArgs
    {
        #region Properties
        public string[] DataID { get; private set; }
        public RegData[] Data { get; private set; }
        public int SequenzNb { get; private set; }
        public string SenderClientID { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// The dataID and data arrays are each checked only for null, and sequenzNb is taken as
        /// given.
        /// </summary>
        public UpdatedDataEventArgs(string[] dataID, RegData[] data, int sequenzNb, string senderClientID)
        {
            if (dataID == null)
            {
                throw new ArgumentNullException("dataID");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (senderClientID == null)
            {
                throw new ArgumentNullException("senderClientID");
            }

            this.DataID = dataID;
            this.Data = data;
            this.SequenzNb = sequenzNb;
            this.SenderClientID = senderClientID;
        } 
        #endregion
    }

}
