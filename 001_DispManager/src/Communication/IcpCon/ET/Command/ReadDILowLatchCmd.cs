/*
 * Reads Quantity discrete inputs from the block starting at 0x0040, offset by StartIndex, and
 * stores the unpacked states in the module through SetDILowLatchState at the same StartIndex.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDILowLatchCmd : MbCmd
    {
        public ReadDILowLatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0040;
            Quantity = 0;
            StartIndex = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadDiscreteInputs);
            // StartIndex 5 reads from 0x0045; one address per input, and Convert.ToUInt16 throws
            // OverflowException past 65535.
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

            // Quantity is given alongside the packed bytes because Modbus pads the last byte, so
            // it must equal the count requested by ToArray.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDILowLatchState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
