/*
 * Declares the seven read-only integer layout values that SX display mode classes supply.
 */
namespace Pelmeto.SXDisplay
	{
	internal interface ISXDispModeDef
		{
		int PixelRad { get; }
		int PixelSpace { get; }
		int LineSpace { get; }
		int CharSpace { get; }
		int LineSpacePos { get; }
		int CharSpacePos { get; }
		int Border { get; }
		}
	}
