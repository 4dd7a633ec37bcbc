/*
 * Names the eight parts of a seven-segment digit: seven bars and a dot.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelmeto.S302
{
    public enum Digit7Segment
    {
        Top = 0,
        RightUp,
        RightDown,
        Bottom,
        LeftDown,
        LeftUp,
        Middle,
        Dot
    }
}
