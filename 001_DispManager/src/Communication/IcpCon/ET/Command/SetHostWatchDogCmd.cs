/*
 * Writes Timeout as the single holding register at 0x0101, the register ReadHostWatchDogCmd reads
 * back. The value is sent raw, with no scaling.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SetHostWatchDogCmd : MbCmd
    {
        public SetHostWatchDogCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0101;
        }

        /// <summary>
        /// Timeout defaults to 0 when not set, and that 0 is what gets written.
        /// </summary>
        public UInt16 Timeout { get; set; }

        public override byte[] ToArray()
        {
            WriteSinglePDU pdu = new WriteSinglePDU(WriteSingleFunc.WriteSingleRegister);
            pdu.Address = Convert.ToUInt16(Address);
            pdu.Value = Timeout;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
