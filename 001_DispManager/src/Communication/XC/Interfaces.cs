/*
 * DIO handlers raise DIOUpdatedEvent, and targets hold a settable reference to such a handler.
 */
using System;

namespace DispManager.Communication.XC
{
    public interface IDIOHandler
    {
        event EventHandler<EventArgs> DIOUpdatedEvent;        
    }

    internal interface IDIOTarget
    {
        IDIOHandler DIOHandler { get; set; }
    }
}
