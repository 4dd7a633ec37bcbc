using System;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.Interfaces;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class fills the dispInfo struct according to the supplied
    /// dispwiz data
    /// </summary>
    class DispWizToMyXCDispInfo : IDispWizardToDispInfo
    {
        /// <summary>
        /// Example: 2 lines by 20 characters gives 2 * 8 = 16 pixels high and 20 * 6 = 120 pixels
        /// wide.
        /// </summary>
        private const int LINE_PIXEL = 8;
        private const int CHAR_PIXEL = 6;
        private DispWizardData _wizardData;
        
        /// <summary>
        /// Create instance and give it Dispwizard data for which we implement the 
        /// ToDisplayInfo method.
        /// </summary>
        /// <param name="wizardData"></param>
        public DispWizToMyXCDispInfo(DispWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException();
            }
            _wizardData = wizardData;
        }//DispWizToMyXCDispInfo

        #region IDispWizardToDispInfo Members

        /// <summary>
        /// implement the conversion from the DispWizardData to the DisplayInfo
        /// </summary>
        /// <param name="dispInfo"></param>
        public void ToDisplayInfo(DisplayInfo dispInfo)
        {
            // DisplayInfo must already be created for MyXCDispDoc or XCDispDoc; the wizard
            // document type is copied onto it only afterwards.
            if (dispInfo.DisplayDoc != DisplayDocType.MyXCDispDoc && dispInfo.DisplayDoc != DisplayDocType.XCDispDoc)
            {
                throw new InvalidOperationException("Invalid DisplayDoc Type");
            }
            //convert default part
            DispWizToSX502DefaultDispInfo convert = new DispWizToSX502DefaultDispInfo(_wizardData);
            // The common step sets the name, description and IOMode. It throws if neither COM nor
            // modem is chosen.
            convert.ToCommonDisplayInfo(dispInfo); //die communikationsdaten

            if (_wizardData.ColorMulti)
            {
                // This needs one SX entry and at least two S entries already in dispInfo;
                // otherwise the indexer throws.
                dispInfo.GetSXDispInfo()[0].ColorMode = DisplayColorMode.MultiColor;
                dispInfo.GetSDispInfo()[0].ColorMode = DisplayColorMode.MultiColor;
                dispInfo.GetSDispInfo()[1].ColorMode = DisplayColorMode.MultiColor;
            }
            else if (_wizardData.ColorMono)
            {
                dispInfo.GetSXDispInfo()[0].ColorMode = DisplayColorMode.MonoRed;
                dispInfo.GetSDispInfo()[0].ColorMode = DisplayColorMode.MonoRed;
                dispInfo.GetSDispInfo()[1].ColorMode = DisplayColorMode.MonoRed;
            }
            else
            {
                throw new InvalidOperationException("Color");
            }

            dispInfo.GetSXDispInfo()[0].LedY = LINE_PIXEL * _wizardData.DisplayLines;
            dispInfo.GetSXDispInfo()[0].LedX = CHAR_PIXEL * _wizardData.DispLineChars;

            // Only the online text mode is supported; any other choice in the wizard throws.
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

    }//DispWizToMyXCDispInfo
}
