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
        Full = 2,
        // Other names of Half/Full (user font U1 = 16 rows, U2 = 32 rows)
        HalfHeight = Half,
        FullHeight = Full,
        UserFontHalfHeight = Half,
        UserFontFullHeight = Full,
        Height16 = Half,
        Height32 = Full
    };       
}
