using System;
using DispManager.DisplayWizard.Data;
using DispManager.Components.Storage;
using DispManager.Components.Interfaces;

namespace DispManager.Components.DispWizard
{
    /// <summary>
    /// Fills the DisplayInfo of a numeric XC display from the display wizard's data: the common
    /// part and the colour of its number blocks.
    /// </summary>
    class DispWizToXCNumDispInfo : IDispWizardToDispInfo
    {
        private DispWizardData _wizardData;

        public DispWizToXCNumDispInfo(DispWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException("wizardData");
            }
            _wizardData = wizardData;
        }

        public void ToDisplayInfo(DisplayInfo dispInfo)
        {
            DispWizToSX502DefaultDispInfo convert = new DispWizToSX502DefaultDispInfo(_wizardData);
            convert.ToCommonDisplayInfo(dispInfo);
            DisplayColorMode colorMode = convert.GetColorMode();
            foreach (SDispInfo sDispInfo in dispInfo.GetSDispInfo())
            {
                sDispInfo.ColorMode = colorMode;
            }
        }
    }
}
