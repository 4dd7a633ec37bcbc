using System;

namespace DispManager.Components.DataFileTimer
{
    /// <summary>
    /// Used for raising event if DataFileTimer is due to run
    /// </summary>
    public class FileTimerEventArgs : EventArgs 
    {
        /// <summary>
        /// Gets the FileTimerItem
        /// </summary>
        public FileTimerItem Item { get; private set; }

        /// <summary>
        /// Initializes a new instance of the FileTimerEventArgs class
        /// </summary>
        /// <param name="item">An instance of FileTimerItem</param>
        public FileTimerEventArgs(FileTimerItem item)
        {
            // Item is never null after construction, so event handlers can use it without
            // checking.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            this.Item = item;
        }
    }
}
