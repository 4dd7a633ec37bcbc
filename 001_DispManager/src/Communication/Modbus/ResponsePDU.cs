using System;
using System.IO;

namespace DispManager.Communication.Modbus
{
    /// <summary>
    /// Response PDU: the function code, then the data of the function (big-endian).
    /// </summary>
    public abstract class ResponsePDU
    {
        public byte FunctionCode { get; internal set; }

        internal abstract void Deserialize(Stream stream);

        internal static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException("Modbus frame too short");
                }
                read += n;
            }
            return data;
        }

        internal static UInt16 ReadUInt16(Stream stream)
        {
            byte[] data = ReadBytes(stream, 2);
            return (UInt16)((data[0] << 8) | data[1]);
        }
    }

    /// <summary>
    /// Coils or discrete inputs (function codes 1 and 2), packed with the first one in the lowest
    /// bit of Values[0].
    /// </summary>
    public class ReadBitsResponsePDU : ResponsePDU
    {
        public byte[] Values { get; private set; }

        internal override void Deserialize(Stream stream)
        {
            Values = ReadBytes(stream, ReadBytes(stream, 1)[0]);
        }
    }

    /// <summary>
    /// Holding or input registers (function codes 3 and 4).
    /// </summary>
    public class ReadRegistersResponsePDU : ResponsePDU
    {
        public UInt16[] Values { get; private set; }

        internal override void Deserialize(Stream stream)
        {
            Values = new UInt16[ReadBytes(stream, 1)[0] / 2];
            for (int i = 0; i < Values.Length; i++)
            {
                Values[i] = ReadUInt16(stream);
            }
        }
    }

    /// <summary>
    /// Echo of a write (function codes 5, 6, 15 and 16): the address and the value written, or the
    /// quantity for the multiple writes. Only its function code is checked.
    /// </summary>
    public class WriteResponsePDU : ResponsePDU
    {
        internal override void Deserialize(Stream stream)
        {
            ReadBytes(stream, 4);
        }
    }

    /// <summary>
    /// Exception response: the request's function code with bit 7 set, then the exception code.
    /// </summary>
    public class ExceptionResponsePDU : ResponsePDU
    {
        internal override void Deserialize(Stream stream)
        {
            ReadBytes(stream, 1);
        }
    }
}
