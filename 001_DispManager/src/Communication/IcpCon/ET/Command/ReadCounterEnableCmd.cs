/*
 * Reads Quantity counter-enable coils starting at 0x0097 plus StartIndex. On a valid reply it
 * unpacks the returned bytes into booleans and writes them into the module at StartIndex. Quantity
 * defaults to 0, so the caller must set it to get any states.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using Pelmeto.SXTools;
using System;
using System.Linq;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadCounterEnableCmd : MbCmd
    {
        #region Construcors
        public ReadCounterEnableCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0097;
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

            ReadValuesPDU readCounterPDU = new ReadValuesPDU(ReadFunc.ReadCoils);

            readCounterPDU.Address = Convert.ToUInt16(Address + StartIndex);
            readCounterPDU.Quantity = Quantity;
            _requestAdu = new RequestADU(TransactionID, UnitID, readCounterPDU);

            return RequestAduToArray();
        }
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;

            ReadBitsResponsePDU responsePDU = responseAdu.PDU as ReadBitsResponsePDU;

            if (responsePDU == null)
                throw new InvalidOperationException("Invalid PDU Type");

            // Coil replies come packed in whole bytes, so Quantity 10 arrives in 2 bytes. That is
            // why Quantity is passed along with the bytes to recover the flags.
            BitArray bitArray = new BitArray(responsePDU.Values, Quantity);
            module.SetCounterEnableState(bitArray.ToArray(), StartIndex);
			return true;
        }
        #endregion
    }
}
