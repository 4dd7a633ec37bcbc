/*
 * Builds a Modbus write-single-coil request that sets the coil at 0x0020 to the on value 0xFF00.
 * The reply is accepted or refused only by the base function code check.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ClearDIHighLatchCmd : MbCmd
    {
        #region Construcors
        public ClearDIHighLatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0020;
        }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {
            WriteSinglePDU writeSinglePDU = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);

            writeSinglePDU.Address = Address; // 0020 Clear DI Latch
            writeSinglePDU.Value = CoilTrue;
            // Stored in the field because the base ParseResponse reads it, so ToArray must run
            // before ParseResponse on the same instance.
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
