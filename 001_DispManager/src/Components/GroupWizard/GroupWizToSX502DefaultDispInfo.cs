using System;
using DispManager.Components.Storage;
using DispManager.Components.Interfaces;
using DispManager.Dialogs.GroupWizard.Data;

namespace DispManager.Components.GroupWizard
{
    /// <summary>
    /// Fills the DisplayInfo of a broadcast group display from the group wizard's data.
    /// </summary>
    class GroupWizToSX502DefaultDispInfo : IDispWizardToDispInfo
    {
        /// <summary>
        /// Example: 2 lines by 20 characters gives 2 * 8 = 16 pixels high and 20 * 6 = 120 pixels
        /// wide, as the grouping page expects of its clients.
        /// </summary>
        private const int LINE_PIXEL = 8;
        private const int CHAR_PIXEL = 6;
        private GroupWizardData _wizardData;

        public GroupWizToSX502DefaultDispInfo(GroupWizardData wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException("wizardData");
            }
            _wizardData = wizardData;
        }

        public void ToDisplayInfo(DisplayInfo dispInfo)
        {
            dispInfo.DisplayDoc = _wizardData.DisplayDoc;
            dispInfo.Name = _wizardData.GroupName;
            dispInfo.FullFileName = _wizardData.FullFileName;
            dispInfo.ComInfo.IOMode = IOMode.Broadcast;

            SXDispInfo sxDispInfo = dispInfo.GetSXDispInfo()[0];
            if (_wizardData.ColorMulti)
                sxDispInfo.ColorMode = DisplayColorMode.MultiColor;
            else if (_wizardData.ColorRed)
                sxDispInfo.ColorMode = DisplayColorMode.MonoRed;
            else
                throw new InvalidOperationException("Color");
            sxDispInfo.LedY = LINE_PIXEL * _wizardData.GroupLines;
            sxDispInfo.LedX = CHAR_PIXEL * _wizardData.GroupLineChars;
        }
    }
}
