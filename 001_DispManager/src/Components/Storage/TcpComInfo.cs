using System;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Tcp connection parameters
    /// </summary>
    [Serializable]
    public class TcpComInfo : IEquatable<TcpComInfo>
    {
        /// <summary>
        /// Gets or sets the remote IP address.
        /// </summary>
        /// <value>
        /// The remote IP address.
        /// </value>
        public string IpAdr { get; set; }
        /// <summary>
        /// Gets or sets the remote Port.
        /// </summary>
        /// <value>
        /// The remote Port.
        /// </value>
        public int Port { get; set; }

        #region IEquatable<TcpComInfo> Members
        /// <summary>
        /// Determines whether the specified <see cref="TcpComInfo" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="TcpComInfo" /> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="TcpComInfo" />, is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(TcpComInfo other)
        {
            if (this.IpAdr != other.IpAdr)
                return false;
            if (this.Port != other.Port)
                return false;
            // Equal only when both address text and port match.
            return true;
        }
        #endregion
    }
}
