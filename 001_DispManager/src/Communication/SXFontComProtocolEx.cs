/*
 * Reads a character set from a device or writes one to it over the first communication channel.
 * For a send, the CharacterSet setter has already converted the set into the device's binary
 * layout, and this class queues a write command followed by that data in ASCII form. For a
 * receive, it queues a read command for RxFontMode and keeps that job in _receiveJob. After an
 * error-free transfer ComJobDispatcher_FinishedHook sets Result; in Receive mode this happens only
 * after ParseResponse has rebuilt a character set from the answer. CharacterSet must therefore be
 * set before a send.
 */
using Pelmeto.SXTools;
using Pelmeto.SXTools.Fonts;
using System;
using System.Collections.Generic;
using System.Text;

namespace DispManager.Communication
{
    /// <summary>
    /// Schriftsatz-Protokoll <see cref="ComProtocolExBase"/>.
    /// </summary>
    internal class SXFontComProtocolEx : ComProtocolExBase
    {
        #region Constants

        private const string READ_CMD_FONT = "$R";

        private const string WRITE_CMD_FONT = "$S";

        /// <summary>
        /// Size digit appended to read and write commands for full-height fonts; CMD_FONT_HALF_SIZE
        /// is used for half height.
        /// </summary>
        private const string CMD_FONT_FULL_SIZE = "4";

        private const string CMD_FONT_HALF_SIZE = "3";

        private const string CMD_END = "\r\n";

        #endregion

        #region Members

        /// <summary>
        /// Schriftsatz. Wird verwendet, wenn Schriftsatz gesendet werden soll.
        /// </summary>
        private SXCharacterSet _sxCharacterSet;

        /// <summary>
        /// Binärdarstellung des Schriftsatzes, kann direkt auf den Rechner gesendet werden.
        /// </summary>
        private byte[] _fontBytes;

        /// <summary>
        /// Schriftsatz-Job, wird verwendet, wenn Schriftsatz empfangen werden soll.
        /// </summary>
        private RxSXFontComJob _receiveJob;

        #endregion

        #region Initialization

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public SXFontComProtocolEx()
        {
            TransferMode = TransferMode.Receive;
            Address = string.Empty;
            // Defaults to receiving a full-height character set with an empty address.
            RxFontMode = FontHeight.Full;
        }

        #endregion

        #region Properties

        public string Address { get; set; }

        /// <summary>
        /// Zu empfangender Schrifttyp.
        /// </summary>
        public FontHeight RxFontMode { get; set; }

        /// <summary>
        /// Für Senden: Zu sendender Schriftsatz. (Setter speichert zusätzlich eine Binärdarstellung im richtigen Format für den <see cref="ComProtocolExBase.ComChannels"/>.JobList)
        /// Für Empfangen: Empfangener Schriftsatz.
        /// </summary>
        public SXCharacterSet CharacterSet
        {
            get
            {
                return _sxCharacterSet;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _sxCharacterSet = value;

                var converter = new SXCpuCharacterSetConverter(_sxCharacterSet);
                // The conversion runs at assignment time, so SendComJob only needs _fontBytes
                // later; a null value throws before either field changes.
                _fontBytes = converter.ToSXCpuFormat();
            }
        }

        #endregion

        #region protected methods

        protected override void SetComChannelsHook()
        {
            // Only channel 0 is configured.
            ComChannels[0].PacketSize = PacketSize;

            if (TransferMode == TransferMode.Send)
            {
                ProgressAvailable = true;
                ComChannels[0].JobList = SendComJob();
            }
            else if(TransferMode == TransferMode.Receive)
            {
                ProgressAvailable = false;
                ComChannels[0].JobList = ReceiveComJob();
            }
            else
            {
                throw new NotSupportedException("TransferMode");
            }
        }

        /// <summary>
        /// Wird nach der Übertragung im OnSucceed oder OnError aufgerufen.
        /// </summary>
        protected override void ComJobDispatcher_FinishedHook(object sender)
        {
            if (ComChannels[0].Error != ComJobError.OK)
            {
                // Result stays as it was when the channel reported an error.
                return;
            }

            if (TransferMode == TransferMode.Send)
            {
                Result = TransferResult.Success;
            }
            else if (TransferMode == TransferMode.Receive)
            {
                if(ParseResponse())
                {
                    Result = TransferResult.Success;
                }
                else
                {
                    // A failed parse marks the data as invalid instead of raising an exception.
                    Result = TransferResult.RxInvalidData;
                }
            }
            else
            {
                throw new NotSupportedException("TransferMode");
            }
        }

        #endregion

        #region private methods

        private List<ComJob> SendComJob()
        {
            if (_sxCharacterSet == null)
            {
                // Sending without first assigning CharacterSet fails here.
                throw new ArgumentNullException("_sxCharacterSet");
            }

            List<ComJob> result = new List<ComJob>();

            StringBuilder sbCmd = new StringBuilder();
            sbCmd.Append(Address);
            sbCmd.Append(WRITE_CMD_FONT);
            // The size digit comes from the character set's own height, not from RxFontMode; e.g.
            // an empty address and a full-height set give "$S4".
            if (_sxCharacterSet.Height == FontHeight.Full)
            {
                sbCmd.Append(CMD_FONT_FULL_SIZE);
            }
            else if (_sxCharacterSet.Height == FontHeight.Half)
            {
                sbCmd.Append(CMD_FONT_HALF_SIZE);
            }
            else
            {
                throw new ArgumentOutOfRangeException("_sxCharacterSet.Height");
            }
            // Unlike the read command, the write command carries no CMD_END.
            NoResponseComJob cmdJob = new NoResponseComJob(Encoding.GetEncoding(_codePage).GetBytes(sbCmd.ToString()));
            result.Add(cmdJob);

            // The binary font is converted to ASCII form and queued as a second job after the
            // command job.
            var fontAsciiBytes = BinAsciiConverter.ToAscii(_fontBytes);
            NoResponseComJob fontJob = new NoResponseComJob(fontAsciiBytes);
            result.Add(fontJob);

            return result;
        }

        private List<ComJob> ReceiveComJob()
        {
            List<ComJob> result = new List<ComJob>();

            StringBuilder sbCmd = new StringBuilder();
            sbCmd.Append(Address);
            sbCmd.Append(READ_CMD_FONT);
            // e.g. an empty address and half height give "$R3" followed by CMD_END.
            if (RxFontMode == FontHeight.Full)
            {
                sbCmd.Append(CMD_FONT_FULL_SIZE);
            }
            else if (RxFontMode == FontHeight.Half)
            {
                sbCmd.Append(CMD_FONT_HALF_SIZE);
            }
            else
            {
                throw new ArgumentOutOfRangeException("RxFontMode");
            }
            sbCmd.Append(CMD_END);

            _receiveJob = new RxSXFontComJob(Encoding.GetEncoding(_codePage).GetBytes(sbCmd.ToString()));
            // Kept in _receiveJob so ParseResponse can read the answer later.
            _receiveJob.ResponseToutms = ResponseToutms;
            result.Add(_receiveJob);

            return result;
        }

        /// <summary>
        /// Wird nach dem Empfangen der Response aufgerufen.
        /// </summary>
        /// <returns>Wurde das Parsen der Response erfolgreich abgeschlossen?</returns>
        private bool ParseResponse()
        {
            // Turns the ASCII form of the answer back into binary.
            byte[] asciiBytesXparaXML = BinAsciiConverter.ToBinary(_receiveJob.Response);

            int sxCpuHeaderCount = SXCpuCharacterSetConverter.SXCpuHeaderBytes;
            // An answer too short to hold even the header is rejected.
            if (asciiBytesXparaXML.Length < sxCpuHeaderCount)
            {
                return false;
            }
            CharsetHeaderSXCpu header;
            try
            {
                header = SXCpuCharacterSetConverter.ToSXCpuHeader(asciiBytesXparaXML, 0, sxCpuHeaderCount);
            }
            catch (ArgumentException)
            {
                // An ArgumentException from header parsing counts as invalid data; other
                // exceptions are not caught here.
                return false;
            }

            // The header determines how many bytes the full character set needs, and a shorter
            // buffer is rejected.
            var charSetCount = SXCpuCharacterSetConverter.CalcCharSetBytes(header);
            if (asciiBytesXparaXML.Length < charSetCount)
            {
                return false;
            }

            SXCharacterSet resultCharSet = new SXCharacterSet();
            SXCpuCharacterSetConverter converter = new SXCpuCharacterSetConverter(resultCharSet);
            // The whole buffer, not only charSetCount bytes, is converted into a fresh character
            // set.
            converter.ToPCFormat(asciiBytesXparaXML, 0, asciiBytesXparaXML.Length);
            // Assigns the field directly, so _fontBytes is not recomputed from the received set.
            _sxCharacterSet = resultCharSet;

            return true;
        }

        #endregion
    }
}
