/*
 * Decoration kinds; ForegroundText is another name for TextColor, and both are 0.
 */
namespace Pelmeto.SXEditor.Decorations
{
    public enum DecorationType
    {
        TextColor = 0,
        Highlight,
        Outline,
        ForegroundText = TextColor
    }
}
