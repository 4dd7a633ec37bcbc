/*
 * Writes the Modbus coil ON value 0xFF00 to the single coil at 0x00E7, next to the coil
 * SaveDOSafeValueCmd uses. Its reply changes no module state.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SaveDOPowerOnCmd : MbCmd
    {
        public SaveDOPowerOnCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x00E7;
        }

        public override byte[] ToArray()
        {
            WriteSinglePDU pdu = new WriteSinglePDU(WriteSingleFunc.WriteSingleCoil);
            pdu.Address = Address;
            pdu.Value = 0xFF00;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        /// <summary>
        /// Only the base reply check runs; nothing is stored in the module.
        /// </summary>
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
