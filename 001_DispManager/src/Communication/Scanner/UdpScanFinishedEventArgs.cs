/*
 * Carries the scan result together with collected error messages, reported once when a scan
 * finishes.
 */
using System;
using System.Collections.Generic;

namespace DispManager.Communication.Scanner
{
	/// <summary>
	/// EventArgs für <see cref="UdpScanner.ScanFinished"/>
	/// </summary>
	class UdpScanFinishedEventArgs : EventArgs
	{
		#region cons & des

		public UdpScanFinishedEventArgs(UdpScanResult result)
		{
			Result = result;
			// The list starts empty so messages can be added at once, and its private setter keeps
			// the same list object.
			ErrMessage = new List<string>();
		}

		#endregion

		#region Properties

		public UdpScanResult Result { get; set; }

		public List<string> ErrMessage { get; private set; }

		#endregion
	}
}
