/*
 * Builds one Modbus write-multiple-coils request that turns on a run of counter clear coils. The
 * run starts at 0x0022 plus StartIndex and covers Quantity coils, so several counters are cleared
 * in a single frame.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using Pelmeto.SXTools;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ClearMultipleCounterCmd : MbCmd
    {
        #region Construcors
        public ClearMultipleCounterCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0022;
            StartIndex = 0;
            Quantity = 0;
        }
        #endregion
        #region Properties
        public UInt16 StartIndex { get; set; }
        public UInt16 Quantity { get; set; }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {

            WriteMultipleCoilsPDU writeMultipleCoilPDU = new WriteMultipleCoilsPDU();

            // StartIndex 2 with Quantity 4 targets coils 0x0024 to 0x0027. An address above 65535
            // makes Convert.ToUInt16 throw.
            writeMultipleCoilPDU.Address = Convert.ToUInt16(Address + StartIndex);
            writeMultipleCoilPDU.Quantity = Quantity;
            BitArray bitArray = new BitArray(Quantity);

            // Every bit is set because each addressed coil must receive the on value. The BitArray
            // then supplies them as the byte payload.
            for(int i = 0; i < bitArray.NumBits; i++)
                bitArray[i] = true;

            writeMultipleCoilPDU.Values = bitArray.ByteArray;
            
            _requestAdu = new RequestADU(TransactionID, UnitID, writeMultipleCoilPDU);

            return RequestAduToArray();
        }
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
        #endregion
    }
}
