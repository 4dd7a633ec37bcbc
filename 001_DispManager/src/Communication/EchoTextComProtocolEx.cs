using System;
using System.Collections.Generic;
using System.Linq;
using Pelmeto.SXTools.Fonts;

namespace DispManager.Communication
{
    /// <summary>
    /// Sends one line of live text like OnlineTextComProtocolEx, after switching the display's
    /// echo on. The echo of the text frame must equal the frame sent.
    /// </summary>
    internal class EchoTextComProtocolEx : ComProtocolExBase
    {
        // Defines the end of an address or a line of text
        private const string CRLF = "\r\n";
        /// <summary>
        /// Command string to turn echo mode on.
        /// </summary>
        private const string CMD_ECHO_ON = "$refl1";
        private string _text = string.Empty;
        private byte[] _expectedEcho = new byte[0];
        private MultiEotResponseComJob _sendTextEchoJob;

        public EchoTextComProtocolEx()
            : base()
        {
            Address = "";
            ProgressAvailable = true;
            // The base setter is used because this class's override throws.
            base.TransferMode = Communication.TransferMode.Send;
        }

        public string Address { get; set; }

        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="value"/> is null</exception>
        public string Text
        {
            get { return _text; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Text");
                }
                _text = value;
            }
        }

        public override TransferMode TransferMode
        {
            get { return base.TransferMode; }
            set { throw new NotSupportedException("Transfermode"); }
        }

        protected override void SetComChannelsHook()
        {
            ComChannels[0].PacketSize = this.PacketSize;
            ComChannels[0].JobList = CreateComJobList();
        }

        protected override void ComJobDispatcher_FinishedHook(object sender)
        {
            // On a channel error the result mapped by the base is kept.
            if (ComChannels[0].Error != ComJobError.OK)
            {
                return;
            }
            if (_sendTextEchoJob.Response.SequenceEqual(_expectedEcho))
            {
                Result = TransferResult.Success;
            }
            else
            {
                Result = TransferResult.RxInvalidData;
            }
        }

        private List<ComJob> CreateComJobList()
        {
            // Address + text without CRLFs + CRLF, as OnlineTextComProtocolEx sends it.
            string frame = Address + Text.Replace(CRLF, "") + CRLF;
            _expectedEcho = SXEncoding.GetBytes(frame.ToArray());

            var echoOnJob = new MultiEotResponseComJob(SXEncoding.GetBytes((Address + CMD_ECHO_ON + CRLF).ToArray()));
            echoOnJob.ResponseToutms = ResponseToutms;
            echoOnJob.ResponseMultiEot.Add(SXEncoding.GetBytes(CRLF.ToArray()));

            _sendTextEchoJob = new MultiEotResponseComJob(_expectedEcho);
            _sendTextEchoJob.ResponseToutms = ResponseToutms;
            _sendTextEchoJob.ResponseMultiEot.Add(SXEncoding.GetBytes(CRLF.ToArray()));

            return new List<ComJob>() { echoOnJob, _sendTextEchoJob };
        }
    }
}
