using System;
using System.Collections.Generic;

namespace DispManager.Communication.Modbus
{
    /// <summary>
    /// Request PDU: function code and start address, then the data of the function; all 16-bit
    /// values are big-endian.
    /// </summary>
    public abstract class RequestPDU
    {
        protected RequestPDU(byte functionCode)
        {
            FunctionCode = functionCode;
        }

        public byte FunctionCode { get; private set; }

        /// <summary>
        /// Function code of the exception response to this request.
        /// </summary>
        public byte ErrFunctionCode
        {
            get { return (byte)(FunctionCode | 0x80); }
        }

        public UInt16 Address { get; set; }

        public byte[] ToArray()
        {
            List<byte> data = new List<byte> { FunctionCode };
            AddUInt16(data, Address);
            AddData(data);
            return data.ToArray();
        }

        protected abstract void AddData(List<byte> data);

        protected static void AddUInt16(List<byte> data, UInt16 value)
        {
            data.Add((byte)(value >> 8));
            data.Add((byte)value);
        }
    }

    /// <summary>
    /// Reads Quantity coils, discrete inputs or registers (function codes 1 to 4).
    /// </summary>
    public class ReadValuesPDU : RequestPDU
    {
        public ReadValuesPDU(ReadFunc function)
            : base((byte)function)
        {
        }

        public UInt16 Quantity { get; set; }

        protected override void AddData(List<byte> data)
        {
            AddUInt16(data, Quantity);
        }
    }

    /// <summary>
    /// Writes one coil (0xFF00 on, 0 off) or one register (function codes 5 and 6).
    /// </summary>
    public class WriteSinglePDU : RequestPDU
    {
        public WriteSinglePDU(WriteSingleFunc function)
            : base((byte)function)
        {
        }

        public UInt16 Value { get; set; }

        protected override void AddData(List<byte> data)
        {
            AddUInt16(data, Value);
        }
    }

    /// <summary>
    /// Writes Quantity coils, packed into Values with the first coil in the lowest bit.
    /// </summary>
    public class WriteMultipleCoilsPDU : RequestPDU
    {
        public WriteMultipleCoilsPDU()
            : base((byte)WriteMultipleFunc.WriteMultipleCoils)
        {
            Values = new byte[0];
        }

        public UInt16 Quantity { get; set; }
        public byte[] Values { get; set; }

        protected override void AddData(List<byte> data)
        {
            AddUInt16(data, Quantity);
            data.Add((byte)Values.Length);
            data.AddRange(Values);
        }
    }

    /// <summary>
    /// Writes one register per entry of Values.
    /// </summary>
    public class WriteMultipleRegistersPDU : RequestPDU
    {
        public WriteMultipleRegistersPDU()
            : base((byte)WriteMultipleFunc.WriteMultipleRegisters)
        {
            Values = new UInt16[0];
        }

        public UInt16[] Values { get; set; }

        protected override void AddData(List<byte> data)
        {
            AddUInt16(data, (UInt16)Values.Length);
            data.Add((byte)(Values.Length * 2));
            foreach (UInt16 value in Values)
            {
                AddUInt16(data, value);
            }
        }
    }
}
