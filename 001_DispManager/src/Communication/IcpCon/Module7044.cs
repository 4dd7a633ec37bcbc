/*
 * Decodes responses for a module with up to 4 active-low inputs and 8 active-high outputs. The
 * first response byte carries the output bits and the second carries the input bits; both are kept
 * in byte 0 of their bit stores.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class Module7044 : IcpConModule
    {
        public const int MaxInputs = 4;
        public const int MaxOutputs = 8;

        /// <summary>
        /// Passes inputActiveState false and outputActiveState true to the base, then enforces this
        /// type's limits.
        /// </summary>
        public Module7044(int adr, int inputs, int outputs)
            : base(adr, inputs, false, outputs, true)
        {
            if (inputs > 4)
            {
                throw new ArgumentOutOfRangeException("inputs > MaxInputs");
            }
            if (outputs > 8)
            {
                throw new ArgumentOutOfRangeException("outputs > MaxOutputs");
            }
        }

        /// <summary>
        /// Stores bytes without inversion. With selectedLatchStatus true, only the output byte is
        /// taken from data[0]; with false, only the input byte is taken from data[1].
        /// </summary>
        public override void SetLatchedDataReaded(byte[] data, bool selectedLatchStatus)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (data.Length < 2)
            {
                throw new ArgumentOutOfRangeException("data.Length");
            }
            if (selectedLatchStatus)
            {
                if (_digitalOutput.GetByte(0) != data[0])
                {
                    DataChanged = true;
                }
                _digitalOutput.SetByte(0, data[0]);
            }
            if (!selectedLatchStatus)
            {
                if (_digitalInput.GetByte(0) != data[1])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(0, data[1]);
            }
        }

        /// <summary>
        /// Because the constructor fixes the active states, only the direct-output and
        /// inverted-input branches run for this type. For example, data {0x03, 0xFE} stores 0x03 as
        /// the outputs and 0x01 as the inputs.
        /// </summary>
        public override void SetDataReaded(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (data.Length < 2)
            {
                throw new ArgumentOutOfRangeException("data.Length");
            }
            if (OutputActiveState)
            {
                if (_digitalOutput.GetByte(0) != data[0])
                {
                    DataChanged = true;
                }
                _digitalOutput.SetByte(0, data[0]);
            }
            else
            {
                if (_digitalOutput.GetByte(0) != (byte)~data[0])
                {
                    DataChanged = true;
                }
                _digitalOutput.SetByte(0, (byte)~data[0]);
            }
            if (InputActiveState)
            {
                if (_digitalInput.GetByte(0) != data[1])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(0, data[1]);
            }
            else
            {
                if (_digitalInput.GetByte(0)!= (byte)~data[1])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(0, (byte)~data[1]);
            }
        }
    }
}
