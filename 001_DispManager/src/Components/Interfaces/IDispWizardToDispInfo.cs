/*
 * Declares one method that takes a DisplayInfo and returns nothing.
 */
using DispManager.Components.Storage;

namespace DispManager.Components.Interfaces
{
    internal interface IDispWizardToDispInfo
    {
        void ToDisplayInfo(DisplayInfo dispInfo);
    }
}
