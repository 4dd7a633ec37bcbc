using DispManager.Dialogs.Interfaces;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;


namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class provides Initialization of the DispWizardData during
    /// creation of the wizard via File > New -  DispService for 
    /// maximum limitation to SX500 mode
    /// </summary>
    class DefServiceDispWizardInitializer : IDispWizardInit
    {
        /// <summary>
        /// Default Initializer Data for the Dispwizard dialog. 
        /// </summary>
        /// <returns></returns>
        public DispWizardData InitData()
        {
            // The default data is taken as the base and only the differences are applied, so new
            // default fields reach this variant as well.
            DispWizardData dispWizData = new DefDispWizardInitializer().InitData();
            dispWizData.DisplayDoc = DisplayDocType.SX502ServiceDoc;
            //GUI Control
            
            dispWizData.ModeTextEnabled = false;
            dispWizData.ModeComEnabled = false;
            dispWizData.ModeModemEnabled = false;
            return dispWizData;
        }//GetDefaultDispWizData
    }//DefServiceDispWizardInitializer
}
