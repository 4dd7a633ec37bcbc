using System;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Implements data values related to display communication properties.
    /// </summary>
    [Serializable]
    public class ComInfo
    {
        /// <summary>
        /// Gets or sets the <see cref="IOMode" /> of display communication.
        /// </summary>
        /// <value>
        /// The <see cref="IOMode" /> for the display.
        /// </value>
        public IOMode IOMode { get; set; }
        /// <summary>
        /// Gets or sets the device address.
        /// </summary>
        /// <value>
        /// The device address.
        /// </value>
        public int DeviceAdr { get; set; }
        /// <summary>
        /// Gets or sets the number of digits for the device address
        /// </summary>
        /// <value>
        /// The number of digits for the device address
        /// </value>
        public int AdrDigits { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the device adress is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if device adress is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool AdrEnabled { get; set; }
    }
}
