/*
 * Sets or clears the single coil at 0x0096, the one ReadEnableDILatchCmd reads. Its reply changes
 * no module state.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SetEnableDILatchCmd : MbCmd
    {
        public SetEnableDILatchCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0096;
        }

        public Boolean Enable { get; set; }

        public override byte[] ToArray()
        {
            WriteSinglePDU pdu = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);
            pdu.Address = Convert.ToUInt16(Address);
            // A single-coil write accepts only 0xFF00 for ON and 0x0000 for OFF, so the bool is
            // mapped to those two values.
            pdu.Value = (Enable == true ? (ushort)0xFF00 : (ushort)0);
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
