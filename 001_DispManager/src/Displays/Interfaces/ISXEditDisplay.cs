/*
 * Exposes a display's SXEditEx editor, its SXDispMode and its colour mode, and lets callers toggle
 * auto paging and set the paging interval.
 */
using DispManager.Components.Storage;
using Pelmeto.SXDisplay;
using Pelmeto.SXEditor;

namespace DispManager.Displays.Interfaces
{
    public interface ISXEditDisplay
    {
        SXEditEx SXEdit { get;}

        SXDispMode SXDispMode { get;}

        DisplayColorMode DispColorMode { get; }

        void ToggleAutoPaging();
        void SetPagingInterval(int interval);

    }
}
