/*
 * Describes a numeric display of indexed digits and colons. Each digit or colon can be switched on
 * or off and queried. A digit is set from a bool array plus a brush, a colon takes only a brush,
 * and ColonPosition maps a colon index to an int.
 */
using System.Windows.Media;

namespace Pelmeto.S302
{
    public interface INumDisplay
    {
        Brush DefaultColor
        {
            get;
        }

        int DigitCount
        {
            get;
        }

        int ColonCount
        {
            get;
        }

        int DigitValueSize
        {
            get;
        }

        void EnableDigit(int index, bool enable);

        void EnableColon(int index, bool enable);        
        
        bool IsDigitEnabled(int index);

        bool IsColonEnabled(int index);        

        void DigitValue(int index, bool[] value, Brush color);        
        
        void ColonColor(int index, Brush color);

        int ColonPosition(int index);

    }  
}
