using DispManager.DisplayWizard.Data;

namespace DispManager.Dialogs.GroupWizard.Data
{
    /// <summary>
    /// Wizard step data for the folder the group is stored in; checked like the display wizard's.
    /// </summary>
    internal class StoreGroupData : StoreData
    {
    }
}
