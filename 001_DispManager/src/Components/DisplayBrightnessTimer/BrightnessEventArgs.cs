using System;

namespace DispManager.Components.DisplayBrightnessTimer
{
    /// <summary>
    /// Carries the brightness a display shall switch to.
    /// </summary>
    public class BrightnessEventArgs : EventArgs
    {
        public int Brightness { get; private set; }

        public BrightnessEventArgs(int brightness)
        {
            Brightness = brightness;
        }
    }
}
