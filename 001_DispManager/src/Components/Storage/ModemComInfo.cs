using System;

namespace DispManager.Components.Storage
{
	/// <summary>
	/// Modem COM Port parameters
	/// </summary>
	[Serializable]
	public class ModemComInfo : SerialComInfo, IEquatable<ModemComInfo>
	{
		/// <summary>
		/// Gets or sets the telephon number of the modem.
		/// </summary>
		/// <value>
		/// The number of the modem.
		/// </value>
		public string CallNumber { get; set; }

		/// <summary>
		/// Gets or sets extended modem initialization string.
		/// </summary>
		/// <value>
		/// The additional modem initialization string.
		/// </value>
		public string ModemInitExt{ get; set; }
		/// <summary>
		/// Gets or sets the modem connect timeout.
		/// </summary>
		/// <value>
		/// The modem connect timeout.
		/// </value>
		public int ConnectTimeout { get; set; }
		/// <summary>
		/// Gets or sets the modem response timeout.
        /// </summary>
        /// <value>
        /// The modem response timeout in milliseconds.
        /// </value>
        public int ModemResponseTimeout { get; set; }
        /// <summary>
        /// Automatic remote disconnect timeout in milliseconds.
        /// </summary>
        public int AutoDisconnectTime { get; set; }

		#region IEquatable<ModemComInfo> Members

		/// <summary>
		/// Determines whether the specified <see cref="ModemComInfo" />, is equal to this instance.
		/// </summary>
		/// <param name="other">The comparing <see cref="ModemComInfo" />.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="ModemComInfo" />, is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(ModemComInfo other)
		{
			// SerialComInfo fields
			if (!base.Equals(other))
				return false;
			// Runs only after the six serial fields already matched through the base comparison.
			if (this.CallNumber != other.CallNumber)
				return false;
			if (this.ModemInitExt != other.ModemInitExt)
				return false;
			if (this.ConnectTimeout != other.ConnectTimeout)
				return false;
			// AutoDisconnectTime takes no part in the comparison, so two settings differing only
			// in it compare equal.
			if (this.ModemResponseTimeout != other.ModemResponseTimeout)
				return false;
			// Call number and init string compare as exact strings; null and empty count as
			// different.
			return true;
		}

		#endregion
	}
}
