/*
 * Writes one coil per element of Enable, starting at 0x00EB plus StartIndex, the range
 * ReadDOPowerOnCmd reads back. The reply is only checked by the base class.
 */
using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SetDOPowerOnCmd : MbCmd
    {
        public SetDOPowerOnCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x00EB;
            StartIndex = 0;
        }

        public UInt16 StartIndex { get; set; }
        private bool[] _enable;
        public bool[] Enable
        {
            get { return _enable; }
            // Null is rejected on assignment, yet the field starts null, so Enable must be set
            // before ToArray or a NullReferenceException follows.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _enable = value;
            }
        }


        public override byte[] ToArray()
        {
            WriteMultipleCoilsPDU pdu = new WriteMultipleCoilsPDU();
            pdu.Address = Convert.ToUInt16(Address + StartIndex);
            // The quantity follows the array length; an empty array sends zero coils, and a length
            // over 65535 throws OverflowException.
            pdu.Quantity = Convert.ToUInt16(Enable.Length);
            BitArray ba = new BitArray(pdu.Quantity);
            // Element i becomes bit i, so Enable[0] targets coil 0x00EB + StartIndex and Enable[1]
            // the next coil.
            for (int index = 0; index < Enable.Length; index++)
            {
                ba[index] = Enable[index];
            }
            pdu.Values = ba.ByteArray;
            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray() ;
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
