/*
 * Writes 32-bit counter presets as pairs of 16-bit registers starting at 0x0032. Each counter
 * takes two addresses, and the word order matches what ReadCounterValuesCmd reassembles.
 */
using System;
using DispManager.Communication.Modbus;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal class SetCounterPresetCmd : MbCmd
    {
        public SetCounterPresetCmd(UInt16 transactionID)
            : base(transactionID)
        {
            Address = 0x0032;
            StartIndex = 0;
        }

        public UInt16 StartIndex { get; set; }

        private UInt32[] _presetValues;

        public UInt32[] PresetValues
        {
            get { return _presetValues; }
            // The setter rejects null, but the field starts null, so ToArray throws
            // NullReferenceException if PresetValues was never assigned.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _presetValues = value;
            }
        }

        public override byte[] ToArray()
        {
            WriteMultipleRegistersPDU pdu = new WriteMultipleRegistersPDU();
            // StartIndex counts counters, not registers: StartIndex 1 writes from 0x0034.
            pdu.Address = Convert.ToUInt16(Address + (StartIndex * 2));
            pdu.Values = new UInt16[PresetValues.Length * 2];

            int index = 0;
            for (int i = 0; i < PresetValues.Length; i++)
            {
                // The masks keep both halves within 0xFFFF, so these Convert.ToUInt16 calls cannot
                // overflow.
                UInt16 LowOrder = Convert.ToUInt16(PresetValues[i] & 0xFFFF);
                UInt16 HighOrder = Convert.ToUInt16((PresetValues[i] & 0xFFFF0000) >> 16);

                // The low word goes first: preset 0x00020001 becomes registers 0x0001 then 0x0002,
                // the order ReadCounterValuesCmd expects.
                pdu.Values[index] = LowOrder;
                pdu.Values[index + 1] = HighOrder;
                index += 2;
            }

            _requestAdu = new RequestADU(TransactionID, UnitID, pdu);
            return RequestAduToArray();
        }

        public override bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            return base.ParseResponse(responseAdu, module);
        }
    }
}
