/*
 * Holds the file paths of two user fonts for a dialog; each setter stores its value through the
 * base class's SetProperty.
 */
namespace DispManager.Dialogs.Data
{
	/// <summary>
	/// Pfade der Benutzerschriften (16 und 32 Pixel hoch)
	/// </summary>
	public class UserFontsData : DlgDataBase
	{
		private string _userFont1Path;
		private string _userFont2Path;

		/// <summary>
		/// The name string given to SetProperty is kept equal to the property's own name, so
		/// renaming one means changing the other.
		/// </summary>
		public string UserFont1Path { get { return _userFont1Path; } set { SetProperty(ref _userFont1Path, value, "UserFont1Path"); } }
		public string UserFont2Path { get { return _userFont2Path; } set { SetProperty(ref _userFont2Path, value, "UserFont2Path"); } }
	}
}
