/*
 * Reads the boot count as a single holding register at 0x0100. When the reply passes the base
 * function code check, it stores that register's value in the module through SetBootCount.
 */
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.Modbus;
using System;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadBootCountCmd : MbCmd
    {
        #region Construcors
        public ReadBootCountCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0100;
        }
        #endregion
        #region Methods
        public override byte[] ToArray()
        {
            ReadValuesPDU readCounter32PDU = new ReadValuesPDU(ReadFunc.ReadHoldingRegisters);

            readCounter32PDU.Address = Address; // 0x0100 Boot count
            readCounter32PDU.Quantity = 1;
            _requestAdu = new RequestADU(TransactionID, UnitID, readCounter32PDU);

            return RequestAduToArray();
        }
        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            // A false base result means the device answered with the error function code, and the
            // module is left unchanged.
            if (!base.ParseResponse(responseAdu, module))
                return false;

            // A reply with the right function code but another PDU type is treated as a protocol
            // fault and throws.
            ReadRegistersResponsePDU responsePDU = responseAdu.PDU as ReadRegistersResponsePDU;
            
            if(responsePDU == null)
                throw new InvalidOperationException("Invalid PDU Type");
            
            module.SetBootCount(responsePDU.Values[0]);
			return true;
        }
        #endregion
    }
}
