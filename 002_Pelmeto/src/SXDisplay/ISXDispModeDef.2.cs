using System.Windows;

namespace Pelmeto.SXDisplay 
{
    /// <summary>
    /// Pixel and spacing layout values for one display mode.
    /// </summary>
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
