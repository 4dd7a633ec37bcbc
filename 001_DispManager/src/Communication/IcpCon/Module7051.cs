/*
 * Decodes responses for an input-only module with up to 16 active-high inputs. The first response
 * byte holds the high input byte and the second holds the low one. Each byte is written only when
 * the bit store's ByteArray has a slot for it.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class Module7051 : IcpConModule
    {
        public const int MaxInputs = 16;

        public Module7051(int adr, int inputs)
            : base(adr, inputs,true,0,true)
        {
            if (inputs > MaxInputs)
            {
                throw new ArgumentOutOfRangeException("inputs > MaxInputs");
            }
        }

        /// <summary>
        /// Only a call with selectedLatchStatus true carries data; a call with false returns
        /// without touching the inputs.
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
            if (_digitalInput.ByteArray.Length > 1)
            {
                if (_digitalInput.GetByte(1) != data[0])
                {
                    DataChanged= true;
                }
                _digitalInput.SetByte(1, data[0]);
            }
            if (_digitalInput.ByteArray.Length > 0)
            {
                if (_digitalInput.GetByte(0) != data[1])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(0, data[1]);
            }
        }

        /// <summary>
        /// For example, data {0x0A, 0x81} stores 0x81 in byte 0 and 0x0A in byte 1. When ByteArray
        /// has a single byte, data[0] is dropped.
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
            if (_digitalInput.ByteArray.Length > 1)
            {
                if (_digitalInput.GetByte(1) != data[0])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(1, data[0]);
            }
            if (_digitalInput.ByteArray.Length > 0)
            {
                if (_digitalInput.GetByte(0) != data[1])
                {
                    DataChanged = true;
                }
                _digitalInput.SetByte(0, data[1]);
            }
        }
    }
}
