/*
 * Spacing kinds None, Mono and Proprotional, numbered 0 to 2.
 */
namespace Pelmeto.SXTools.Fonts
{
    public enum FontSpacing
    {
        None = 0,
        Mono = 1,
        Proprotional = 2
    }; 
}
