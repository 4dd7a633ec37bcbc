using System;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Information of an imported display font.
    /// </summary>
    [Serializable]
    public class UserFontInfo
    {
        /// <summary>
        /// Relative Path to imported display font for text with half channel height.
        /// </summary>
        public string PathUserFontHalfHeight { get; set; }
        /// <summary>
        /// Relative Path to imported display font for text with full channel height.
        /// </summary>
        public string PathUserFontFullHeight { get; set; }
    }
}
