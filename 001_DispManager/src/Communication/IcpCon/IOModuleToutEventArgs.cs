/*
 * Event data for a module that keeps timing out. ModuleIOHandler's timer thread blocks on
 * ToutContinueEvent, which starts unsignaled, until a subscriber calls Set; the handler then
 * closes the event.
 */
using System;
using System.Threading;


namespace DispManager.Communication.IcpCon
{
    internal class IOModuleToutEventArgs : EventArgs
    {
        public string IOHandlerID { get; private set; }
        public int Adr { get; private set; }
        public AutoResetEvent ToutContinueEvent { get; private set; }
        
        public IOModuleToutEventArgs(int adr, string ioHandlerID)
        {
            this.Adr = adr;
            this.IOHandlerID = ioHandlerID;
            this.ToutContinueEvent = new AutoResetEvent(false);
        }
    }
}
