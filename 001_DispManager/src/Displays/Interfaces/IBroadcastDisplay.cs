/*
 * A broadcast display with an Id, which registers and deregisters IBroadcastClient instances and
 * updates them.
 */
using System;

namespace DispManager.Displays.Interfaces
{
    public interface IBroadcastDisplay
    {
        String Id { get;}

        Boolean IsClientSupported(Object client);

        void Register(IBroadcastClient client);

        void Deregister(IBroadcastClient client);

        void UpdateClients();
    }

}
