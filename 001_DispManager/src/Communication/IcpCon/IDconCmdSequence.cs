/*
 * A command sequence driven by injected callbacks: the caller supplies the next-channel,
 * next-module and setter functions, then calls NextCommand with each state and result.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal interface IDconCmdSequence 
    {
        void NextDIChannelMethod(Func<int> nextDIChannel);
        void NextIOModuleMethod(Func<IcpConModule> nextIOModule);
        void SetCurDIChannelMethod(Action<int> diChannel);
        void SetCmdStateMethod(Action<DconCmdState> cmdState);
        void SetCurIOModuleMethod(Action<IcpConModule> ioModule);
        DconCmdState InitialCmdState { get; }
        bool NextCommand(DconCmdState cmdState, bool cmdResult);
    }
}
