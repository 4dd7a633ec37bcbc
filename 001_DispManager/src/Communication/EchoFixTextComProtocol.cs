using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelmeto.SXTools.Fonts;
using DispManager.Components.Storage;

namespace DispManager.Communication
{
    /// <summary>
    /// Implements a Communication Protocol to send fixed text to the pelmeto
    /// display.
    /// </summary>
    internal class EchoFixTextComProtocol : ComProtocolExBase
    {
        /// <summary>
        /// Command String to read the text line with a ascii stream.
        /// </summary>
        private const string READ_CMD = "$RT";
        /// <summary>
        /// Command string to write a text line with a ascii string.
        /// </summary>
        private const string WRITE_CMD = "$ST";
        /// <summary>
        /// EOT string delimiter for a fixed text line.
        /// </summary>
        private const string EOT_FIX_TEXT = "$Z";
        /// <summary>
        /// EOT string delimiter for a command.
        /// </summary>
        private const string EOT_CMD = "\r\n";
        /// <summary>
        /// Marks the end of a text in both directions.
        /// </summary>
        private const string TEXT_END = "$4";
        /// <summary>
        /// Command string to turn echo mode on leds with 16 segment.
        /// </summary>
        private const string CMD_ECHO_ON = "$refl1";
        /// <summary>
        /// Com job to read a text from display.
        /// </summary>
        private EotResponseComJob _receiveFontJob;
        /// <summary>
        /// Com job to write a text to display.
        /// </summary>
        private MultiEotResponseComJob _sendFontEchoJob;
        /// <summary>
        /// Com job to enable echo mode.
        /// </summary>
        private MultiEotResponseComJob _cmdEchoOnJob;

        /// <summary>
        /// Holds the full frame text expected back, built while the send jobs are created.
        /// </summary>
        private string _expectedEcho = "";

        private List<string> _textList = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EchoFixTextComProtocol" /> class.
        /// </summary>
        public EchoFixTextComProtocol()
        {
            this.Address = String.Empty;
            this.TransferMode = TransferMode.Send;
            // The text list always holds at least one entry, so a send always carries at least one
            // text end marker.
            _textList.Add("");
        }

        /// <summary>
        /// Gets or sets the display address.
        /// </summary>
        /// <value>
        /// The display address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets the text for Send or Receive.
        /// </summary>
        /// <returns></returns>
        public List<string> TextList
        {
            get { return _textList; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException();
                // An empty list is refilled with one empty entry, keeping at least one entry.
                _textList = value;
                if (_textList.Count == 0)
                    _textList.Add("");
            }
        }

        #region Overrides for ComProtocolExBase

        protected override void SetComChannelsHook()
        {
            // Jobs must be built after channels are set, because this hook assigns them to channel
            // 0.
            this.ComChannels[0].PacketSize = this.PacketSize;
            if (this.TransferMode == TransferMode.Send)
            {
                this.ProgressAvailable = true;
                this.ComChannels[0].JobList = SendComJob();
            }
            else if (this.TransferMode == TransferMode.Receive)
            {
                this.ProgressAvailable = false; // No progressbar
                this.ComChannels[0].JobList = ReceiveComJob();
            }
            else
                throw new NotSupportedException("TransferMode");
        }

        /// <summary>
        /// Called when the job timed out and processing was aborted. If the job has timed out
        /// and processing was aborted we shouldn not expect a response. That's not got through error
        /// processing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ComJobDispatcherArgs" /> instance containing the event data.</param>
        protected override void ComJobDispatcher_TimedOut(object sender, ComJobDispatcherArgs e)
        {
            ComJobDispatcher cjd = (ComJobDispatcher)sender;
            // Only a timeout of the echo on command aborts the whole run; timeouts of other jobs
            // are not acted on here.
            if (e.ComJob == _cmdEchoOnJob)
            {
                cjd.Abort();
            }
        }

        protected override void ComJobDispatcher_FinishedHook(object sender)
        {
            // On any channel error the result mapped by the base is kept and the response is not
            // inspected.
            if (ComChannels[0].Error != ComJobError.OK)
                return;

            if (this.TransferMode == TransferMode.Send)
            {
                string response = System.Text.Encoding.GetEncoding(_codePage).GetString(_sendFontEchoJob.Response);
                // The echo must match the sent frame exactly, including address and end marker;
                // any difference counts as invalid data.
                if (response == _expectedEcho)
                    Result = TransferResult.Success;
                else
                    Result = TransferResult.RxInvalidData;
            }
            else if (this.TransferMode == TransferMode.Receive)
            {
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
                throw new NotSupportedException("TransferMode");
        }

        #endregion


        private List<ComJob> ReceiveComJob()
        {
            List<ComJob> result = new List<ComJob>();
            _receiveFontJob = new EotResponseComJob(EncodeFrame(READ_CMD, EOT_CMD));
            // The read answer ends at the fixed text end marker, not at a line end.
            _receiveFontJob.ResponseEot = SXEncoding.GetBytes(EOT_FIX_TEXT.ToArray());
            _receiveFontJob.ResponseToutms = ResponseToutms;
            result.Add(_receiveFontJob);
            return result;
        }
        private List<ComJob> SendComJob()
        {
            List<ComJob> result = new List<ComJob>();
            // Build request
            StringBuilder sb = new StringBuilder();
            sb.Append(WRITE_CMD);
            string line = "";
            foreach (string text in _textList)
            {
                // Line breaks are removed from each text before sending; e.g. "AB$C\r\nCD" is sent
                // as "AB$CCD".
                line = text.Replace(EOT_CMD, "");
                sb.Append(line);
                sb.Append(TEXT_END);
            }
            _sendFontEchoJob = new MultiEotResponseComJob(EncodeFrame(sb.ToString(), EOT_FIX_TEXT));
            
            _sendFontEchoJob.ResponseToutms = ResponseToutms;
            _sendFontEchoJob.ResponseMultiEot.Add(SXEncoding.GetBytes(EOT_FIX_TEXT.ToArray()));

            // The echo on command is queued before the text, so the display echoes the text frame
            // that follows.
            _cmdEchoOnJob = new MultiEotResponseComJob(EncodeFrame(CMD_ECHO_ON, EOT_CMD));
            _cmdEchoOnJob.ResponseToutms = ResponseToutms;
            _cmdEchoOnJob.ResponseMultiEot.Add(SXEncoding.GetBytes(EOT_CMD.ToArray()));

            result.Add(_cmdEchoOnJob);
            result.Add(_sendFontEchoJob);

            // Expected echo is address, command, texts each ending in $4, then $Z.
            _expectedEcho = Address + sb.ToString() + EOT_FIX_TEXT;
            return result;
        }

        /// <summary>
        /// Validates the response form the display and if okay extract the values from it.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if response valid, <c>false</c> otherwise.
        /// </returns>
        private bool ParseResponse()
        {
            string responseValue = System.Text.Encoding.GetEncoding(_codePage).GetString(_receiveFontJob.Response);
            string respHeader = Address + READ_CMD;
            // The address and read command are removed only when the answer starts with them.
            if (responseValue.IndexOf(respHeader) == 0)
                responseValue = responseValue.Substring(respHeader.Length);
            string[] textList = responseValue.Split(new string[] { TEXT_END }, StringSplitOptions.None);
            // Add the line break after each $C again.
            for (int i = 0; i < textList.Length; i++)
                textList[i] = textList[i].Replace("$C", "$C\r\n");
            _textList.Clear();
            _textList.AddRange(textList);
            // The last part after the final $4 is dropped; e.g. "A$4B$4$Z" splits into "A", "B"
            // and "$Z", and "$Z" is dropped.
            _textList.RemoveAt(_textList.Count - 1);
            return true;
        }

        private void EncodeResponse()
        {
            for (int i = 0; i < _textList.Count; i++)
            {
                string responseValue = _textList[i];
                _textList[i] = SXEncoding.GetString(System.Text.Encoding.UTF8.GetBytes(responseValue));
            }
        }

        /// <summary>
        /// Encodes the frame.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="eot">The eot.</param>
        /// <returns></returns>
        private byte[] EncodeFrame(string data, string eot)
        {
            List<byte> bytes = new List<byte>();
            // Every frame starts with the display address; an empty address sends no prefix.
            bytes.AddRange(SXEncoding.GetBytes(Address.ToArray()));
            bytes.AddRange(SXEncoding.GetBytes(data.ToArray()));
            bytes.AddRange(SXEncoding.GetBytes(eot.ToArray()));
            return bytes.ToArray();
        }
    }
}
