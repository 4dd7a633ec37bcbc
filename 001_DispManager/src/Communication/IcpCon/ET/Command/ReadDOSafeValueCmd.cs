/*
 * Reads Quantity coils from 0x010B, the range SetDOSafeValueCmd writes, and stores them in the
 * module through SetDOSafeValueState at StartIndex.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDOSafeValueCmd : MbCmd
    {
        public ReadDOSafeValueCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x010B; 
            Quantity = 0;
            StartIndex = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadCoils);
            // StartIndex offsets by one coil per index, so StartIndex 2 reads from 0x010D;
            // Convert.ToUInt16 throws OverflowException past 65535.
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

            // The unpacking uses the requested Quantity because Modbus pads the last byte of a
            // coil reply.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDOSafeValueState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
