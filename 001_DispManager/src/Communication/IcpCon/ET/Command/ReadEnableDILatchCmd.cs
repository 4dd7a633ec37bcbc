/*
 * Reads the single coil at 0x0096, the one SetEnableDILatchCmd writes, and reports it to the
 * module as a boolean. No Quantity or StartIndex is exposed; the request always asks for exactly
 * one coil.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadEnableDILatchCmd : MbCmd
    {
        public ReadEnableDILatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0096;
        }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadCoils);
            pdu.Address = Address;
            pdu.Quantity = 1 ;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;

            ReadBitsResponsePDU readPdu = responseAdu.PDU as ReadBitsResponsePDU;
            if (readPdu == null)
                throw new InvalidOperationException("Invalid PDU Type");
            // The coil counts as set only when the first value equals 1; any other value,
            // including a larger one, becomes false.
            module.SetEnableDILatch((readPdu.Values[0] == 1));

            return true;
        }
    }
}
