/*
 * Builds wizard data for the XC display type. It takes the default initializer's data, switches
 * the document type to XCDispDoc and turns off mode text.
 */
namespace DispManager.Components.DispWizard
{
    using DispManager.Components.Storage;
    using DispManager.DisplayWizard.Data;
    using DispManager.Dialogs.Interfaces;

    class XCDispWizardInitializer : IDispWizardInit
    {
        public DispWizardData InitData()
        {
            DispWizardData data = (new DefDispWizardInitializer()).InitData();
            data.DisplayDoc = DisplayDocType.XCDispDoc;
            data.ModeTextEnabled = false;
            return data;
        }
    }
}
