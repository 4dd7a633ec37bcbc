using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.Interfaces;
using DispManager.Components.DispCreation;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// Converts DispManager.DisplayWizard.Data.DispWizardData into a Components.Storage.DisplayInfo
    /// </summary>
    internal class DispWizardDataConverter
    {
        /// <summary>
        /// _wizardData stores a reference to DispManager.DisplayWizard.Data.DispWizardData
        /// The results of the data gathered by the display wizard are stored in this reference
        /// </summary>
        private DispWizardData _wizardData;

        /// <summary>
        /// Initializes a new instance of the DispWizardDataConverter class
        /// </summary>
        public DispWizardDataConverter()
        {
        }

        /// <summary>
        /// Converts a reference to DispManager.DisplayWizard.Data.DispWizardData into a DisplayInfo
        /// throws ArgumentNullException when wizardData is null
        /// </summary>
        /// <param name="wizardData">Reference to display wizard data</param>
        /// <returns>Reference to DisplayInfo</returns>
        public DisplayInfo Convert(DispWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new System.ArgumentNullException("wizardData");
            }
            this._wizardData = wizardData;
            DispInfoCreator _dispInfoCreator = null;
            IDispWizardToDispInfo _dispWizardToDispInfo = null;
            // Each document type pairs a creator, which builds an empty DisplayInfo of that type,
            // with a converter that fills it from the wizard data.
            if ((this._wizardData.DisplayDoc == DisplayDocType.SX502DefaultDoc))
            {
                _dispInfoCreator = new SX502DefDispInfoCreator();
                _dispWizardToDispInfo = new DispWizToSX502DefaultDispInfo(this._wizardData);
            }
            else if ((this._wizardData.DisplayDoc == DisplayDocType.XCDispDoc))
            {
                _dispInfoCreator = new MyXCDispInfoCreator();
                _dispWizardToDispInfo = new DispWizToMyXCDispInfo(this._wizardData);
            }
            else if ((this._wizardData.DisplayDoc == DisplayDocType.XCNumDispDoc))
            {
                _dispInfoCreator = new XCNumDispInfoCreator();
                _dispWizardToDispInfo = new DispWizToXCNumDispInfo(this._wizardData);
            }
            else
            {
                // Any DisplayDoc value other than the three handled ones is rejected, so a new
                // document type needs its own branch here.
                throw new System.NotImplementedException("_wizardData.DisplayDoc");
            }
            // The DisplayInfo must be created first, because ToDisplayInfo fills an existing
            // instance and does not return one.
            DisplayInfo _dispInfo = _dispInfoCreator.GetDispInfo(this._wizardData.DisplayDoc);
            _dispWizardToDispInfo.ToDisplayInfo(_dispInfo);
            return _dispInfo;
        }
    }
}
