using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    /// <summary>
    /// Switches one coil on or off with a single-coil write at Address + OutputIndex. Its reply
    /// changes no module state.
    /// </summary>
    internal class SetDOCmd : MbCmd
    {
        public SetDOCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0000;
            OutputIndex = 0;
        }

        /// <summary>
        /// OutputState is an ordinary bool and defaults to false, so an unset command writes OFF.
        /// </summary>
        public Boolean OutputState { get; set; }
        public UInt16 OutputIndex { get; set; }

        public override byte[] ToArray()
        {
            WriteSinglePDU pdu = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);
            pdu.Address = Convert.ToUInt16(Address + OutputIndex);
            // Modbus accepts only 0xFF00 for ON and 0x0000 for OFF in a single-coil write.
            pdu.Value = (OutputState == true ? (ushort)0xFF00 : (ushort)0);      
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
