/*
 * Reads the one holding register at 0x0102 and passes its raw 16-bit value to the module through
 * SetWDTEventCount, with no scaling.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadWDTEventCountCmd : MbCmd
    {
        public ReadWDTEventCountCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0102;
        }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadHoldingRegisters);
            pdu.Address = Address;
            pdu.Quantity = 1;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;

            ReadRegistersResponsePDU registerPdu = responseAdu.PDU as ReadRegistersResponsePDU;
            if (registerPdu == null)
                throw new InvalidOperationException("Invalid PDU Type");
            // Only index 0 is read, matching the quantity of 1 requested; an empty reply throws
            // IndexOutOfRangeException.
            module.SetWDTEventCount(registerPdu.Values[0]);

            return true;
        }
    }
}
