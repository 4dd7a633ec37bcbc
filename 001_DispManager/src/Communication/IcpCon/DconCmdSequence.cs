using System;

namespace DispManager.Communication.IcpCon
{
    /// <summary>
    /// Base of the polling sequences: keeps the handler's callbacks, through which a sequence moves
    /// the handler to the next module, input channel and command state.
    /// </summary>
    internal abstract class DconCmdSequence : IDconCmdSequence
    {
        public void NextDIChannelMethod(Func<int> nextDIChannel)
        {
            _nextDIChannel = nextDIChannel;
        }

        public void NextIOModuleMethod(Func<IcpConModule> nextIOModule)
        {
            _nextIOModule = nextIOModule;
        }

        public void SetCurDIChannelMethod(Action<int> diChannel)
        {
            _setCurDIChannel = diChannel;
        }

        public void SetCmdStateMethod(Action<DconCmdState> cmdState)
        {
            _setCmdState = cmdState;
        }

        public void SetCurIOModuleMethod(Action<IcpConModule> ioModule)
        {
            _setCurIOModule = ioModule;
        }

        public abstract DconCmdState InitialCmdState { get; }

        /// <summary>
        /// Sets the next command; true asks the handler to decide again at once.
        /// </summary>
        public abstract bool NextCommand(DconCmdState cmdState, bool cmdResult);

        protected int NextDIChannel()
        {
            return _nextDIChannel();
        }

        protected IcpConModule NextIOModule()
        {
            return _nextIOModule();
        }

        protected void SetCurDIChannel(int diChannel)
        {
            _setCurDIChannel(diChannel);
        }

        protected void SetCmdState(DconCmdState cmdState)
        {
            _setCmdState(cmdState);
        }

        protected void SetCurIOModule(IcpConModule ioModule)
        {
            _setCurIOModule(ioModule);
        }

        private Func<int> _nextDIChannel;
        private Func<IcpConModule> _nextIOModule;
        private Action<int> _setCurDIChannel;
        private Action<DconCmdState> _setCmdState;
        private Action<IcpConModule> _setCurIOModule;
    }
}
