using System;
using Pelmeto.SXTools.Fonts;

namespace DispManager.Displays.Interfaces
{
    /// <summary>
    /// A user font read back from a display, with the display's name and the folder of its
    /// display file (where the font is offered to be saved).
    /// </summary>
    public class SXFontReceivedEventArgs : EventArgs
    {
        public SXCharacterSet CharacterSet { get; private set; }
        public string DisplayName { get; private set; }
        public string DisplayPath { get; private set; }

        public SXFontReceivedEventArgs(SXCharacterSet characterSet, string displayName, string displayPath)
        {
            if (characterSet == null)
                throw new ArgumentNullException("characterSet");

            CharacterSet = characterSet;
            DisplayName = displayName;
            DisplayPath = displayPath;
        }
    }
}
