using System;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.DispCreation;
using DispManager.Communication;
using DispManager.Components.Interfaces;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class fills the dispInfo struct according to the supplied
    /// dispwiz data
    /// </summary>
    class DispWizToSX502DefaultDispInfo : IDispWizardToDispInfo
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
        /// ToCommonDisplayInfo method.
        /// </summary>
        /// <param name="wizardData"></param>
        public DispWizToSX502DefaultDispInfo(DispWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException();
            }
            _wizardData = wizardData;
        }//DispWizToSX502DefaultDispInfo


        /// <summary>
        /// Fill the Common Info Compontent of the DispInfo struct with data from WizardData
        /// </summary>
        /// <param name="dispInfo"></param>
        public void ToCommonDisplayInfo(DisplayInfo dispInfo)
        {
            dispInfo.DisplayDoc = _wizardData.DisplayDoc;
            //information
            if (_wizardData.DisplayName.Length < 1)
            {
                // An empty wizard name is replaced by a new GUID, so every display gets a unique,
                // non-empty name. A null name would throw here.
                dispInfo.Name = Guid.NewGuid().ToString();
            }
            else
            {
                dispInfo.Name = _wizardData.DisplayName;
            }
            dispInfo.FullFileName = _wizardData.FullFileName;
            //communication info
            if (_wizardData.ModeCom)
            {
                dispInfo.ComInfo.IOMode = IOMode.Serial;
                dispInfo.SerialComInfo.Port = _wizardData.ComPort;
                dispInfo.SerialComInfo.BaudRate = _wizardData.Baudrate;
            }
            else if (_wizardData.ModeTcp)
            {
                dispInfo.ComInfo.IOMode = IOMode.TCP;
                dispInfo.GetTcpComInfo()[0].IpAdr = _wizardData.IpAdr;
                dispInfo.GetTcpComInfo()[0].Port = _wizardData.TcpPort;
            }
            else if (_wizardData.ModeModem)
            {
                dispInfo.ComInfo.IOMode = IOMode.Modem;
                dispInfo.ModemComInfo.Port = _wizardData.ModemPort;
                dispInfo.ModemComInfo.CallNumber = _wizardData.CallNumber;
            }
            else
            {
                throw new InvalidOperationException("IOMode");
            }
        }//ToCommonDisplayInfo

        /// <summary>
        /// The colour chosen in the wizard.
        /// </summary>
        public DisplayColorMode GetColorMode()
        {
            if (_wizardData.ColorMulti)
                return DisplayColorMode.MultiColor;
            if (_wizardData.ColorMono)
                return DisplayColorMode.MonoRed;
            throw new InvalidOperationException("Color");
        }

        /// <summary>
        /// Fills the common part, the LED matrix and the text mode.
        /// </summary>
        public void ToDisplayInfo(DisplayInfo dispInfo)
        {
            ToCommonDisplayInfo(dispInfo);
            SXDispInfo sxDispInfo = dispInfo.GetSXDispInfo()[0];
            sxDispInfo.ColorMode = GetColorMode();
            sxDispInfo.LedY = LINE_PIXEL * _wizardData.DisplayLines;
            sxDispInfo.LedX = CHAR_PIXEL * _wizardData.DispLineChars;
            dispInfo.ViewInfo.TextMode = _wizardData.ModeOnline ? TextMode.onlineText : TextMode.fixedText;
        }//ToDisplayInfo
    }//DispWizToSX502DefaultDispInfo
}
