/*
 * Declares one method, taking no arguments, that returns a GroupWizardData.
 */
using DispManager.Dialogs.GroupWizard.Data;

namespace DispManager.Dialogs.Interfaces
{
    public interface IGroupWizardInit
    {
        GroupWizardData InitData();
    }
}
