/*
 * Timeout event data whose continue event starts unsignaled; ETDIOHandler.OnIOTout sets it itself
 * when IOToutEvent has no subscriber.
 */
using System;
using System.Threading;

namespace DispManager.Communication.IcpCon.ET {
    internal class ETModuleToutEventArgs : EventArgs{
        public ETModuleToutEventArgs () {
            ToutContinueEvent = new AutoResetEvent(false);
        }

        public AutoResetEvent ToutContinueEvent { get; private set; }
    }
}
