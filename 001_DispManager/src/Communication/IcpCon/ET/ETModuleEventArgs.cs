/*
 * Event data for IOResponseEvent, with one property for each value ETModule7050 exposes through
 * its getters, plus the input and output counts. Nothing here fills it in, and the array
 * properties stay null until a sender assigns them.
 */
using System;

namespace DispManager.Communication.IcpCon.ET {
    internal class ETModuleEventArgs : EventArgs {
        public ETModuleEventArgs () {
        }

        public int DINb { get; set; }
        public int DONb { get; set; }

        public bool[] DOState { get; set; }
        public bool[] DIHighLatchState { get; set; }
        public bool[] DILowLatchState { get; set; }
        public bool[] DIState { get; set; }
        public UInt32[] CounterValues { get; set; }
        public UInt32[] CounterPresetValues { get; set; }
        public bool[] CounterEnableState { get; set; }
        public bool EnableDILatch { get; set; }
        public bool[] DOPowerOnState { get; set; }
        public ushort HostWatchDogTout { get; set; }
        public bool[] DOSafeValueState { get; set; }
        public ushort WDTEventCount { get; set; }
        public ushort BootCount { get; set; }
    }
}
