/*
 * Builds DisplayInfo defaults for MyXCDispDoc and XCDispDoc through the base CreateDispDoc
 * sequence, replacing three of its steps: one multi-colour 120x16 SX display in 16-runner mode,
 * two multi-colour numeric displays with 3 and 4 digits, and TCP communication with addressing
 * enabled. The other steps keep the base defaults, so SetTcpCom still adds the default IP and port
 * entry.
 */
using System;

using Pelmeto.SXDisplay;

using DispManager.Components.Storage;

namespace DispManager.Components.DispCreation
{
    class MyXCDispInfoCreator : DispInfoCreator
    {
        /// <summary>
        /// Either accepted type is stored as DisplayDoc, and both get the same name.
        /// </summary>
        protected override DisplayInfo CreateDispInfo(DisplayDocType dispDocType)
        {
            // Überprüfung des Display-Typs
            if (dispDocType != DisplayDocType.MyXCDispDoc && dispDocType != DisplayDocType.XCDispDoc)
                throw new InvalidOperationException("dispDocType");

            // Erzeugung einer passende Display-Informationsträgerklasse
            return this.CreateDispDoc(dispDocType, "My XC Display");
        }

        protected override void SetSXDispInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Default 120x16, 16runner, mehrfarbig
            SXDispInfo dispi = new SXDispInfo();
            dispi.ColorMode     = DisplayColorMode.MultiColor;
            dispi.DisplayMode   = SXDispMode.Mode16Runner;
            dispi.LedX          = 120;
            dispi.LedY          = 16;
            
            dispInfo.AddSXDispInfo(dispi);
        }

        /// <summary>
        /// Adds two entries in order, the 3-digit one first; the base method only checks for null,
        /// so skipping it drops nothing.
        /// </summary>
        protected override void SetSDispInfo(DisplayInfo dispInfo)
        {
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
        /// Replaces SetDefComInfo rather than calling it; it differs from the base in IOMode TCP
        /// and AdrEnabled true, while address digits (2) and device address (1) stay the same.
        /// </summary>
        protected override void SetComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Default : ein TCP-Display
            dispInfo.ComInfo.IOMode = IOMode.TCP;
            dispInfo.ComInfo.AdrDigits = DEF_ADR_DIGITS;
            dispInfo.ComInfo.DeviceAdr = DEF_DEVICE_ADR;
            dispInfo.ComInfo.AdrEnabled = true;
        }
    }
}
