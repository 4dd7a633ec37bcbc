/*
 * Event data carrying whether a connection is up and the integer key of the communication channel
 * it concerns.
 */
using System;

namespace DispManager.Communication
{
	public class ConnectionStateEventArgs : EventArgs
	{
		public bool Connected { get; private set; }
        
        public int ComChannelKey { get; private set; }

		public ConnectionStateEventArgs(bool connected, int comChannelKey)
		{
			this.Connected = connected;
            this.ComChannelKey = comChannelKey;
		}
	}
}
