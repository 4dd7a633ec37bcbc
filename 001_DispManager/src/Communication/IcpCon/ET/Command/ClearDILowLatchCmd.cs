/*
 * Builds a write-single-coil request that sets the coil at 0x0021 to 0xFF00. As with the other
 * clear commands, the reply is judged only by the base class.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ClearDILowLatchCmd : MbCmd 
    {
        #region Construcors
        public ClearDILowLatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0021;
        }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {
            WriteSinglePDU writeSinglePDU = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);

            writeSinglePDU.Address = Address; // 0021 Clear DI Latch
            writeSinglePDU.Value = CoilTrue;
            // The base ParseResponse compares the reply's function code with this stored request,
            // so ToArray has to be called first.
            _requestAdu = new RequestADU(TransactionID, UnitID, writeSinglePDU);

            return RequestAduToArray();
        }
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
        #endregion
    }
}
