/*
 * Two update modes: All, or only Changes.
 */
namespace Pelmeto.SXDisplay 
{
    public enum SXDispUpdateMode
    {
        All,
        Changes
    }
}
