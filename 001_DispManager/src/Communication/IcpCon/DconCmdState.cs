/*
 * Command states used by DCON command sequences, together with a None value.
 */
namespace DispManager.Communication.IcpCon
{
    public enum DconCmdState
    {
        LatchedDIHigh,
        LatchedDILow,
        LatchedDIEx,
        IOStatus,
        InputCounter,
        ClearLatchedDI,
        ClearInputCounter,
        Output,
        None
    }
}
