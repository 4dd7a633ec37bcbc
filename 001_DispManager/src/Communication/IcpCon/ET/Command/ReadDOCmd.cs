/*
 * Reads the state of Quantity coils starting at Address + StartIndex and stores the unpacked
 * values in the module at StartIndex. The same coil range from 0x0000 is written by SetDOCmd and
 * SetMultipleDOCmd.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDOCmd : MbCmd
    {
        public ReadDOCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0000;
            // Quantity defaults to 6, unlike the other read commands, which default to 0.
            Quantity = 6;
            StartIndex = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadCoils);
            pdu.Address = Convert.ToUInt16(Address + StartIndex);
            pdu.Quantity = Quantity;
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

            // The packed coil bytes are unpacked with the Quantity that was requested, since
            // Modbus pads the final byte and its spare bits do not belong to any coil.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDOState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
