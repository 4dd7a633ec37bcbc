/*
 * Client side of broadcasting, which adds, removes or clears IBroadcastDisplay senders and takes
 * BroadcastItem updates from them.
 */
using System;

namespace DispManager.Displays.Interfaces
{
    public interface IBroadcastClient
    {
        Boolean AddBroadcast(IBroadcastDisplay sender);

        Boolean RemoveBroadcast(IBroadcastDisplay sender);

        void ClearBroadcast();
        
        Boolean BroadcastEnabled { get;}

        void UpdateBroadcastItem(IBroadcastDisplay sender, BroadcastItem item);
    }

}
