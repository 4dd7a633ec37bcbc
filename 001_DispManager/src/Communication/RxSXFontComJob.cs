/*
 * Collects a character set that arrives as ASCII text, with two ASCII bytes for each binary byte,
 * and tells the base ComJob when the response is complete. A two-state machine first waits for the
 * whole header and decodes it to learn the character set size. It then waits until the response
 * reaches that length. ClearResponse resets the job to the header stage so it can receive again.
 */
using System;
using Pelmeto.SXTools.Fonts;
using Pelmeto.SXTools;

namespace DispManager.Communication
{
    class RxSXFontComJob : ComJob
    {
        enum RxState
        {
            RxHeader,
            RxData
        };

        RxState _rxState;
        int _bytesToRx;

        public RxSXFontComJob(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Called as data accumulates in Response, and returns true once nothing more has to be
        /// awaited.
        /// </summary>
        public override bool CheckResponseComplete()
        {
            switch (_rxState)
            {
                case RxState.RxHeader:
                    try
                    {
                        if (RxHeader() == true)
                        {
                            _rxState = RxState.RxData;
                            // The rest may have come with the header.
                            return (Response.Length >= _bytesToRx);
                        }
                        return false;
                    }
                    catch (ArgumentException)
                    {
                        // If the converter rejects the header with ArgumentException, the job ends
                        // as complete instead of waiting for more data.
                        return true;
                    }
                case RxState.RxData:
                    {
                        byte[] response = Response;
                        return (response.Length >= _bytesToRx);
                    }
                default:
                    throw new InvalidOperationException("_rxState");
            }
        }

        public override void ClearResponse()
        {
            base.ClearResponse();
            _rxState = RxState.RxHeader;
            _bytesToRx = 0;
        }

        bool RxHeader()
        {
            byte[] response = Response;
            int headerAsciiSize = SXCpuCharacterSetConverter.SXCpuHeaderBytes;
            // Each binary byte arrives as two ASCII bytes, so the header takes up twice its binary
            // size at the start of the response.
            headerAsciiSize *= 2;
            if (response.Length >= headerAsciiSize)
            {
                byte[] binaryResponse = BinAsciiConverter.ToBinary(response, 0, headerAsciiSize);
                CharsetHeaderSXCpu sxCpuHeader = SXCpuCharacterSetConverter.ToSXCpuHeader(binaryResponse);
                _bytesToRx = SXCpuCharacterSetConverter.CalcCharSetBytes(sxCpuHeader);
                // Doubles the binary byte count to get the ASCII length, which is compared with
                // the whole response length. For example, 100 binary bytes mean waiting for 200
                // response bytes.
                _bytesToRx *= 2;
                return true;
            }
            return false;
        }
    }
}
