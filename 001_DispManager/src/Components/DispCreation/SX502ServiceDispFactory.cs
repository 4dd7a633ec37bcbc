/*
 * Creates SX502ServiceDoc displays that talk through the SpecificDispDataService IO mode.
 * CreateDisplay checks the requested type and the IO mode in the factory's DispInfo. InitDisplay
 * assigns the font disposer and settings, builds the service client, calls Init, and then hands
 * over the timers for the client interfaces the display implements. CheckComponents requires
 * FontDisposer, TextTimer and BrightnessTimer; FileTimer is not checked.
 */
using System;

using Pelmeto.SXDisplay.SX502;

using DispManager.Communication.WcfGeneralDispDataClient.Specific;
using DispManager.Components.DataFileTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.Storage;
using DispManager.Displays;
using DispManager.Displays.Interfaces;

namespace DispManager.Components.DispCreation
{
    class SX502ServiceDispFactory : DisplayFactory
    {
        #region Public Member

        /// <summary>
        /// Zugriff auf den Fonts-Disposer.
        /// </summary>
        public SX502FontDisposer FontDisposer { get; set; }
 
        /// <summary>
        /// <see cref="TextTimer"/>.<br/>
        /// </summary>
        public TextTimer TextTimer { get; set; }
        /// <summary>
        /// <see cref="BrightnessTimer"/>.<br/>
        /// </summary>
        public BrightnessTimer BrightnessTimer { get; set; }
        /// <summary>
        /// <see cref="FileTimer"/>.<br/>
        /// </summary>
        public FileTimer FileTimer { get; set; }

        #endregion

        #region DisplayFactory members

        /// <summary>
        /// Verwaltete Display-Typen.
        /// </summary>
        public override DisplayDocType[] SupportedDisplays { get { return new DisplayDocType[] { DisplayDocType.SX502ServiceDoc }; } }
  
        /// <summary>
        /// Erzeugen des Anzeigetyps.
        /// </summary>
        /// <param name="dispDocType">Display-Typ.</param>
        /// <returns><see cref="DisplayDoc"/> Instanz</returns>
        /// <exception cref="NotSupportedException">Display-Typ wird nicht unterstützt.<br/></exception>
        protected override DisplayDoc CreateDisplay(DisplayDocType dispDocType)
        {
            if(dispDocType == DisplayDocType.SX502ServiceDoc)
            {
                // DispInfo must already be set on the factory; a matching type with another IO
                // mode throws InvalidOperationException, while other types reach the
                // NotSupportedException below.
                if(DispInfo.ComInfo.IOMode != IOMode.SpecificDispDataService)
                    throw new InvalidOperationException("IOMode != IOMode.SpecificDispDataService");
                return new SX502ServiceDoc();
            }
            throw new NotSupportedException("dispDocType");
        }

        /// <summary>
        /// Intialisieren des Anzeigetypes.<br/>
        /// Erzeugung der benötigten Instanzen.
        /// </summary>
        /// <param name="dispDoc">Zu initialisierender Anzeigetyp.</param>
        /// <param name="dispInfo">Display-Infos.</param>
        /// <exception cref="ArgumentNullException">Bei <paramref name="dispDoc"/> || <paramref name="dispInfo"/> == NULL.</exception>
        protected override void InitDisplay(DisplayDoc dispDoc, DisplayInfo dispInfo)
        {
            if(dispDoc == null)
                throw new ArgumentNullException("dispDoc");
            if(dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            // DispDoc bereitet sich vor.
            dispDoc.FontDisposer                    = FontDisposer;
            dispDoc.DisplayInfo                     = dispInfo;
            // If the display is not a ComServiceDisp, the as-cast yields null and
            // InitServiceClient throws ArgumentNullException. The client is built from the
            // factory's DispInfo, not from the dispInfo parameter, and it is set before Init runs.
            this.InitServiceClient(dispDoc as ComServiceDisp);

            dispDoc.Init();

            // Timers are assigned only after Init and only for interfaces the display implements;
            // FileTimer may still be null here because CheckComponents does not require it.
            if(dispDoc as ITextTimerClient != null)
                (dispDoc as ITextTimerClient).TextTimer         = this.TextTimer;
            if(dispDoc as IBrightnessTimerClient != null)
                (dispDoc as IBrightnessTimerClient).BrightnessTimer   = this.BrightnessTimer;
            if(dispDoc as IFileTimerClient != null)
                (dispDoc as IFileTimerClient).FileTimer           = this.FileTimer;
        } 

        /// <summary>
        /// Überprüft Factory-Parameter. Fehlende Komponenten führen zu einer entsprechenden Exception.
        /// </summary>
        /// <exception cref="ArgumentNullException">Bei nicht gesetzten Komponenten.</exception>
        protected override void CheckComponents()
        {
            // Each missing component throws ArgumentNullException named after the property; the
            // first missing one in this order is reported.
            if(FontDisposer == null)
                throw new ArgumentNullException("FontDisposer");
            if(this.TextTimer == null)
                throw new ArgumentNullException("TextTimer");
            if(this.BrightnessTimer == null)
                throw new ArgumentNullException("BrightnessTimer");
        }

        #endregion




        #region Private member

        /// <summary>
        /// <see cref="Communication.WcfGeneralDispDataClient.IWcfGeneralDispDataClient"/> einrichten.
        /// </summary>
        /// <param name="disp">SX502 Service Anzeige.</param>
        /// <exception cref="ArgumentNullException">Bei <paramref name="disp"/> == NULL.</exception>
        protected virtual void InitServiceClient(ComServiceDisp disp)
        {
            if(disp == null)
                throw new ArgumentNullException("disp");
            // The server host name and port come from WcfDispDataHostSettings and form the server
            // side of the connection.
            WcfDispDataHostSettings whs = new WcfDispDataHostSettings();
            Communication.WcfGeneralDispDataClient.DispTypeGenerator disptg = new Communication.WcfGeneralDispDataClient.DispTypeGenerator();
            disptg.DispInfo = DispInfo;
            SpecificDispDataClientCreator<SX502SpecificClient> sdcc = new SpecificDispDataClientCreator<SX502SpecificClient>();
            sdcc.ServerComInfo = new TcpComInfo() {IpAdr = whs.HostName, Port = whs.Port};
            // Needs at least one TCP entry and uses the first; infos built by DispInfoCreator get
            // one default entry from the base SetTcpCom.
            sdcc.DispComInfo = DispInfo.GetTcpComInfo()[0];
            sdcc.DispName = DispInfo.Name;
            // The display type sent with the client is generated from the same DispInfo.
            sdcc.DispType =  disptg.Generate();
            // Both the created client and the creator itself are stored on the display.
            disp.ServiceClient = sdcc.GetClient("");
            disp.ConnectionInitializer = sdcc;
        }

        #endregion
    }
}
