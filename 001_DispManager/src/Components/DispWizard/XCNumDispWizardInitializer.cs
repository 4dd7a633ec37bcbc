/*
 * Builds the wizard's starting data for a numeric display document. It takes the default
 * initializer's data, switches the document type, sets the line count and the characters per line
 * to zero, and turns off the dimension and mode-text options.
 */
using DispManager.Components.Storage;
using DispManager.Dialogs.Interfaces;

namespace DispManager.Components.DispWizard
{
    class XCNumDispWizardInitializer : IDispWizardInit
    {
        #region IDispWizardInit members
        public DisplayWizard.Data.DispWizardData InitData()
        {
            DefDispWizardInitializer defInitializer = new DefDispWizardInitializer();
            DisplayWizard.Data.DispWizardData wizardData = defInitializer.InitData();
            wizardData.DisplayDoc = DisplayDocType.XCNumDispDoc;
            wizardData.DisplayLines = 0;
            wizardData.DispLineChars = 0;
            wizardData.DispDimensionEnabled = false;
            wizardData.ModeTextEnabled = false;
            return wizardData;
        }
        #endregion
    }
}
