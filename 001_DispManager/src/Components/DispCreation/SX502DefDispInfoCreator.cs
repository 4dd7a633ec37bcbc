/*
 * Supplies the default DisplayInfo for SX502DefaultDoc only. CreateDispInfo rejects every other
 * type and delegates to the inherited CreateDispDoc with a fixed name. The SetSXDispInfo override
 * adds a single multicolor SX entry.
 */
using System;
using Pelmeto.SXDisplay;
using DispManager.Components.Storage;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// Default DispInfo For the SX502DefaultDoc, with modest size, no comments
    /// </summary>
    class SX502DefDispInfoCreator : DispInfoCreator
    {
        /// <inheritdoc/>
        /// <exception cref="T:System.InvalidOperationException">if dispDocType invalid</exception>
        protected override DisplayInfo CreateDispInfo(DisplayDocType dispDocType)
        {
            if (dispDocType != DisplayDocType.SX502DefaultDoc)
            {
                throw new InvalidOperationException("dispDocType");
            }
            return CreateDispDoc(dispDocType, "SX502 Default Display");
        }//CreateDispInfo

        /// <inheritdoc/>
       protected override void SetSXDispInfo(DisplayInfo dispInfo)
        {
            SXDispInfo infoSX = new SXDispInfo();
            infoSX.ColorMode = DisplayColorMode.MultiColor;
            infoSX.DisplayMode = SXDispMode.Sub1Disp;
            // At the converters' 6 pixels per character and 8 per line, 120 by 16 gives 20
            // characters on 2 lines. That equals the wizard's default size.
            infoSX.LedX = 120;
            infoSX.LedY = 16;
            dispInfo.AddSXDispInfo(infoSX);
        }//SetSXDispInfo
    }//SX502DefDispInfoCreator
}
