/*
 * Three polling sequences that ModuleIOHandler asks, after each finished command, which command
 * state and module come next. The handler registers its own module and state setters on a sequence
 * when the sequence is assigned, so these calls steer the handler directly. Returning false tells
 * the handler not to run another step at once. cmdResult is not used here, because failed commands
 * are retried by the handler before a sequence is asked.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class IOStateSequ : DconCmdSequence
    {
        public override DconCmdState InitialCmdState
        {
            get { return DconCmdState.IOStatus; }
        }

        /// <summary>
        /// Moves round-robin to the next module and repeats the status read there. Any state other
        /// than IOStatus throws.
        /// </summary>
        public override bool NextCommand(DconCmdState cmdState, bool cmdResult)
        {
            if (cmdState == DconCmdState.IOStatus)
            {
                IcpConModule curIoModule = NextIOModule();
                SetCurIOModule(curIoModule);
                SetCmdState(DconCmdState.IOStatus);
                return false;
            }
            throw new InvalidOperationException("IOStateSequ.NextCommand CmdState");
        }
    }

    internal class LatchedHighAutoClearSequ : DconCmdSequence
    {
        public override DconCmdState InitialCmdState
        {
            get { return DconCmdState.LatchedDIEx; }
        }

        /// <summary>
        /// Same round-robin as IOStateSequ, but with the LatchedDIEx read on every module.
        /// </summary>
        public override bool NextCommand(DconCmdState cmdState, bool cmdResult)
        {
            if (cmdState == DconCmdState.LatchedDIEx)
            {
                IcpConModule curIoModule = NextIOModule();
                SetCurIOModule(curIoModule);
                SetCmdState(DconCmdState.LatchedDIEx);
                return false;
            }
            throw new InvalidOperationException("LatchedHighAutoClearSequ.NextCommand CmdState");
        }
    }

    internal class LatchedHighSequ : DconCmdSequence
    {
        public override DconCmdState InitialCmdState
        {
            get { return DconCmdState.LatchedDIHigh; }
        }

        /// <summary>
        /// Two steps per module: read the latched-high inputs, clear the latches on the same
        /// module, then move on. With modules A and B the order is A LatchedDIHigh, A
        /// ClearLatchedDI, B LatchedDIHigh, B ClearLatchedDI, then A again.
        /// </summary>
        public override bool NextCommand(DconCmdState cmdState, bool cmdResult)
        {
            switch (cmdState)
            {
                case DconCmdState.LatchedDIHigh:
                    SetCmdState(DconCmdState.ClearLatchedDI);
                    return false;
                case DconCmdState.ClearLatchedDI:
                    IcpConModule curIoModule = NextIOModule();
                    SetCurIOModule(curIoModule);
                    SetCmdState(DconCmdState.LatchedDIHigh);
                    return false;
                default:
                    throw new InvalidOperationException("LatchedHighSequ.NextCommand CmdState");
            }
        }
    }
}
