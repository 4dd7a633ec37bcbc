/*
 * Supplies constant layout values for the 7-line mode through ISXDispModeDef; each property
 * returns its private constant, and instances keep no state.
 */
namespace Pelmeto.SXDisplay
	{
	internal class SXLine7DispMode : ISXDispModeDef
		{
		//--- Private Constants ------------------------
		private	const int	PIXEL_RAD		= 1;
		private	const int	PIXEL_SPACE		= 1;
		private	const int	LINE_SPACE		= 6;
		private	const int	CHAR_SPACE		= 0;
		private	const int	LINE_SPACE_POS	= 7;
		private	const int	CHAR_SPACE_POS	= 0;
		private	const int	BORDER			= 6;
		//-------------------------------------------------
		//--- Public property -------------------------
		//-------------------------------------------------
		public int PixelRad { get { return PIXEL_RAD; } }
		//-------------------------------------------------
		public int PixelSpace { get { return PIXEL_SPACE; } }
		//-------------------------------------------------
		public int LineSpace { get { return LINE_SPACE; } }
		//-------------------------------------------------
		public int CharSpace { get { return CHAR_SPACE; } }
		//-------------------------------------------------
		public int LineSpacePos { get { return LINE_SPACE_POS; } }
		//-------------------------------------------------
		public int CharSpacePos { get { return CHAR_SPACE_POS; } }
		//-------------------------------------------------
		public int Border { get { return BORDER; } }
		}
	}
