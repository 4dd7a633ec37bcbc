/*
 * Exposes one event, ItemDueEvent, which carries FileTimerEventArgs to its subscribers.
 */
using System;

namespace DispManager.Components.DataFileTimer
{
    public interface IFileTimer
    {
        event EventHandler<FileTimerEventArgs> ItemDueEvent;
    }
}
