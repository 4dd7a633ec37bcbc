/*
 * Writes one coil per element of Enable, starting at 0x0097 plus StartIndex, as a single
 * multiple-coils request. The reply is only checked by the base class.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SetCounterEnableCmd : MbCmd
    {
        public SetCounterEnableCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0097;
            StartIndex = 0;
        }

        public UInt16 StartIndex { get; set; }

        private bool[] _enable;
        public bool[] Enable
        {
            get { return _enable; }
            // Null is rejected here, but _enable starts null, so calling ToArray before any
            // assignment throws NullReferenceException.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _enable = value;
            }
        }
        

        public override byte[] ToArray()
        {
            WriteMultipleCoilsPDU pdu = new WriteMultipleCoilsPDU() ;
            pdu.Address = Convert.ToUInt16(Address + StartIndex);
            // The coil count comes from the array length, so an empty array yields Quantity 0, and
            // more than 65535 elements throws OverflowException.
            pdu.Quantity = Convert.ToUInt16(Enable.Length);
            BitArray ba = new BitArray(pdu.Quantity);
            // Element i goes to bit i, so Enable { true, false, true } becomes a three-coil write
            // with coil 0x0097 + StartIndex on and the next one off.
            for (int index = 0; index < Enable.Length; index ++)
            {
                ba[index] = Enable[index];
            }
            pdu.Values = ba.ByteArray;

            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
