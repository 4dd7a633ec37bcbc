using DispManager.Components.Storage;

namespace DispManager.Dialogs.Data {
	/// <summary>
	/// A display in the text timer's display list.
	/// </summary>
	class TextTimerDisp {
		/// <param name="dispInfo">Display.</param>
		/// <param name="imagePath">Image path or empty if no image exists.</param>
		public TextTimerDisp(DisplayInfo dispInfo, string imagePath) {
			DispInfo = dispInfo;
			ImagePath = imagePath;
		}

		public DisplayInfo DispInfo { get; private set; }

		public string ImagePath { get; private set; }

		/// <summary>
		/// Display name; the list is sorted by it.
		/// </summary>
		public string Name { get { return DispInfo.Name; } }
	}
}
