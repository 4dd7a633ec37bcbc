using System;
using System.IO;

namespace DispManager.Communication.Modbus
{
    /// <summary>
    /// Modbus/TCP request: the 7-byte MBAP header (transaction id, protocol 0, length of unit id
    /// and PDU, unit id), then the PDU.
    /// </summary>
    public class RequestADU
    {
        public RequestADU(UInt16 transactionID, byte unitID, RequestPDU pdu)
        {
            if (pdu == null)
            {
                throw new ArgumentNullException("pdu");
            }
            _transactionID = transactionID;
            _unitID = unitID;
            PDU = pdu;
        }

        public RequestPDU PDU { get; private set; }

        public void Serialize(Stream stream)
        {
            byte[] pdu = PDU.ToArray();
            int length = pdu.Length + 1;
            byte[] header = { (byte)(_transactionID >> 8), (byte)_transactionID, 0, 0,
                (byte)(length >> 8), (byte)length, _unitID };
            stream.Write(header, 0, header.Length);
            stream.Write(pdu, 0, pdu.Length);
        }

        private readonly UInt16 _transactionID;
        private readonly byte _unitID;
    }
}
