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
        SXMatrix = 4
    }
}
