/*
 * Callback contract for reporting the results, timeouts, starts and connection-state changes of
 * ComJob work to a client.
 */
using System.Collections.Generic;

namespace DispManager.Communication
{
    public interface IComClient
    {
        void HandleComResult(List<ComJob> comJobList, ComJobError error);
        void HandleComTimeout(ComJob comJob);
        void HandleConnectionStateChanged(bool connected);
        void HandleComJobStarted(List<ComJob> comJobList);
    }
}
