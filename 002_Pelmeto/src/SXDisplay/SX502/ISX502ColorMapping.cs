/*
 * Three int color codes, one each for red, green and orange.
 */
namespace Pelmeto.SXDisplay.SX502
{
    public interface ISX502ColorMapping
    {
        int Red { get; }
        int Green { get; }
        int Orange { get; }
    }
}
