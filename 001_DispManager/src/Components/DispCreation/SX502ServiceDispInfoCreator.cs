/*
 * Builds DisplayInfo defaults for SX502ServiceDoc through the base CreateDispDoc sequence: one
 * multi-colour 120x16 SX display in 16-runner mode and communication through
 * SpecificDispDataService, the IO mode SX502ServiceDispFactory requires. Other steps keep base
 * defaults, including one TCP entry that the factory reads.
 */
using System;

using Pelmeto.SXDisplay;

using DispManager.Components.Storage;

namespace DispManager.Components.DispCreation
{
    class SX502ServiceDispInfoCreator : DispInfoCreator
    {
        /// <summary>
        /// Any type other than SX502ServiceDoc throws InvalidOperationException.
        /// </summary>
        protected override DisplayInfo CreateDispInfo(DisplayDocType dispDocType)
        {
            // Überprüfung des Display-Typs
            if (dispDocType != DisplayDocType.SX502ServiceDoc)
                throw new InvalidOperationException("dispDocType");

            // Erzeugung einer passende Display-Informationsträgerklasse
            return this.CreateDispDoc(DisplayDocType.SX502ServiceDoc, "SX502 Service Display");
        }

        /// <summary>
        /// Replaces the base step, which adds no SX display entry, with a single 120x16 entry.
        /// </summary>
        protected override void SetSXDispInfo(DisplayInfo dispInfo)
        {
            // Default 120x16, 16runner, mehrfarbig
            SXDispInfo dispi = new SXDispInfo();
            dispi.ColorMode = DisplayColorMode.MultiColor;
            dispi.DisplayMode = SXDispMode.Mode16Runner;
            dispi.LedX = 120;
            dispi.LedY = 16;

            dispInfo.AddSXDispInfo(dispi);
        }

        /// <summary>
        /// Replaces SetDefComInfo; addressing stays disabled as in the base, and only the IO mode
        /// changes.
        /// </summary>
        protected override void SetComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Default : ein SpecificDispDataService TCP-Display
            dispInfo.ComInfo.IOMode             = IOMode.SpecificDispDataService;
            dispInfo.ComInfo.AdrDigits          = DEF_ADR_DIGITS;
            dispInfo.ComInfo.DeviceAdr          = DEF_DEVICE_ADR;
            dispInfo.ComInfo.AdrEnabled         = false;
        }
    }
}
