using System;

namespace DispManager.Communication.IcpCon
{
    /// <summary>
    /// Default sequence: per module the latched high and low inputs, a latch clear, then the
    /// counter of each input channel, then the next module.
    /// </summary>
    internal class CounterLatchedHighLowSequ : DconCmdSequence
    {
        public override DconCmdState InitialCmdState
        {
            get { return DconCmdState.LatchedDIHigh; }
        }

        public override bool NextCommand(DconCmdState cmdState, bool cmdResult)
        {
            switch (cmdState)
            {
                case DconCmdState.LatchedDIHigh:
                    SetCmdState(DconCmdState.LatchedDILow);
                    return false;
                case DconCmdState.LatchedDILow:
                    SetCmdState(DconCmdState.ClearLatchedDI);
                    return false;
                case DconCmdState.ClearLatchedDI:
                case DconCmdState.InputCounter:
                    // Channels -2 (no inputs) and -1 (past the last one) end the module.
                    int diChannel = NextDIChannel();
                    if (diChannel >= 0)
                    {
                        SetCurDIChannel(diChannel);
                        SetCmdState(DconCmdState.InputCounter);
                        return false;
                    }
                    SetCurIOModule(NextIOModule());
                    SetCmdState(DconCmdState.LatchedDIHigh);
                    return false;
                default:
                    throw new InvalidOperationException("CounterLatchedHighLowSequ.NextCommand CmdState");
            }
        }
    }
}
