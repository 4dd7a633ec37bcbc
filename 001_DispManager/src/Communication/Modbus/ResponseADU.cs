/*
 * Reads a Modbus/TCP reply from a stream in two calls. DeserializeHeader consumes the 7-byte MBAP
 * header, and DeserializePDU then reads the function code and lets the matching PDU class read the
 * rest. The calls must come in that order, since each reads on from the stream's position.
 * ReadBytes keeps reading until it has the requested count and throws EndOfStreamException when
 * the stream ends first.
 */
using System;
using System.IO;

namespace DispManager.Communication.Modbus
{
    /// <summary>
    /// MBAP header of a reply; Length counts the unit id and the PDU.
    /// </summary>
    public class MbapHeader
    {
        public UInt16 TransactionID { get; set; }
        /// <summary>
        /// For a read of two holding registers, the PDU is 1 function code byte, 1 byte count and 4
        /// data bytes, 6 in all, so Length is 7.
        /// </summary>
        public UInt16 Length { get; set; }
    }

    /// <summary>
    /// Modbus/TCP reply, read in two steps: the header, then the PDU chosen by its function code.
    /// </summary>
    public class ResponseADU
    {
        public MbapHeader Header { get; private set; }
        public ResponsePDU PDU { get; private set; }

        public void DeserializeHeader(Stream stream)
        {
            // Protocol id (always 0) and unit id are not needed.
            byte[] header = ResponsePDU.ReadBytes(stream, 7);
            // The 16-bit fields are big-endian; for example, bytes 0x00 0x07 at offsets 4 and 5
            // give Length 7.
            Header = new MbapHeader
            {
                TransactionID = (UInt16)((header[0] << 8) | header[1]),
                Length = (UInt16)((header[4] << 8) | header[5])
            };
        }

        public void DeserializePDU(Stream stream)
        {
            byte functionCode = ResponsePDU.ReadBytes(stream, 1)[0];
            ResponsePDU pdu;
            // This is checked before the switch, because an exception code such as 0x83 (3 | 0x80
            // after a failed holding register read) matches no case.
            if ((functionCode & 0x80) != 0)
            {
                pdu = new ExceptionResponsePDU();
            }
            else
            {
                switch (functionCode)
                {
                    case (byte)ReadFunc.ReadCoils:
                    case (byte)ReadFunc.ReadDiscreteInputs:
                        pdu = new ReadBitsResponsePDU();
                        break;
                    case (byte)ReadFunc.ReadHoldingRegisters:
                    case (byte)ReadFunc.ReadInputRegisters:
                        pdu = new ReadRegistersResponsePDU();
                        break;
                    case (byte)WriteSingleFunc.WriteSingleCoil:
                    case (byte)WriteSingleFunc.WriteSingleRegister:
                    case (byte)WriteMultipleFunc.WriteMultipleCoils:
                    case (byte)WriteMultipleFunc.WriteMultipleRegisters:
                        pdu = new WriteResponsePDU();
                        break;
                    default:
                        // The throw comes after the function code byte is consumed, and PDU keeps
                        // its previous value.
                        throw new InvalidDataException("Unknown Modbus function code " + functionCode);
                }
            }
            // The code is set here because each Deserialize reads only the bytes after it.
            pdu.FunctionCode = functionCode;
            pdu.Deserialize(stream);
            PDU = pdu;
        }
    }
}
