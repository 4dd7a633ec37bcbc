/*
 * Exposes one event, BrightnessEvent, which carries BrightnessEventArgs to its subscribers.
 */
using System;

namespace DispManager.Components.DisplayBrightnessTimer
{
    public interface IBrightnessTimer
    {
        event EventHandler<BrightnessEventArgs> BrightnessEvent;
    }
}
