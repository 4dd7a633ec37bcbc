using System;
using System.Collections.Generic;
using System.Linq;

using Pelmeto.SXTools.Fonts;
using System.Text;

using Pelmeto.SXDisplay;

namespace DispManager.Communication
{
    /// <summary>
    /// Anzeigentyp zum Senden von rohen Daten (alles was die Anzeige als Zeichen verarbeiten kann.
    /// Das Protokoll setzt sich wie folgt zusammen:
    ///     Adresse (String) + Text-String + [CR+LF]
    /// </summary>
    class RawDataComProtocolEx : ComProtocolExBase
    {
        #region public Interface

        /// <summary>
        /// CR+LF-Pattern.
        /// </summary>
        private const string EOT = "\r\n";

        /// <summary>
        /// Anzuzeigender Text.
        /// </summary>
        private string _text = String.Empty;

        /// <summary>
        /// Anzeigeaddresse.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Anzuzeigender Text.
        /// </summary>
        public string Text { 
            get { return _text; }
            set {
                if(value == null)
                    throw new ArgumentNullException("Text");
                // Null is rejected, empty text is allowed and sends only address and CR+LF.
                _text = value; }
        }
        /// <summary>
        /// Datentransfer-Modus, nicht zu verändern.
        /// </summary>
        /// <exception cref="NotSupportedException">Bei jedem Setzen.</exception>
        public override TransferMode TransferMode 
        { 
            get { return base.TransferMode; }
            // The mode is fixed to Send in the constructor; any set throws.
            set { throw new NotSupportedException("Transfermode"); }
        }

        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public RawDataComProtocolEx() : base()
        {
            // Empty address by default, so the telegram starts directly with the text.
            Address = "";
            base.ProgressAvailable = true;
            base.TransferMode = TransferMode.Send;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Jobliste und Paketgröße auf den ersten Komkanal setzen.
        /// </summary>
        protected override void SetComChannelsHook()
        {
            // Only the first channel is used; ComChannels must hold at least one channel.
            ComChannels[0].PacketSize = PacketSize;
            // Joblist zusammenbauen
            ComChannels[0].JobList = CreateComJobList();
        }

        /// <summary>
        /// Verarbeitung des Anzeigenprotokolls.
        /// </summary>
        protected override void ComJobDispatcher_FinishedHook(object sender)
        {
            // Primäraussage reicht in diese Richtung.
            if(ComChannels[0].Error == ComJobError.OK)
                Result = TransferResult.Success;
        }


        #endregion

        #region Private member


        /// <summary>
        /// Fügt die <see cref="ComJob"/> Liste für das Senden zusammen.
        /// </summary>
        /// <returns></returns>
        private List<ComJob> CreateComJobList()
        {
            // Text is read once, so a change during building cannot split the packet.
            string text = Text;
            List<byte> packetData = new List<byte>();
            // Adresse
            packetData.AddRange(SXEncoding.GetBytes(Address.ToArray()));
            // Anzuzeigender Text
            packetData.AddRange(SXEncoding.GetBytes(text.ToArray()));
            // Abschlußzeichen
            packetData.AddRange(SXEncoding.GetBytes(EOT.ToArray()));

            // Erzeugung und Belegung des einzig benötigten Jobs
            NoResponseComJob noRespJob = new NoResponseComJob(packetData.ToArray());

            // Zusammenstellen der Joblist
            return new List<ComJob>() {(ComJob) noRespJob};
        }


        #endregion
    }
}
