/*
 * Snapshot of one module, sent with IOResponseEvent. ModuleIOHandler fills the arrays from the
 * module's copying getters and tags the snapshot with its own ID.
 */
using System;
using Pelmeto.SXTools;


namespace DispManager.Communication.IcpCon
{
    class IcpConModuleEventArgs : EventArgs
    {
        public string IOHandlerID { get; set; }
        public int Adr { get; set; }
        public int Inputs { get; set; }
        public int Outputs { get; set; }
        public BitArray DigitalInput { get; set; }
        public BitArray DigitalOutput { get; set; }
        public int[] InputCounter { get; set; }
    }
}
