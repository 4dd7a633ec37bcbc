/*
 * Declares two internal contracts. IETModule reports DINb and DONb counts and a settable
 * DataChanged flag. Its array setters take an array and an index, and its getters return whole
 * arrays for outputs, inputs, latched inputs, counters, power-on and safe states. Scalar members
 * cover DI latch enabling, the watchdog timeout, the event count and the boot count.
 * ICmdListGenerator pairs such a module with an MbCmd list, a settable StartCmdId and a read-only
 * MaxCmdId.
 */
using System.Collections.Generic;
using DispManager.Communication.IcpCon.ET.Command;

namespace DispManager.Communication.IcpCon.ET
{
    internal interface IETModule
    {
        int DINb { get; }
        int DONb { get; }
        bool DataChanged { get; set; }

        void SetDOState(bool[] state, int index);
        void SetDIHighLatchState(bool[] state, int index);
        void SetDILowLatchState(bool[] state, int index);
        void SetDIState(bool[] state, int index);
        void SetCounterValues(uint[] values, int index);
        void SetCounterPresetValues(uint[] values, int index);
        void SetCounterEnableState(bool[] state, int index);
        void SetEnableDILatch(bool enabled);
        void SetDOPowerOnState(bool[] state, int index);
        void SetHostWatchDogTout(ushort tout);
        void SetDOSafeValueState(bool[] state, int index);
        void SetWDTEventCount(ushort count);
        void SetBootCount(ushort count);

        bool[] GetDOState();
        bool[] GetDIHighLatchState();
        bool[] GetDILowLatchState();
        bool[] GetDIState();
        uint[] GetCounterValues();
        uint[] GetCounterPresetValues();
        bool[] GetCounterEnableState();
        bool GetEnableDILatch();
        bool[] GetDOPowerOnState();
        ushort GetHostWatchDogTout();
        bool[] GetDOSafeValueState();
        ushort GetWDTEventCount();
        ushort GetBootCount();
    }

    internal interface ICmdListGenerator
    {
        IETModule DIOModule { get; set; }
        List<MbCmd> CmdList { get; }
        ushort StartCmdId { get; set; }
        ushort MaxCmdId { get; }
    }
}
