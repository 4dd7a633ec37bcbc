/*
 * Builds the DispWizardData that the File > New wizard starts from: an SX502DefaultDoc of 2 lines
 * by 20 characters, multicolor, online text over serial COM, stored in the user's personal folder.
 * The service and MyXC initializers call this and then override a few fields.
 */
using DispManager.Dialogs.Interfaces;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.Helper;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// This class provides Initialization of the DispWizardData during
    /// creation of the wizard via File > New for maximum compatibility to SX500
    /// </summary>
    internal class DefDispWizardInitializer : IDispWizardInit
    {

        /// <summary>
        /// Default Initializer Data for the Dispwizard dialog. 
        /// </summary>
        /// <returns></returns>
        public DispWizardData InitData()
        {
            DispWizardData dispWizData = new DispWizardData();
            dispWizData.DisplayDoc = DisplayDocType.SX502DefaultDoc;
            // An empty name makes ToCommonDisplayInfo assign a new GUID string as the display
            // name.
            dispWizData.DisplayName = "";
            dispWizData.DisplayDscr = "";
            // The converters turn this into 8*2=16 LED rows and 6*20=120 columns.
            dispWizData.DisplayLines = 2;
            dispWizData.DispLineChars = 20;
            // Only one flag of each pair should be true. The converters test ColorMulti before
            // ColorMono, and ModeCom before ModeTcp and ModeModem, and they throw if none is set.
            dispWizData.ColorMulti = true;
            dispWizData.ColorMono = false;
            dispWizData.ModeOnline = true;
            dispWizData.ModeStatic = false;
            dispWizData.ModeBroadcast = false;
            dispWizData.ModeBroadcastRcv = false;
            dispWizData.ModeCom = true;
            dispWizData.ModeTcp = false;
            dispWizData.ModeText = false;
            dispWizData.ModeModem = false;
            dispWizData.FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            dispWizData.FileFilter = PelmetoFiles.DisplayFilter;
            dispWizData.FileExtension = PelmetoFiles.DisplayExtension;
            //GUI Control
            dispWizData.DispDimensionEnabled = true;
            dispWizData.ColorEnabled = true;
            dispWizData.DataTypeEnabled = false;
            dispWizData.ModeTextEnabled = true;
            dispWizData.ModeComEnabled = true;
            dispWizData.ModeModemEnabled = true;
            dispWizData.ModeTcpEnabled = true;
            return dispWizData;
        }//GetDefaultDispWizData
    }//DefDispWizardInitializer
}
