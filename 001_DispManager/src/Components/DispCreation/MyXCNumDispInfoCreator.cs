/*
 * Builds DisplayInfo defaults for MyXCNumDispDoc through the base CreateDispDoc sequence,
 * replacing three steps: view settings without text, two multi-colour numeric displays with 3 and
 * 4 digits, and TCP communication with addressing enabled. SetSXDispInfo is not overridden, and
 * the base version adds no SX display entry.
 */
using System;

using Pelmeto.SXDisplay;

using DispManager.Components.Storage;

namespace DispManager.Components.DispCreation
{
    class MyXCNumDispInfoCreator : DispInfoCreator
    {
        /// <summary>
        /// Only MyXCNumDispDoc is accepted; any other type throws InvalidOperationException before
        /// any settings are built.
        /// </summary>
        protected override DisplayInfo CreateDispInfo(DisplayDocType dispDocType)
        {
            // Überprüfung des Display-Typs
            if (dispDocType != DisplayDocType.MyXCNumDispDoc)
                throw new InvalidOperationException("dispDocType");

            // Erzeugung einer passende Display-Informationsträgerklasse
            return this.CreateDispDoc(DisplayDocType.MyXCNumDispDoc, "My XC NumDisplay");
        }

        /// <summary>
        /// Replaces SetDefViewInfo without calling it; the only difference from the base defaults
        /// is TextMode.noText instead of onlineText.
        /// </summary>
        protected override void SetViewInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            dispInfo.ViewInfo.TextMode = TextMode.noText;              // Default : kein Text
            dispInfo.ViewInfo.PageDelay = DEF_PAGE_DELAY;
            dispInfo.ViewInfo.Brightness = DEF_BRIGHTNESS;             // Default : Helligkeit 0%
            dispInfo.ViewInfo.ZoomFactor = 1.0;                        // Default : Zoom 100%
            dispInfo.ViewInfo.Zoomable = true;                          // Default : Kontrollieren des Zoomens zur Laufzeit
        }

        /// <summary>
        /// Adds two entries in order, the 3-digit one first.
        /// </summary>
        protected override void SetSDispInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            // Erzeugen und Setzen der Anzeigespezifischen Einstellungen
            // 3-stelliges Zahlendisplay
            SDispInfo sdi = new SDispInfo();
            sdi.ColorMode = DisplayColorMode.MultiColor;
            sdi.DigitNo = 3;
            dispInfo.AddSDispinfo(sdi);

            // 4-stelliges Zahlendisplay
            sdi = new SDispInfo();
            sdi.ColorMode = DisplayColorMode.MultiColor;
            sdi.DigitNo = 4;
            dispInfo.AddSDispinfo(sdi);
        }

        /// <summary>
        /// Replaces SetDefComInfo; TCP mode uses the default endpoint that the base SetTcpCom adds.
        /// </summary>
        protected override void SetComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Default : ein TCP-Display
            dispInfo.ComInfo.IOMode         = IOMode.TCP;
            dispInfo.ComInfo.AdrDigits      = DEF_ADR_DIGITS;
            dispInfo.ComInfo.DeviceAdr      = DEF_DEVICE_ADR;
            dispInfo.ComInfo.AdrEnabled     = true;
        }
    }
}
