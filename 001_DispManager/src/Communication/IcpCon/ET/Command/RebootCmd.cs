/*
 * Writes the Modbus coil ON value 0xFF00 to the single coil at 0x0085. No module state is read or
 * changed.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class RebootCmd : MbCmd
    {
        public RebootCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0085;
        }

        public override byte[] ToArray()
        {
            WriteSinglePDU pdu = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);
            pdu.Address = Address;
            pdu.Value = 0xFF00;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();          
        }

        /// <summary>
        /// Success is whatever the base reply check reports; the reply carries nothing further to
        /// store.
        /// </summary>
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
