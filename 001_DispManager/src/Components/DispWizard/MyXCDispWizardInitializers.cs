using System;
using DispManager.Dialogs.Interfaces;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;


namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class provides Initialization of the DispWizardData during
    /// creation of the wizard via File > New - MyXCDispDoc for maximum ease
    /// of use.
    /// </summary>
    class MyXCDispWizardInitializer : IDispWizardInit
    {
        /// <summary>
        /// Default Initializer Data for the Dispwizard dialog. 
        /// </summary>
        /// <returns></returns>
        public DispWizardData InitData()
        {
            // Only the document type changes and the text option is locked; everything else is
            // inherited from the default.
            DispWizardData dispWizData = new DefDispWizardInitializer().InitData();

            dispWizData.DisplayDoc = DisplayDocType.MyXCDispDoc;
            //GUI Control
            dispWizData.ModeTextEnabled = false;
            return dispWizData;
        }//GetDefaultDispWizData
    }//MyXCDispWizardInitializer


    /// <summary>
    /// Version for the MyXCNumDispDoc
    /// </summary>
    class MyXCNumDispWizInit : IDispWizardInit
    {

        /// <summary>
        /// Default Initializer Data for the Dispwizard dialog. 
        /// </summary>
        /// <returns></returns>
        public DispWizardData InitData()
        {
            DispWizardData dd = new DefDispWizardInitializer().InitData();

            dd.DisplayDoc = DisplayDocType.MyXCNumDispDoc;
            // The numeric display has no text size, so the size is 0 x 0 and the dimension
            // controls are disabled.
            dd.DisplayLines = 0;
            dd.DispLineChars = 0;
            dd.ColorMulti = false;
            dd.ColorMono = true;
            //GUI Control
            dd.DispDimensionEnabled = false;
            dd.ModeTextEnabled = false;
            dd.ColorEnabled = false;
            // COM is forced as the only connection, and TCP and modem are switched off.
            dd.ModeTcp = false;
            dd.ModeModem = false;
            dd.ModeCom = true;
            return dd;
        }//GetDefaultDispWizData
    }
}
