/*
 * Builds a Modbus write-single-coil request that turns on one counter's clear coil, at 0x0022 plus
 * CounterIndex. The reply is judged only by the base function code check.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ClearCounterCmd: MbCmd
    {
        #region Construcors
        public ClearCounterCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0022;
            CounterIndex = 0;
        }
        #endregion
        #region Properties
        public UInt16 CounterIndex { get; set; }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {
            WriteSinglePDU writeSinglePDU = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);
    
            // The index selects the coil, so CounterIndex 3 gives 0x0025. A sum above 65535 makes
            // Convert.ToUInt16 throw OverflowException.
            writeSinglePDU.Address  = Convert.ToUInt16(Address + CounterIndex); // 0x0022 Clear Counter
            writeSinglePDU.Value = CoilTrue;
		    // Kept in the field because the base ParseResponse compares the reply's function code
		    // with this request.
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
