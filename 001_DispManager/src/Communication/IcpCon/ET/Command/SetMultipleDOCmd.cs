using System;
using Pelmeto.SXTools;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    /// <summary>
    /// Writes a run of coils starting at 0x0000 plus StartIndex, one per element of OutputState.
    /// This is the multi-coil form of SetDOCmd and covers the range ReadDOCmd reads.
    /// </summary>
    internal class SetMultipleDOCmd : MbCmd
    {
        public SetMultipleDOCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0000;
            StartIndex = 0;
        }

        public UInt16 StartIndex { get; set; }

        private bool[] _outputState;
        public bool[] OutputState
        {
            get { return _outputState; }
            // The setter refuses null, yet the backing field starts null, so OutputState must be
            // assigned before ToArray or a NullReferenceException follows.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _outputState = value;
            }
        }

        public override byte[] ToArray()
        {
            WriteMultipleCoilsPDU pdu = new WriteMultipleCoilsPDU();
            pdu.Address = Convert.ToUInt16(Address + StartIndex);
            // The array length sets the coil count: with StartIndex 2 and three states, coils 2 to
            // 4 are written; over 65535 elements throws OverflowException.
            pdu.Quantity = Convert.ToUInt16(OutputState.Length);
            BitArray ba = new BitArray(pdu.Quantity);
            // Index i of OutputState fills bit i, keeping coil order the same as array order.
            for (int index =0; index < OutputState.Length; index ++)
            {
                ba[index] = OutputState[index];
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
