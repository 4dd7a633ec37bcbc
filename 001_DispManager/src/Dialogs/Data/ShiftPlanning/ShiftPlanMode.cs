/*
 * Two planning modes, based on either cycle time or a target value.
 */
using DispManager.Components.Excel;


namespace DispManager.Dialogs.Data.ShiftPlanning
{
    public enum ShiftPlanMode
    {
        CycleTime,
        TargetValue
    }
}
