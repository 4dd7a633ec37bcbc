using System;

namespace DispManager.Communication.Scanner
{
	/// <summary>
	/// EventArgs für das <see cref="UdpScanner.Response"/>-Ereignis.
	/// </summary>
	class UdpResponseEventArgs : EventArgs
	{
		#region Construktor

		public UdpResponseEventArgs() { }

		#endregion

		#region Properties

		/// <summary>
		/// Set by the response parser; MoxaResponseParser fills it in dotted decimal form.
		/// </summary>
		public string IpAdr
		{
			get;
			set;
		}

		#endregion
	}
}
