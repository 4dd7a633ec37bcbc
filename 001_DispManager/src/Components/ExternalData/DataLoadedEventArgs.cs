/*
 * Event data for the outcome of loading external data: a success flag, the loaded text and an
 * error text. The constructor rejects null for both strings, so handlers can read Data and Error
 * without checking for null.
 */
using System;

namespace DispManager.Components.ExternalData
{
    public class DataLoadedEventArgs : EventArgs
    {
        public bool Result { get; private set; }
        public string Data { get; private set; }
        public string Error { get; private set; }

        public DataLoadedEventArgs(bool result, string data, string error)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }
            Result = result;
            Data = data;
            Error = error;
        }
    }
}
