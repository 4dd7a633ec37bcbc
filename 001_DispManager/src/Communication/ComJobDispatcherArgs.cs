/*
 * Event data that carries one ComJob. The constructor rejects null, and the private setter keeps
 * the job fixed once the object is built.
 */
namespace DispManager.Communication
{
    using System;

    public class ComJobDispatcherArgs : EventArgs
    {
        public ComJob ComJob 
        { 
            get; 
            private set; 
        }

        public ComJobDispatcherArgs(ComJob comJob)
        {
            if (comJob == null)
            {
                throw new ArgumentNullException("comJob");
            }
            ComJob = comJob;
        }
    }
}
