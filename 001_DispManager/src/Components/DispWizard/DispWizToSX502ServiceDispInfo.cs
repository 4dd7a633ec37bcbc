using System;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.DispCreation;
using DispManager.Components.Interfaces;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class fills the dispInfo struct according to the supplied
    /// dispwiz data
    /// </summary>
    class DispWizToSX502ServiceDispInfo : IDispWizardToDispInfo
    {
        private DispWizardData _wizardData;
        
        /// <summary>
        /// Create instance and give it Dispwizard data for which we implement the 
        /// ToDisplayInfo method.
        /// </summary>
        /// <param name="wizardData"></param>
        public DispWizToSX502ServiceDispInfo(DispWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException();
            }
            _wizardData = wizardData;
        }//DispWizToSX502ServiceDispInfo

        #region IDispWizardToDispInfo Members

        /// <summary>
        /// implement the conversion from the DispWizardData to the DisplayInfo
        /// </summary>
        /// <param name="dispInfo"></param>
        public void ToDisplayInfo(DisplayInfo dispInfo)
        {
            if (dispInfo.DisplayDoc != DisplayDocType.SX502ServiceDoc)
            {
                throw new InvalidOperationException("Invalid DisplayDoc Type");
            }
            //convert default part
            DispWizToSX502DefaultDispInfo convert = new DispWizToSX502DefaultDispInfo(_wizardData);
            convert.ToCommonDisplayInfo(dispInfo); //die communikationsdaten

            // The common step sets Serial for COM. Only COM is accepted here, and it is then
            // replaced by the service mode.
            if (dispInfo.ComInfo.IOMode != IOMode.Serial)
            {
                throw new InvalidOperationException("Illegal IOMode");
            }
            dispInfo.ComInfo.IOMode = IOMode.SpecificDispDataService;

            if (_wizardData.ColorMulti)
            {
                dispInfo.GetSXDispInfo()[0].ColorMode = DisplayColorMode.MultiColor;
            }
            else if (_wizardData.ColorMono)
            {
                dispInfo.GetSXDispInfo()[0].ColorMode = DisplayColorMode.MonoRed;
            }
            else
            {
                throw new InvalidOperationException("Color");
            }

            // Sizes go through SX502SizeConverter instead of fixed pixel constants.
            dispInfo.GetSXDispInfo()[0].LedY = SX502SizeConverter.LinesToLedPixel(_wizardData.DisplayLines);
            dispInfo.GetSXDispInfo()[0].LedX = SX502SizeConverter.LineCharsToLedPixel(_wizardData.DispLineChars);

            if (_wizardData.ModeOnline)
            {
                dispInfo.ViewInfo.TextMode = TextMode.onlineText;
            }
            else
            {
                throw new InvalidOperationException("TextMode");
            }
        }//ToDisplayInfo

        #endregion

    }//DispWizToSX502ServiceDispInfo
}
