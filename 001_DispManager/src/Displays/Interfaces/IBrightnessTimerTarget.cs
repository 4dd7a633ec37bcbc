using DispManager.Components.DisplayBrightnessTimer;

namespace DispManager.Displays.Interfaces
{
    /// <summary>
    /// Interface implemented by a display class that will be noted about brightness Events
    /// </summary>
    internal interface IBrightnessTimerTarget
    {
        /// <summary>
        /// Settable, so the timer is assigned from outside the display.
        /// </summary>
        IBrightnessTimer BrightnessTimer { get; set; }
    }
}
