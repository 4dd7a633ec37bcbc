using System;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Carries a display entry to handlers; NewDisplayAdded starts true and a handler may set it
    /// false to report the entry was not added.
    /// </summary>
    public class NewDisplayEventArgs : EventArgs
    {
        private DisplayInfo _displayInfo;

        public DisplayInfo DisplayInfo
        {
            get { return _displayInfo; }
        }

        /// <summary>
        /// Gets or sets whether new Display Info object was added to the list.
        /// </summary>
        public bool NewDisplayAdded { get; set; }

        public NewDisplayEventArgs(DisplayInfo dispInfo)
        {
            // Rejecting null here lets handlers read DisplayInfo without a null check.
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            _displayInfo = dispInfo;
            NewDisplayAdded = true;
        }
    }
}
