/*
 * Indexed list of colors with a count, plus the index used for the cursor.
 */
using System.Windows.Media;

namespace Pelmeto.SXDisplay 
{
    public interface IColorPalette
    {
        int ColorCount { get;}
        Color GetColor(int index);
        int CursorColorIndex { get; }
    }
}
