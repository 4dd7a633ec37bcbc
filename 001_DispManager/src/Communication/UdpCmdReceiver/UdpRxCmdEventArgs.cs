using System;

namespace DispManager.Communication.UdpCmdReceiver
{
    /// <summary>
    /// EvetArgs für das <see cref="UdpReceiver.CmdReceived"/>
    /// </summary>
    class UdpRxCmdEventArgs : EventArgs
    {
        #region Construktor

        /// <summary>
        /// Erzeugt ein UdpRxCmdEventArgs-Objekt.
        /// </summary>
        public UdpRxCmdEventArgs()
        {}

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Zuletzt empfangene Daten, ist null wenn bislang noch keine
        /// Daten empfangen wurden.
        /// </summary>
        public byte[] RxBytes { get; set; }

        #endregion
    }
}
