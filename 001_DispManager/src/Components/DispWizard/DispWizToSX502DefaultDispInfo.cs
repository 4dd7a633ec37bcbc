using System;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.DispCreation;
using DispManager.Communication;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class fills the dispInfo struct according to the supplied
    /// dispwiz data
    /// </summary>
    class DispWizToSX502DefaultDispInfo
    {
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
                dispInfo.DisplayInfo.Name = Guid.NewGuid().ToString();
            }
            else
            {
                dispInfo.DisplayInfo.Name = _wizardData.DisplayName;
            }
            dispInfo.DisplayInfo.Desc = _wizardData.DisplayDscr;
            //communication info
            if (_wizardData.ModeCom)
            {
                dispInfo.ComInfo.IOMode = IOMode.SX500Mode;
            }
            else if (_wizardData.ModeModem)
            {
                dispInfo.ComInfo.IOMode = IOMode.ModemMode;
            }
            else
            {
                throw new InvalidOperationException("IOMode");
            }
        }//ToCommonDisplayInfo
    }//DispWizToSX502DefaultDispInfo
}
