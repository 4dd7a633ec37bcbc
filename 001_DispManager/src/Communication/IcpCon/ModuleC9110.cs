/*
 * Decodes responses for an input-only module with up to 8 active-high inputs. Only the second
 * response byte is used; the first is ignored.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class ModuleC9110 : IcpConModule
    {
        public const int MaxInputs = 8;

        public ModuleC9110(int adr, int inputs)
            : base(adr, inputs, true, 0, true)
        {
            if (inputs > MaxInputs)
            {
                throw new ArgumentOutOfRangeException("inputs > MaxInputs");
            }
        }

        /// <summary>
        /// A latched read updates the inputs only when selectedLatchStatus is true, and DataChanged
        /// is set only if the byte differs.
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
            if (!selectedLatchStatus)
            {
                return;
            }
            if (_digitalInput.GetByte(0) != data[1])
            {
                DataChanged = true;
            }
            _digitalInput.SetByte(0, data[1]);
        }

        /// <summary>
        /// For example, data {0x00, 0x24} stores 0x24 as the input byte, whatever the first byte
        /// holds.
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
            if (_digitalInput.GetByte(0) != data[1])
            {
                DataChanged = true;
            }
            _digitalInput.SetByte(0, data[1]);
        }

    }
}
