/*
 * Reads the one holding register at 0x0101, the register SetHostWatchDogCmd writes, and passes its
 * raw value to the module through SetHostWatchDogTout.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class ReadHostWatchDogCmd : MbCmd
    {
        public ReadHostWatchDogCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0101;
        }

        public override byte[] ToArray()
        {
            ReadValuesPDU pdu = new ReadValuesPDU(ReadFunc.ReadHoldingRegisters);
            pdu.Address = Address;
            pdu.Quantity = 1;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (!base.ParseResponse(responseAdu, module))
                return false;

            ReadRegistersResponsePDU registerPdu = responseAdu.PDU as ReadRegistersResponsePDU;
            if (registerPdu == null)
                throw new InvalidOperationException("Invalid PDU Type");
            // Only the first register is used, matching the single register requested in ToArray;
            // an empty Values array would throw IndexOutOfRangeException here.
            module.SetHostWatchDogTout(registerPdu.Values[0]);

            return true;
        }
    }
}
