using System;
using System.IO.Ports;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Serial COM Port parameters
    /// </summary>
    [Serializable]
    public class SerialComInfo : IEquatable<SerialComInfo>
    {
        /// <summary>
        /// Gets or sets the name of the port.
        /// </summary>
        /// <value>
        /// The name of the port.
        /// </value>
        public string Port { get; set; }
        /// <summary>
        /// Gets or sets the rate of transmission.
        /// </summary>
        /// <value>
        /// The rate of transmission.
        /// </value>
        public int BaudRate { get; set; }
        /// <summary>
        /// Gets or sets the number of bits in a data frame.
        /// </summary>
        /// <value>
        /// The number of bits in a data frame.
        /// </value>
        public int DataBits { get; set; }
        /// <summary>
        /// Gets or sets the number of stop bits for the port.
        /// </summary>
        /// <value>
        /// The number of stop bits for the port.
        /// </value>
        public StopBits StopBits { get; set; }
        /// <summary>
        /// Gets or sets the parity convention.
        /// </summary>
        /// <value>
        /// The <see cref="Parity" />.
        /// </value>
        public Parity Parity { get; set; }
        /// <summary>
        /// Gets or sets the handshake convention.
        /// </summary>
        /// <value>
        /// The <see cref="Handshake" />.
        /// </value>
        public Handshake Handshake { get; set; }

        #region IEquatable<SerialComInfo> Members

        /// <summary>
        /// Determines whether the specified <see cref="SerialComInfo" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="SerialComInfo" /> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="SerialComInfo" />, is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(SerialComInfo other)
        {
            // Compares every connection field; two settings are equal only when all six match.
            // Port names compare as ordinal strings, so "COM1" and "com1" differ. Passing null
            // throws rather than returning false.
            if (this.Port != other.Port)
                return false;
            if (this.BaudRate != other.BaudRate)
                return false;
            if (this.DataBits != other.DataBits)
                return false;
            if (this.Handshake != other.Handshake)
                return false;
            if (this.Parity != other.Parity)
                return false;
            if (this.StopBits != other.StopBits)
                return false;
            // Only the serial line settings take part; a caller that needs modem fields compared
            // must use the ModemComInfo overload.
            return true;
        }

        #endregion
    }
}
