/*
 * Immutable pair of a wizard step's name and whether it is the current step, set once in the
 * constructor.
 */
namespace DispManager.WizardBase
{
    public class StepInfo
    {
        public string Name { get; private set; }
        public bool IsCurrentStep { get; private set; }

        #region Constructors
        public StepInfo(string name, bool isCurrentStep)
        {
            this.Name = name;
            IsCurrentStep = isCurrentStep;
        }
        #endregion
    }
}
