using System;

namespace DispManager.Communication {
	/// <summary>
	/// Publishes the communication closed event of a communication channel.
	/// </summary>
	public class CommunicationClosedEventArgs : ComChannelClosedEventArgs {
		/// <summary>
		/// Gets the sender of the event.
		/// </summary>
		public IComChannel ComChannel { get; private set; }
		/// <summary>
		/// Initializes a new instance of the CommunicationClosedEventArgs class.
		/// </summary>
		/// <param name="comChannel"></param>
		/// <param name="gracefully">True if the channel was closed regularly; false if connection broke.</param>
		/// <exception cref="ArgumentNullException">
		/// comChannel is null.</exception>
		public CommunicationClosedEventArgs(IComChannel comChannel, bool gracefully)
			: base(gracefully) {
			// Receivers such as AutoConnectHandler use ComChannel directly, without a null check.
			if(comChannel == null) {
				throw new ArgumentNullException("comChannel");
			}
			ComChannel = comChannel;
		}
	}
}
