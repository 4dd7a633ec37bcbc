namespace DispManager.Components.Helper
{
    /// <summary>
    /// Provides constants for pelmeto file filters and file extension.
    /// </summary>
    static class PelmetoFiles
    {
        /// <summary>
        /// Dialog filters join a description and a pattern with this separator.
        /// </summary>
        public const string FilterSeparator = "|";
        public const string DisplayExtension = "sxd";
        public const string FontExtension = "sxf";
        public const string OnlineTextExtension = "sdt";
        public const string FixTextExtension = "sft";
        /// <summary>
        /// Gets the display filter.
        /// </summary>
        /// <value>
        /// The display filter.
        /// </value>
        public static string DisplayFilter
        {
            get
            {
                string filter = "Pelmeto Display Files " + FileDescriptionExt(DisplayExtension);
                // The pattern repeats the extension literally, so changing DisplayExtension alone
                // leaves the pattern unchanged.
                filter += "|*.sxd";
                return filter;
            }
        }
        /// <summary>
        /// Gets the font filter.
        /// </summary>
        public static string FontFilter
        {
            get
            {
                string filter = "Pelmeto Font Files " + FileDescriptionExt(FontExtension);
                filter += "|*.sxf";
                return filter;
            }
        }

        /// <summary>
        /// Gets the online text filter.
        /// </summary>
        public static string OnlineTextFilter
        {
            get
            {
                string filter = "Pelmeto Text Files " + FileDescriptionExt(OnlineTextExtension);
                filter += "|*.sdt";
                return filter;
            }
        }
        /// <summary>
        /// Gets the fix text filter.
        /// </summary>
        public static string FixTextFilter
        {
            get
            {
                string filter = "Pelmeto Fixed Text Files " + FileDescriptionExt(FixTextExtension);
                filter += "|*.sft";
                return filter;
            }
        }

        private static string FileDescriptionExt(string extension)
        {
            // For "sxd" this gives "(*.sxd)", making the display filter "Pelmeto Display Files
            // (*.sxd)|*.sxd".
            return "(*." + extension + ")";
        }
    }
}
