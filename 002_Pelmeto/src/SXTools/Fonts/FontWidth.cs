/*
 * Two widths: Standard is 0 and Extended is 1.
 */
namespace Pelmeto.SXTools.Fonts
{
    public enum FontWidth
    {
        Standard = 0,
        Extended = 1
    };
}
