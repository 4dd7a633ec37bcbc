/*
 * Holds the last known state of a module with up to 12 digital inputs and 6 outputs. Per input it
 * keeps the latch, input, counter, preset and counter-enable values; per output it keeps the
 * state, power-on and safe values; it also keeps a few single values. Each array setter validates
 * its range and compares the incoming slice with what is stored. Only when they differ does it
 * copy the slice in and set DataChanged. Getters hand out copies, so changes to a returned array
 * never reach the stored state.
 */
using System;
using System.Linq;

namespace DispManager.Communication.IcpCon.ET {
    internal class ETModule7050 : IETModule {

        /// <summary>
        /// Counts of zero are allowed and give empty arrays; any non-empty set call then throws,
        /// and an empty one at index 0 reports no change.
        /// </summary>
        public ETModule7050(int diNb, int doNb) {
            if (diNb < 0) {
                throw new ArgumentOutOfRangeException("diNb < 0");
            }
            if (doNb < 0) {
                throw new ArgumentOutOfRangeException("doNb < 0");
            }

            // MaxDI and MaxDO are the class constants 12 and 6; ETDIOHandler builds this module
            // with exactly those limits.
            if (diNb > MaxDI) {
                throw new ArgumentOutOfRangeException("diNb > MaxDI");
            }
            if (doNb > MaxDO) {
                throw new ArgumentOutOfRangeException("doNb > MaxDO");
            }

            DINb = diNb;
            DONb = doNb;

            // Counters, presets and counter-enable flags are sized by DINb, one per input, while
            // the three output arrays use DONb. The sizes never change after construction, so
            // every overflow check compares against these lengths.
            _diHighLatchState = new bool[DINb];
            _diLowLatchState = new bool[DINb];
            _diState = new bool[DINb];
            _counterVal = new uint[DINb];
            _counterPresetVal = new uint[DINb];
            _counterEnabled = new bool[DINb];
            _doState = new bool[DONb];
            _doPowerOnState = new bool[DONb];
            _doSafeValState = new bool[DONb];
        }

        #region IETModule implementation

        public int DINb {
          get;
          private set;
        }

        public int DONb {
          get;
          private set;
        }

        /// <summary>
        /// Set to true by any setter that stores different data, including SetWDTEventCount and
        /// SetBootCount; nothing in this class sets it back to false.
        /// </summary>
        public bool DataChanged {
            get;
            set;
        }

        #region IONb level

        /// <summary>
        /// The null, index and overflow checks repeat those in CheckStateChanged, so an invalid
        /// call throws before anything is compared or copied.
        /// </summary>
        public void SetDOState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            // The slice must fit: with 6 outputs, a 2-element state at index 4 covers outputs 4
            // and 5 and passes, while the same state at index 5 gives 7 > 6 and throws.
            if (state.Length + index > _doState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            // Only a real difference copies and flags a change; writing the same values again
            // leaves both the array and DataChanged untouched.
            if (CheckStateChanged(state, index, _doState)) {
                Array.Copy(state, 0, _doState, index, state.Length);
                DataChanged = true;
            }
        }

        public void SetDIHighLatchState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _diHighLatchState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _diHighLatchState)) {
                Array.Copy(state, 0, _diHighLatchState, index, state.Length);
                DataChanged = true;
            }
        }

        public void SetDILowLatchState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _diLowLatchState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _diLowLatchState)) {
                Array.Copy(state, 0, _diLowLatchState, index, state.Length);
                DataChanged = true;
            }
        }

        public void SetDIState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _diState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _diState)) {
                Array.Copy(state, 0, _diState, index, state.Length);
                DataChanged = true;
            }
        }

        #endregion

        #region ICnb level

        /// <summary>
        /// Counter values follow the same pattern as the bool setters but compare through
        /// CheckValueChanged, since they are uint arrays.
        /// </summary>
        public void SetCounterValues(uint[] values, int index) {
            if (values == null) {
                throw new ArgumentNullException("values");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (values.Length + index > _counterVal.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckValueChanged(values, index, _counterVal)) {
                Array.Copy(values, 0, _counterVal, index, values.Length);
                DataChanged = true;
            }
        }

        public void SetCounterPresetValues(uint[] values, int index) {
            if (values == null) {
                throw new ArgumentNullException("values");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (values.Length + index > _counterPresetVal.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckValueChanged(values, index, _counterPresetVal)) {
                Array.Copy(values, 0, _counterPresetVal, index, values.Length);
                DataChanged = true;
            }
        }

        public void SetCounterEnableState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _counterEnabled.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _counterEnabled)) {
                Array.Copy(state, 0, _counterEnabled, index, state.Length);
                DataChanged = true;
            }
        }
        #endregion

        #region Single level

        /// <summary>
        /// Stores the flag without comparing it and without touching DataChanged, unlike the array
        /// setters and the two count setters.
        /// </summary>
        public void SetEnableDILatch(bool enabled) {
            _diLatchEnabled = enabled;
        }

        #endregion

        #region IONb level

        public void SetDOPowerOnState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _doPowerOnState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _doPowerOnState)) {
                Array.Copy(state, 0, _doPowerOnState, index, state.Length);
                DataChanged = true;
            }
        }

        #endregion

        #region Single level

        /// <summary>
        /// Like SetEnableDILatch, this stores the timeout directly and leaves DataChanged
        /// unchanged.
        /// </summary>
        public void SetHostWatchDogTout(ushort tout) {
            _hostWDTout = tout;
        }

        #endregion

        #region IONb level

        public void SetDOSafeValueState(bool[] state, int index) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (state.Length + index > _doSafeValState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (CheckStateChanged(state, index, _doSafeValState)) {
                Array.Copy(state, 0, _doSafeValState, index, state.Length);
                DataChanged = true;
            }
        }
        #endregion

        #region Single level

        /// <summary>
        /// Like the array setters, a new count sets DataChanged and an unchanged one leaves it.
        /// </summary>
        public void SetWDTEventCount(ushort count) {
            if (count != _wdtEventCount) {
                DataChanged = true;
            }

            _wdtEventCount = count;
        }

        /// <summary>
        /// Same as SetWDTEventCount: an unchanged count leaves DataChanged as it is.
        /// </summary>
        public void SetBootCount(ushort count) {
            if (count != _bootCount) {
                DataChanged = true;
            }

            _bootCount = count;
        }

        #endregion
        #endregion

        /// <summary>
        /// Returns a fresh array of the same length, so callers cannot alter _doState through the
        /// result; every array getter below works the same way.
        /// </summary>
        public bool[] GetDOState() {
            bool[] retState = new bool[_doState.Length];
            _doState.CopyTo (retState, 0);

            return retState;
        }

        public bool[] GetDIHighLatchState() {
            bool[] retValues = new bool[_diHighLatchState.Length];
            _diHighLatchState.CopyTo (retValues, 0);

            return retValues;
        }

        public bool[] GetDILowLatchState() {
            bool[] retValues = new bool[_diLowLatchState.Length];
            _diLowLatchState.CopyTo (retValues, 0);

            return retValues;
        }

        public bool[] GetDIState() {
            bool[] retValues = new bool[_diState.Length];
            _diState.CopyTo (retValues, 0);

            return retValues;
        }

        public uint[] GetCounterValues() {
            uint[] retValues = new uint[_counterVal.Length];
            _counterVal.CopyTo (retValues, 0);

            return retValues;
        }

        public uint[] GetCounterPresetValues() {
            uint[] retValues = new uint[_counterPresetVal.Length];
            _counterPresetVal.CopyTo (retValues, 0);

            return retValues;
        }

        public bool[] GetCounterEnableState() {
            bool[] retState = new bool[_counterEnabled.Length];
            _counterEnabled.CopyTo (retState, 0);

            return retState;
        }

        public bool GetEnableDILatch() {
            return _diLatchEnabled;
        }

        public bool[] GetDOPowerOnState() {
            bool[] retState = new bool[_doPowerOnState.Length];
            _doPowerOnState.CopyTo (retState, 0);

            return retState;
        }

        public ushort GetHostWatchDogTout() {
            return _hostWDTout;
        }

        public bool[] GetDOSafeValueState() {
            bool[] retState = new bool[_doSafeValState.Length];
            _doSafeValState.CopyTo (retState, 0);

            return retState;
        }

        public ushort GetWDTEventCount() {
            return _wdtEventCount;
        }

        public ushort GetBootCount() {
            return _bootCount;
        }

        #region Internal
        /// <summary>
        /// Upper bounds checked by the constructor; DINb and DONb can be anything from 0 up to
        /// these.
        /// </summary>
        public const int MaxDI = 12;
        public const int MaxDO = 6;

        private bool[] _diHighLatchState;
        private bool[] _diLowLatchState;
        private bool[] _diState;
        private uint[] _counterVal;
        private uint[] _counterPresetVal;
        private bool[] _counterEnabled;
        private bool[] _doState;
        private bool[] _doPowerOnState;
        private bool[] _doSafeValState;

        private bool _diLatchEnabled;

        private ushort _hostWDTout;

        private ushort _wdtEventCount;
        private ushort _bootCount;

        /// <summary>
        /// Returns true when the slice of oldState starting at index differs from state, and throws
        /// on the same inputs as the public setters.
        /// </summary>
        private bool CheckStateChanged(bool[] state, int index, bool[] oldState){
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (oldState == null) {
                throw new ArgumentNullException("oldState");
            }

            if (state.Length + index > oldState.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            // Equal lengths can only pass the overflow check with index 0, so the whole stored
            // array is compared at once.
            if ( state.Length == oldState.Length) {
                return !Enumerable.SequenceEqual(oldState, state);
            }

            // Otherwise the stored window is copied out and compared: with 12 inputs, a 4-element
            // state at index 8 is compared with stored elements 8 to 11.
            bool[] retValues = new bool[state.Length];
            Array.Copy(oldState, index, retValues, 0, retValues.Length);

            return !Enumerable.SequenceEqual(retValues, state);
        }

        /// <summary>
        /// The uint counterpart of CheckStateChanged, used for counter and preset values, with the
        /// same checks and the same slice comparison.
        /// </summary>
        private bool CheckValueChanged(uint[] values, int index, uint[] oldValues){
            if (values == null) {
                throw new ArgumentNullException("values");
            }

            if (index < 0) {
                throw new ArgumentOutOfRangeException("index <0");
            }

            if (oldValues == null) {
                throw new ArgumentNullException("oldValues");
            }

            if (values.Length + index > oldValues.Length) {
                throw new ArgumentOutOfRangeException("data overflow");
            }

            if (values.Length == oldValues.Length) {
                return !Enumerable.SequenceEqual(oldValues, values);
            }

            uint[] retValues = new uint[values.Length];
            Array.Copy(oldValues, index, retValues, 0, retValues.Length);

            return !Enumerable.SequenceEqual(retValues, values);
        }
        #endregion
    }
}
