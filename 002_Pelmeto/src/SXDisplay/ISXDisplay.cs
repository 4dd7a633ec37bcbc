/*
 * Pixel grid sized LedX by LedY with a settable palette. SetPixel takes an index into that
 * palette, not a color, and UpdateDisplay is a separate call.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelmeto.SXDisplay
{
    public interface ISXDisplay
    {
        int LedX { get;}
        int LedY { get;}

        SXDispMode DisplayMode { get; }
               
        IColorPalette ColorPalette
        {
            get;
            set;
        }
        void SetPixel(int x, int y, int colorIndex);
        void UpdateDisplay();
    }  
}
