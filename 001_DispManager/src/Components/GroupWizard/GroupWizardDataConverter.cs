using System;
using DispManager.Components.Storage;
using DispManager.Components.DispCreation;
using DispManager.Dialogs.GroupWizard.Data;

namespace DispManager.Components.GroupWizard
{
    // ---------------------- class GroupWizardDataConverter -------------------
    /// <summary>
    /// Diese Klasse dient zur Konvertierung von Gruppenwizard-Data in <see cref="DisplayInfo"/> .
    /// </summary>
    class GroupWizardDataConverter
    {
        private GroupWizardData _wizardData;

        // ---------------------------------- Constructors -------------------------------
        /// <summary>
        /// erzeugt eine Instanz von <see cref="GroupWizardDataConverter"/> 
        /// </summary> 
        public GroupWizardDataConverter()
        {
        }

        // ---------------------------------- Methods ------------------------------------

        /// <summary>
        /// konvertiert <see cref="GroupWizardData"/>  in <see cref="DisplayInfo"/>.
        /// </summary>
        /// <param name="wizardData">Wert der zu konvertierenden <see cref="GroupWizardData"/>.</param>
        /// <returns>Ergebnis der konvertierten <see cref="DisplayInfo"/>.</returns>
        public DisplayInfo Convert(GroupWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException("wizardData");
            }

            // The argument is kept in a field for the whole conversion, and each call replaces it.
            // One instance should therefore not run two conversions at the same time.
            _wizardData = wizardData;

            DispInfoCreator creator = null;
            Interfaces.IDispWizardToDispInfo converter = null;
            DisplayDocType docType = DisplayDocType.SX502DefaultDoc;

            // Sollten mehrere Gruppentypen vorhanden sein, wären hier die Abfragen an Hand eines
            // Settings für die Subtyp-Dialoge einzufügen und jeweils der passenden Creator und Converter
            // auszuwählen

            if (_wizardData.DisplayDoc == DisplayDocType.SX502DefBroadcastDoc)
            {
                // A broadcast group is built as a default document. Only this wizard type is
                // handled, and every other DisplayDoc value throws.
                docType = DisplayDocType.SX502DefaultDoc;
                creator = new SX502DefDispInfoCreator();
                converter = new GroupWizToSX502DefaultDispInfo(_wizardData);
            }
            else
            {
                throw new NotImplementedException("_wizardData.DisplayDoc");
            }

            // The creator builds the DisplayInfo first, then the converter writes the wizard
            // values into that same object. This order is required because ToDisplayInfo fills the
            // instance it is given.
            DisplayInfo dispInfo = creator.GetDispInfo(docType);
            converter.ToDisplayInfo(dispInfo);

            return dispInfo;
        }
    }
}
