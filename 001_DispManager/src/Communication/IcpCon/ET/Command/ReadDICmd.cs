/*
 * Reads Quantity discrete inputs, starting one address per index past Address, and stores their
 * states in the module at StartIndex. ParseResponse depends on the Quantity that the preceding
 * ToArray call sent.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadDICmd : MbCmd
    {
        public ReadDICmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0000;
            // Quantity starts at 0, so callers must set it before ToArray or the request covers no
            // inputs; StartIndex keeps its default of 0.
            Quantity = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadDiscreteInputs);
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

            // Modbus packs bits eight to a byte and pads the last byte, so Quantity goes in with
            // the bytes because the byte count alone does not give the number of inputs.
            BitArray ba = new BitArray(readPdu.Values, Quantity);
            module.SetDIState(ba.ToArray(), StartIndex);

            return true;
        }
    }
}
