/*
 * Exposes whether fix-text mode is on and a TextListManager, together with ToggleFixTextMode and
 * CallFixText.
 */
using DispManager.Displays.Components;

namespace DispManager.Displays.Interfaces
{
    public interface ISXFixTextDisplay
    {
        bool FixTextModeEnabled { get;}
        TextListManager TextListManager { get; }

        void ToggleFixTextMode();
        void CallFixText();
    }
}
