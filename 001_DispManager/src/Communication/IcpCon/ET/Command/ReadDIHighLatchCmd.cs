/*
 * Reads Quantity discrete inputs from the block starting at 0x0020, offset by StartIndex, and
 * stores the unpacked states in the module through SetDIHighLatchState at the same StartIndex.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDIHighLatchCmd : MbCmd
    {
        public ReadDIHighLatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0020;
            Quantity = 0;
            StartIndex = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadDiscreteInputs);
            // StartIndex 2 reads from 0x0022; Convert.ToUInt16 throws OverflowException if the sum
            // passes 65535.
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

            // Quantity must still match what ToArray requested, because Modbus pads the final byte
            // of a bit reply and the byte count alone does not give the number of states.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDIHighLatchState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
