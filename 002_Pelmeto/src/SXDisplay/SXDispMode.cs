namespace Pelmeto.SXDisplay 
{
    /// <summary>
    /// The numeric values are explicit; keep them fixed when adding modes.
    /// </summary>
    public enum SXDispMode
    {
        SXLine16 = 0,
        SX5x7 = 1,
        SXLine8 = 2,
        SXLine7 = 3,
        SXMatrix = 4,
        // Other names of the same modes
        Mode16Runner = SXLine16,
        Sub1Disp = SXLine8,
        // Display types whose editor offers fewer commands (only compared, nothing creates them)
        CommonSXUSmallLC = 5,
        CommonSippDisplay = 6,
        CommonSCLDisplay = 7
    }
}
