using DispManager.Components.OnlineTextTimer;

namespace DispManager.Displays.Interfaces
{
    /// <summary>
    /// Interface implemented by a display class that will be noted about text timer events
    /// </summary>
    internal interface ITextTimerTarget
    {
        /// <summary>
        /// Settable, so the timer is assigned from outside the display.
        /// </summary>
        ITextTimer TextTimer { get; set; }
    }
}
