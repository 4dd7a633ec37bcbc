using System;
using DispManager.Components.Storage;

namespace DispManager.Components.OnlineTextTimer {
	/// <summary>
	/// Publishes a request to show a text file on a display.
	/// </summary>
	public class ShowTextEventArgs : EventArgs {
		/// <summary>
		/// Path of text file.
		/// </summary>
		public string TextFile { get; private set; }
		/// <summary>
		/// Display id.
		/// </summary>
		public DisplayInfo DispInfo { get; private set; }
		/// <summary>
		/// The timer item that is due.
		/// </summary>
		public TextTimerItem Item { get; private set; }

		/// <summary>
		/// Initializes a new instance of the ShowTextEventArgs class.
		/// </summary>
		/// <param name="dispInfo">Display id.</param>
		/// <param name="textFile">Text file.</param>
		/// <exception cref="ArgumentNullException">
		/// dispInfo == null or
		/// textFile == null.
		/// </exception>
		public ShowTextEventArgs(DisplayInfo dispInfo, string textFile) {
			// Both values are required, so handlers can use them without null checks.
			if(dispInfo == null) {
				throw new ArgumentNullException("dispInfo");
			}
			if(textFile == null) {
				throw new ArgumentNullException("textFile");
			}
			DispInfo = dispInfo;
			TextFile = textFile;
		}

		/// <summary>
		/// Initializes a new instance of the ShowTextEventArgs class for a due timer item.
		/// </summary>
		public ShowTextEventArgs(TextTimerItem item) : this(item.DispInfo, item.TextFile) {
			Item = item;
		}
	}
}
