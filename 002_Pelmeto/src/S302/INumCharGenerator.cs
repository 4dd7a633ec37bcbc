/*
 * Converts a character string to a digit's bool pattern and supplies numbered test patterns.
 */
namespace Pelmeto.S302
{
    public interface INumCharGenerator
    {
        bool[] ToDigitValue(string numChar);
        int TestPatternCount
        {
            get;
        }
        bool[] TestPattern(int index);

    }  
}
