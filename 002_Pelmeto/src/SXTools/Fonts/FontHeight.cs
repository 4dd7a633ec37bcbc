using System;

namespace Pelmeto.SXTools.Fonts
{
    /// <summary>
    /// None is 0, so an uninitialised value means no height is set.
    /// </summary>
    public enum FontHeight
    {
        None = 0,
        Half = 1,
        Full = 2
    };       
}
