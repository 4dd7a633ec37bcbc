/*
 * Reads Quantity coils from 0x00EB, the same range SetDOPowerOnCmd writes, and stores them in the
 * module through SetDOPowerOnState at StartIndex.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDOPowerOnCmd : MbCmd
    {
        public ReadDOPowerOnCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x00EB;
            // Quantity starts at 0, so it must be set before ToArray for the request to cover any
            // coil.
            Quantity = 0;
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

            // Quantity travels with the packed bytes because Modbus pads the last byte, so the
            // number of states stored follows the request rather than the reply length.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDOPowerOnState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
