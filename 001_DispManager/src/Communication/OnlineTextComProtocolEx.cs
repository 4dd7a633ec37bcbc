using System;
using System.Collections.Generic;
using System.Linq;
using Pelmeto.SXTools.Fonts;
using DispManager.Displays;

namespace DispManager.Communication
{
    /// <summary>
    /// Sends one line of live text to a display, with no reply expected. The transfer mode is fixed
    /// to Send.
    /// </summary>
    class OnlineTextComProtocolEx : ComProtocolExBase
    {
        // Defines the end of the Text 
        private const String EOT = "\r\n";
        // Defines the end of an address or a line of text
        private const String CRLF = "\r\n";
        private string _text = string.Empty;

        /// <summary>
        /// Creates a new instance of OnlineTextComProtocol
        /// </summary>
        public OnlineTextComProtocolEx()
            : base()
        {
            // With the empty default address, the packet starts directly with the text.
            Address = "";
            ProgressAvailable = true;
            // The base setter is used because this class's override throws.
            base.TransferMode = Communication.TransferMode.Send;
        }

        /// <summary>
        /// Gets or sets the address for Sending mode.
        /// </summary>
        public string Address
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets some text for Sending.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="value"/> is null</exception>
        public String Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Text");
                }

                _text = value;
            }
        }

        /// <summary>
        /// Gets or sets the transfer mode.
        /// </summary>
        public override TransferMode TransferMode
        {
            get
            {
                return base.TransferMode;
            }
            set
            {
                // The mode is fixed at construction and cannot be changed afterwards.
                throw new NotSupportedException("Transfermode");
            }
        }

        // Inherited from base
        protected override void SetComChannelsHook()
        {
            // Only the first channel is used, and it must exist by the time this hook runs.
            ComChannels[0].PacketSize = this.PacketSize;
            ComChannels[0].JobList = CreateComJobList();
        }

        // Inherited from base
        protected override void ComJobDispatcher_FinishedHook(Object sender)
        {
            // Result is only set on success; otherwise it keeps whatever value it had.
            if (ComChannels[0].Error == ComJobError.OK)
            {
                Result = TransferResult.Success;
            }
        }

        private List<ComJob> CreateComJobList()
        {
            // Get the address and remove CrLfs from text 
            String text = Text.Replace(CRLF, "");
            // The packet is built as the address, then the text with every CRLF removed, then one
            // CRLF. A line break inside the text would otherwise end the line early. For example,
            // address "A1" and text "Hi\r\nYo" give "A1HiYo\r\n".
            var cmd = new List<byte>();
            cmd.AddRange(SXEncoding.GetBytes(Address.ToArray()));
            cmd.AddRange(SXEncoding.GetBytes(text.ToArray()));
            cmd.AddRange(SXEncoding.GetBytes(CRLF.ToArray()));
            // The packet is sent without waiting for a reply.
            var noResp = new NoResponseComJob(cmd.ToArray());
            List<ComJob> list = new List<ComJob>() { noResp };
            return list;
        }
   }
}
