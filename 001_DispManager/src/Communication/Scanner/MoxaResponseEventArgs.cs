using System;

namespace DispManager.Communication.Scanner
{
	/// <summary>
	/// EventArgs für das <see cref="UdpScanner.Response"/>-Ereignis.
	/// </summary>
	class MoxaResponseEventArgs : UdpResponseEventArgs
	{
		#region Construktor

		public MoxaResponseEventArgs() { }

		#endregion

		#region Properties

		/// <summary>
		/// Filled by MoxaResponseParser as six lowercase hex pairs separated by colons.
		/// </summary>
		public string MacAdr
		{
			get;
			set;
		}

		#endregion
	}
}
