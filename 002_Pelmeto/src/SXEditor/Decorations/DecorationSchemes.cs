/*
 * Supplies a named scheme with no decorations, so text under it is shown without highlighting.
 */
namespace Pelmeto.SXEditor.Decorations
{
    public static class DecorationSchemes
    {
        public static DecorationScheme XY
        {
            get
            {
                DecorationScheme decorationScheme = new DecorationScheme();
                decorationScheme.Name = "XY";

                // No decorations

                return decorationScheme;
            }
        }
    }
}
