/*
 * Builds the job lists for reading and writing fixed texts on a device through the first
 * communication channel, and interprets the result. SetComChannelsHook chooses by TransferMode.
 * Send gets a single job that packs every entry of TextList into one write command. Receive gets a
 * single job whose answer ends at EOT_RX. That receive job is kept in _receiveJob so
 * ComJobDispatcher_FinishedHook, after an error-free transfer, can split its response back into
 * TextList, which serves as input for sending and output for receiving.
 */
using Pelmeto.SXTools;
using Pelmeto.SXTools.Fonts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DispManager.Communication
{
    /// <summary>
    /// Festtext-Protokoll <see cref="ComProtocolExBase"/>.
    /// </summary>
    internal class FixTextComProtocolEx : ComProtocolExBase
    {
        #region Constants

        private const string READ_CMD = "$RT";

        private const string WRITE_CMD = "$ST";

        /// <summary>
        /// End of Text Receive (RX)
        /// </summary>
        private const string EOT_RX = "$Z";

        /// <summary>
        /// End of Text Transmit (TX)
        /// </summary>
        private const string EOT_TX = "$Z";

        /// <summary>
        /// Line terminator that ends the read command; it is also removed from every text before
        /// sending.
        /// </summary>
        private const string EOT_CMD = "\r\n";

        /// <summary>
        /// Hex: 24 34 -> dec: 36 52
        /// </summary>
        private const string TEXT_END = "$4";

        #endregion

        #region members
        
        /// <summary>
        /// Wird verwendet, wenn Response geparsed wird.
        /// </summary>
        private EotResponseComJob _receiveJob;

        /// <summary>
        /// Zu sendender Text oder empfangene Antwort.
        /// </summary>
        private List<string> _textList = new List<string>();

        #endregion

        #region constructor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public FixTextComProtocolEx()
        {
            Address = string.Empty;
            TransferMode = TransferMode.Send;
            // TextList starts with one empty entry, so a send without any text set still writes
            // one TEXT_END.
            _textList.Add("");
        }

        #endregion

        #region Properties

        public string Address { get; set; }

        /// <summary>
        /// <para>Für Senden: Text, der an den Rechner gesendet werden soll (initial: _textList mit einem Element "")</para>
        /// <para>Für Empfangen: Antwort, die von den Rechner empfangen wird (initial: _textList mit einem Element "")</para>
        /// </summary>
        public List<string> TextList
        {
            get
            {
                return _textList;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _textList = value;

                // An empty list is replaced by one empty entry, keeping the same at-least-one rule
                // as the constructor.
                if (_textList.Count == 0)
                {
                    _textList.Add("");
                }
            }
        }

        #endregion

        #region protected methods

        protected override void SetComChannelsHook()
        {
            ComChannels[0].PacketSize = PacketSize;

            if (TransferMode == TransferMode.Send)
            {
                ProgressAvailable = true;
                ComChannels[0].JobList = SendComJob();
            }
            else if (TransferMode == TransferMode.Receive)
            {
                ProgressAvailable = false;
                ComChannels[0].JobList = ReceiveComJob();
            }
            else
            {
                // Any mode other than Send or Receive is rejected, both here and when the transfer
                // finishes.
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
                // On a channel error Result is left untouched here.
                return;
            }

            if (TransferMode == TransferMode.Send)
            {
                Result = TransferResult.Success;
            }
            else if (TransferMode == TransferMode.Receive)
            {
                // Only in Receive mode is the response parsed and re-encoded; a send sets Success
                // directly.
                if (ParseResponse())
                {
                    EncodeResponse();
                    Result = TransferResult.Success;
                }
                else
                {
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

        private List<ComJob> ReceiveComJob()
        {
            List<ComJob> result = new List<ComJob>();

            List<byte> cmdJobByteList = new List<byte>();
            // Command bytes are Address, READ_CMD and EOT_CMD; with an empty address the read
            // command is "$RT" followed by EOT_CMD.
            cmdJobByteList.AddRange(SXEncoding.GetBytes(Address.ToArray()));
            cmdJobByteList.AddRange(SXEncoding.GetBytes(READ_CMD.ToArray()));
            cmdJobByteList.AddRange(SXEncoding.GetBytes(EOT_CMD.ToArray()));

            EotResponseComJob job = new EotResponseComJob(cmdJobByteList.ToArray());
            // The job stops waiting once EOT_RX appears in the answer and cuts the response right
            // after that marker.
            job.ResponseEot = SXEncoding.GetBytes(EOT_RX.ToArray());
            job.ResponseToutms = ResponseToutms;
            result.Add(job);
            _receiveJob = job;

            return result;
        }

        private List<ComJob> SendComJob()
        {
            List<ComJob> result = new List<ComJob>();

            StringBuilder sbCmd = new StringBuilder();
            sbCmd.Append(Address);
            sbCmd.Append(WRITE_CMD);
            string textString;
            foreach (var text in _textList)
            {
                // Line breaks inside a text are removed, each text is closed with TEXT_END and the
                // whole command with EOT_TX; e.g. an empty address and texts "Hi" and "Yo" give
                // "$STHi$4Yo$4$Z".
                textString = text.Replace(EOT_CMD, "");
                sbCmd.Append(textString);
                sbCmd.Append(TEXT_END);
            }
            sbCmd.Append(EOT_TX);

            List<byte> byteArray = new List<byte>();
            byteArray.AddRange(SXEncoding.GetBytes(sbCmd.ToString().ToArray()));

            NoResponseComJob cmdJob = new NoResponseComJob(byteArray.ToArray());
            result.Add(cmdJob);

            return result;
        }

        /// <summary>
        /// Versucht die bereits empfangene Response zu parsen.
        /// </summary>
        /// <returns>Wurde das Parsen der Response erfolgreich abgeschlossen?</returns>
        private bool ParseResponse()
        {
            // The raw response is decoded with the _codePage encoding before it is split.
            string responseString = Encoding.GetEncoding(_codePage).GetString(_receiveJob.Response);

            string addressCommand = Address + READ_CMD;
            // The echoed address and read command are removed only when they stand at the very
            // start.
            if (responseString.IndexOf(addressCommand) == 0)
            {
                responseString = responseString.Substring(addressCommand.Length);
            }

            string[] textArray = responseString.Split(new string[] { TEXT_END }, StringSplitOptions.None);
            for (int i = 0; i < textArray.Length; i++)
            {
                // Inserts EOT_CMD after every "$C" in each piece.
                textArray[i] = textArray[i].Replace("$C", "$C" + EOT_CMD);
            }

            _textList.Clear();
            _textList.AddRange(textArray);
            // Split yields one piece more than there are TEXT_END markers, and the last piece,
            // holding what follows the final marker, is dropped; e.g. "A$4B$4$Z" gives "A", "B",
            // "$Z" and leaves "A", "B". Without any marker the list ends up empty.
            _textList.RemoveAt(_textList.Count - 1);
            
            return true;
        }

        private void EncodeResponse()
        {
            for (int i = 0; i < _textList.Count; i++)
            {
                var text = _textList[i];
                // Each text is turned into UTF-8 bytes and decoded again with SXEncoding.
                _textList[i] = SXEncoding.GetString(Encoding.UTF8.GetBytes(text));
            }
        }

        #endregion
    }
}
