/*
 * Reads a block of 32-bit counters from input registers and passes them to the module.
 * ParseResponse checks the reply against the Quantity and StartIndex that ToArray used, so neither
 * may change between the two calls.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadCounterValuesCmd : MbCmd
    {
        public ReadCounterValuesCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0010;
            Quantity = 0;
            StartIndex = 0;
        }

        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadInputRegisters);
            // Each counter spans two registers, so StartIndex 3 starts the read at 0x0010 + 6 =
            // 0x0016 and Quantity 4 asks for 8 registers; Convert.ToUInt16 throws
            // OverflowException past 65535.
            pdu.Address = Convert.ToUInt16(Address + (StartIndex * 2));
            pdu.Quantity = Convert.ToUInt16(Quantity * 2);
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray() ;
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;
            
            ReadRegistersResponsePDU registerPdu = responseAdu.PDU as ReadRegistersResponsePDU;
            if (registerPdu == null)
                throw new InvalidOperationException("Invalid PDU Type");

            // A reply that cannot be split into exactly Quantity register pairs throws instead of
            // returning false.
            if ((registerPdu.Values.Length % 2) != 0)
                throw new ArgumentException("Values.Length");
            if((registerPdu.Values.Length /2) != Quantity)
                throw new ArgumentException("Values.Length mismatch Quantity");

            UInt32[] CounterValues = new UInt32[Quantity];
            int index = 0;
            for (int registerIndex = 0; registerIndex < registerPdu.Values.Length; registerIndex += 2)
            {
                UInt16 HighOrder = registerPdu.Values[registerIndex];
                UInt16 LowOrder = registerPdu.Values[registerIndex + 1];

                // The first register of each pair lands in the low 16 bits: 0x0001 then 0x0002
                // gives 0x00020001, the same word order SetCounterPresetCmd writes.
                CounterValues[index] = (Convert.ToUInt32(LowOrder) << 16) | HighOrder ;
                index++;
            }

            module.SetCounterValues(CounterValues, StartIndex);
            return true;
        }
    }
}
