/*
 * Text display contract that holds online and fixed text with their file names, a read-only
 * TextMode, and clear and preview operations.
 */
using System.Collections.Generic;
using DispManager.Components.Storage;

namespace DispManager.Displays.Interfaces
{
    interface ISXTextDisplay
    {
        TextMode Mode { get; }

        string OnlineTextFile { get; set; }
        string FixTextFile { get; set; }

        string OnlineText { get; set; }
        List<string> FixText { get; set; }

        void ClearText();
        void PreviewCurrentOnlineText();
    }
}
