/*
 * Converts charset headers between their structs and a stream, in two byte layouts.
 * CharsetHeaderFormatter handles CharsetHeader as eight 4-byte little-endian fields: charCount,
 * xPixel, yPixel, lBorder, rBorder, startMapping, endMapping and fontSpacing.
 * CharsetHeaderSXCpuFormatter handles CharsetHeaderSXCpu as a 2-byte charCount followed by five
 * single bytes. Only Serialize and Deserialize of IFormatter do work; the other members throw
 * NotSupportedException. Each Deserialize reads fields in the order its Serialize writes them, so
 * the two must change together.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.IO;

using System.Runtime.InteropServices;

namespace Pelmeto.SXTools.Fonts
{
    /// <summary>
    /// charset Header serializer
    /// </summary>
    class CharsetHeaderFormatter : IFormatter
    {

            #region IFormatter Members

        /// <summary>
        /// Binder, Context and SurrogateSelector exist only to satisfy IFormatter; both get and set
        /// throw.
        /// </summary>
        public SerializationBinder Binder
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public StreamingContext Context
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public object Deserialize(Stream serializationStream)
        {
            // A stream with fewer bytes left than the marshalled CharsetHeader size throws
            // IOException before any field is read; using Length and Position means the stream
            // must be seekable.
            int charsetHeaderSize = Marshal.SizeOf(typeof(CharsetHeader));
            if (serializationStream.Length - serializationStream.Position < charsetHeaderSize)
            {
                throw new IOException();
            }
            CharsetHeader header = new CharsetHeader();
            // One 4-byte buffer is reused for every field; each Read overwrites it before the next
            // conversion.
            byte[] buffer = new byte[4];
            serializationStream.Read(buffer, 0, buffer.Length);
            header.charCount = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.xPixel = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.yPixel = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.lBorder = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.rBorder = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.startMapping = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            header.endMapping = ByteArrayToInt32(buffer);

            serializationStream.Read(buffer, 0, buffer.Length);
            // fontSpacing is the only unsigned field and so goes through ByteArrayToUInt32.
            header.fontSpacing = ByteArrayToUInt32(buffer);

            return header;
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            // Any object other than a CharsetHeader, null included, is rejected with
            // ArgumentException.
            if (!(graph is CharsetHeader))
            {
                throw new ArgumentException("Incorrect Type");
            }

            CharsetHeader header = (CharsetHeader)graph;

            // Write Header
            serializationStream.Write(Int32ToByteArray(header.charCount), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.xPixel), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.yPixel), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.lBorder), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.rBorder), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.startMapping), 0, sizeof(Int32));
            serializationStream.Write(Int32ToByteArray(header.endMapping), 0, sizeof(Int32));
            serializationStream.Write(UInt32ToByteArray(header.fontSpacing), 0, sizeof(UInt32));
        }

        public ISurrogateSelector SurrogateSelector
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Writes the least significant byte first: 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}.
        /// For a negative value the arithmetic shift fills with ones, but the 0xFF mask keeps each
        /// byte right, so -1 becomes four 0xFF bytes.
        /// </summary>
        private byte[] Int32ToByteArray(Int32 value)
        {
            byte[] buffer = new byte[sizeof(Int32)];

            for (int index = 0; index < sizeof(Int32); index++)
            {
                buffer[index] = (byte)(value >> (index * 8) & 0xFF);
            }

            return buffer;
        }

        private byte[] UInt32ToByteArray(UInt32 value)
        {
            byte[] buffer = new byte[sizeof(UInt32)];

            for (int index = 0; index < sizeof(UInt32); index++)
            {
                buffer[index] = (byte)(value >> (index * 8) & 0xFF);
            }

            return buffer;
        }

        /// <summary>
        /// Inverse of Int32ToByteArray: byte i is shifted left by 8*i and summed. The last byte
        /// wraps into the sign bit, so {0xFF, 0xFF, 0xFF, 0xFF} gives 16777215 + (0xFF &lt;&lt; 24
        /// = -16777216) = -1, restoring negative values.
        /// </summary>
        private Int32 ByteArrayToInt32(Byte[] buffer)
        {
            if (buffer.Length != sizeof(UInt32)) 
                throw new ArgumentException();

            Int32 res = 0;
            for (int index = 0; index < sizeof(Int32); index++)
            {
                res += buffer[index] << (index * 8);
            }

            return res;
        }

        /// <summary>
        /// Same little-endian sum, but each byte is cast to UInt32 before shifting, so {0x00, 0x00,
        /// 0x00, 0x80} yields 2147483648 instead of a negative number.
        /// </summary>
        private UInt32 ByteArrayToUInt32(Byte[] buffer)
        {
            if (buffer.Length != sizeof(UInt32))
                throw new ArgumentException();

            UInt32 res = 0;
            for (int index = 0; index < sizeof(UInt32); index++)
            {
                res += (UInt32)buffer[index] << (index * 8);
            }

            return res;
        }

        #endregion
    }

    /// <summary>
    /// charset Header serializer for SXCpu Format
    /// </summary>
    class CharsetHeaderSXCpuFormatter : IFormatter
    {

            #region IFormatter Members

        public SerializationBinder Binder
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public StreamingContext Context
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public object Deserialize(Stream serializationStream)
        {
            // As in CharsetHeaderFormatter, too few remaining bytes for the marshalled
            // CharsetHeaderSXCpu throws IOException up front.
            int charsetHeaderSize = Marshal.SizeOf(typeof(CharsetHeaderSXCpu));
            if (serializationStream.Length - serializationStream.Position < charsetHeaderSize)
            {
                throw new IOException();
            }

            CharsetHeaderSXCpu header = new CharsetHeaderSXCpu();
            // charCount uses BitConverter and therefore the platform's byte order; Serialize uses
            // BitConverter.GetBytes, so the pair round-trips on the same platform.
            byte[] buffer = new byte[2]; 
            serializationStream.Read(buffer, 0, buffer.Length);
            header.charCount = BitConverter.ToUInt16(buffer, 0);

            // Each remaining field is one byte. ReadByte returns -1 at end of stream, which
            // Convert.ToByte rejects with OverflowException.
            header.xPixel = Convert.ToByte(serializationStream.ReadByte());
            header.yPixel = Convert.ToByte(serializationStream.ReadByte());
            header.startMapping = Convert.ToByte(serializationStream.ReadByte());
            header.endMapping = Convert.ToByte(serializationStream.ReadByte());
            header.monoSpaced = Convert.ToByte(serializationStream.ReadByte());
            

            return header;
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            if (!(graph is CharsetHeaderSXCpu))
            {
                throw new ArgumentException("Incorrect Type");
            }

            CharsetHeaderSXCpu header = (CharsetHeaderSXCpu)graph;

            // Write Header
            serializationStream.Write(BitConverter.GetBytes(header.charCount), 0, sizeof(UInt16));
            // The five single bytes follow charCount in the order Deserialize reads them; changing
            // one side alone would shift every later field.
            serializationStream.WriteByte(header.xPixel);
            serializationStream.WriteByte(header.yPixel);
            serializationStream.WriteByte(header.startMapping);
            serializationStream.WriteByte(header.endMapping);
            serializationStream.WriteByte(header.monoSpaced);
        }

        public ISurrogateSelector SurrogateSelector
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        #endregion
    }
}
