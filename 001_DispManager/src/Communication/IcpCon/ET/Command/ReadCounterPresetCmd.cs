/*
 * Reads the preset values of Quantity counters, each stored as two holding registers from 0x0032
 * on, and joins each pair into a 32-bit value handed to the module at StartIndex. ParseResponse
 * rejects replies whose register count is odd or not twice Quantity. Quantity must therefore stay
 * unchanged between ToArray and ParseResponse.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadCounterPresetCmd: MbCmd
    {
        #region Construcors
        public ReadCounterPresetCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0032;
            Quantity = 0;
            StartIndex = 0;
        }
        #endregion
        #region Properties
        public UInt16 Quantity { get; set; }
        public UInt16 StartIndex { get; set; }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {
            ReadValuesPDU writeMultipleRegisterPDU = new ReadValuesPDU(ReadFunc.ReadHoldingRegisters);

            // StartIndex 1 with Quantity 3 gives start address 0x0034 and a count of 6 registers.
            writeMultipleRegisterPDU.Address = Convert.ToUInt16(Address + StartIndex * 2); // two registers per counter
            writeMultipleRegisterPDU.Quantity = Convert.ToUInt16(Quantity * 2) ;
            _requestAdu = new RequestADU(TransactionID, UnitID, writeMultipleRegisterPDU);

            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;

            ReadRegistersResponsePDU responsePDU = responseAdu.PDU as ReadRegistersResponsePDU;
            
            if(responsePDU == null)
                throw new InvalidOperationException("Invalid PDU Type");

            if(responsePDU.Values.Length % 2 != 0)
                throw new ArgumentException("Values.Length");

            // Compares the pair count with Quantity. A short or long reply throws instead of
            // filling part of the module.
            if(responsePDU.Values.Length / 2.0 != Quantity)
                throw new ArgumentException("Values.Length mismatch Quantity");

            UInt32[] values = new UInt32[Quantity];

            int i = 0;
            for (int j = 0; j < responsePDU.Values.Length; j += 2)
            {
                UInt16 lowValue = responsePDU.Values[j];
                UInt16 highValue = responsePDU.Values[j + 1];
                // The low word comes first: registers 0x3880 then 0x0001 give 0x00013880, which is
                // 80000.
                values[i] = ((UInt32)highValue << 16) | lowValue;
                i++;
            }

            module.SetCounterPresetValues(values, StartIndex);

			return true;
        }

        #endregion
    }
}
