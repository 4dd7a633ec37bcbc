using System;

namespace DispManager.Components.DataFileTimer
{
    /// <summary>
    /// Carries the parsed content of a data file to its display; the display answers with Result.
    /// </summary>
    public class FileTimerUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the parsed data (the file text when no parser is set).
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Gets the descriptor of the parser that gave the data.
        /// </summary>
        public string DataDescriptor { get; private set; }

        /// <summary>
        /// Gets or sets whether the display took the data.
        /// </summary>
        public bool Result { get; set; }

        public FileTimerUpdateEventArgs(object data, string dataDescriptor)
        {
            Data = data;
            DataDescriptor = dataDescriptor;
        }
    }
}
