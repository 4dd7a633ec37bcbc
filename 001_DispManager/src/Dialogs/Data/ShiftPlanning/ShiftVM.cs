/*
 * Edits one shift (begin, end, six pauses, a target count and a cycle time) and keeps these view
 * properties in sync with a private ShiftData copy. UpdateData copies the properties into that
 * copy and recalculates net working time plus either the target value or the cycle time, depending
 * on Mode; UpdateCtrl then writes the results back into the properties. Each time change raises
 * PropertyChanged, which HandlePropertyChanged answers by optionally clamping the times with
 * ValidateShiftTimeRange and then running that round trip. The _updateCtrl flag marks the
 * write-back so its own notifications do not start another round. The target value is checked
 * through the IDataErrorInfo indexer, whose outcome also decides whether OkTargetCmd can run.
 */
namespace DispManager.Dialogs.Data.ShiftPlanning
{
    using System;
    using System.Windows.Media;
    using System.Windows.Input;
    using System.ComponentModel;

    using DispManager.Components.ShiftPlanning;
    using DispManager.ViewModel;

    /* This class handles the user interaction in terms of user input. The ShiftPlan is the "parent model". */
    public class ShiftVM : DlgDataBase, IDataErrorInfo
    {

        #region Member fields

        /// <summary>
        /// Mirrors ShiftData.Enabled. Changing it also enables or disables the pause controls and
        /// the target and cycle inputs through the Enabled setter.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// View-side copies of the shift times. Each setter stores the value through
        /// ShiftPlan.NormalizeTime and raises PropertyChanged, which HandlePropertyChanged turns
        /// into a recalculation.
        /// </summary>
        private DateTime _shiftBegin = ShiftPlan.NormDefaultTime();
        private DateTime _shiftEnd = ShiftPlan.NormDefaultTime();

        /// <summary>
        /// Six pause slots, where slot n maps to index n-1 in ShiftData: PauseBegin1 is index 0 and
        /// PauseBegin6 is index 5.
        /// </summary>
        private DateTime _pauseBegin1 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd1 = ShiftPlan.NormDefaultTime();

        private DateTime _pauseBegin2 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd2 = ShiftPlan.NormDefaultTime();

        private DateTime _pauseBegin3 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd3 = ShiftPlan.NormDefaultTime();

        private DateTime _pauseBegin4 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd4 = ShiftPlan.NormDefaultTime();

        private DateTime _pauseBegin5 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd5 = ShiftPlan.NormDefaultTime();

        private DateTime _pauseBegin6 = ShiftPlan.NormDefaultTime();
        private DateTime _pauseEnd6 = ShiftPlan.NormDefaultTime();

        /// <summary>
        /// Display text of ShiftData.NetWorkingTime. Only UpdateCtrl writes it, and nothing parses
        /// it back.
        /// </summary>
        private string _netWorkingTime = "";

        /// <summary>
        /// Kept as text so that input which does not parse can still reach the IDataErrorInfo
        /// indexer. _targetValueError records the last validation outcome and gates OkTargetCmd.
        /// </summary>
        private string _targetValue = "0";
        private bool _targetValueError = false;

        /// <summary>
        /// A time of day whose hours, minutes and seconds are used as the cycle duration.
        /// </summary>
        private DateTime _cycleTime = ShiftPlan.NormDefaultTime();

        private bool _targetValueEnabled = true;
        private bool _targetValueReadOnly = true;
        /// <summary>
        /// True only while UpdateCtrl writes ShiftData values into the properties.
        /// HandlePropertyChanged and the indexer check it to ignore the notifications this causes.
        /// </summary>
        private bool _updateCtrl = false;
        private Brush _targetValueBackGnd = null;

        /// <summary>
        /// Target value and cycle time are alternative inputs chosen by Mode.
        /// UpdateCycleTargetEnabled sets these flags together.
        /// </summary>
        private bool _cycleTimeEnabled = false;

        /// <summary>
        /// Each PauseEnabledN combines Enabled with whether ShiftData enables pause N. Each
        /// PauseAvailableN reflects the pause flag alone.
        /// </summary>
        private bool _pauseEnabled1 = true;
        private bool _pauseEnabled2 = true;
        private bool _pauseEnabled3 = true;
        private bool _pauseEnabled4 = true;
        private bool _pauseEnabled5 = true;
        private bool _pauseEnabled6 = true;

        /// <summary>
        /// Refreshed only when ShiftData is assigned, through UpdatePauseAvailable.
        /// </summary>
        private bool _pauseAvailable1 = true;
        private bool _pauseAvailable2 = true;
        private bool _pauseAvailable3 = true;
        private bool _pauseAvailable4 = true;
        private bool _pauseAvailable5 = true;
        private bool _pauseAvailable6 = true;

        private ICommand _okTargetCmd = null;

        private bool _hasInputError = false;

        /// <summary>
        /// Mode changes raise no PropertyChanged. The setter only re-derives which of target value
        /// and cycle time is editable.
        /// </summary>
        private ShiftPlanMode _mode;

        /// <summary>
        /// Private clone owned by this view model. Every update and every validation works on it in
        /// place.
        /// </summary>
        private ShiftData _myShiftData = null;

        #endregion

        #region Construction & Destruction

        public ShiftVM()
        {
            // Assigning ShiftData creates the working copy and fills the properties before the
            // PropertyChanged handler is attached. As a result, this initial fill triggers no
            // recalculation.
            this.ShiftData = new ShiftData(ShiftPlan.MaxPauseCount);
            this.EnableTimeValidation = true;

            this.PropertyChanged += new PropertyChangedEventHandler(HandlePropertyChanged);
        }

        #endregion

        #region Properties

        public bool Enabled
        {
            get
            {
                return this._enabled;
            }

            set
            {
                if (value != this._enabled)
                {
                    this._enabled = value;
                    RaisePropertyChanged("Enabled");

                    // Both updates read _myShiftData, which the ShiftData setter stores before it
                    // calls UpdateCtrl.
                    this.UpdatePauseEnabled(this._enabled);
                    this.UpdateCycleTargetEnabled(this._enabled);
                }
            }
        }

        public DateTime ShiftBegin
        {
            get
            {
                return this._shiftBegin;
            }

            set
            {
                if (value != this._shiftBegin)
                {
                    // Unless _updateCtrl is set, the PropertyChanged raised here makes
                    // HandlePropertyChanged validate and recalculate the whole shift.
                    this._shiftBegin = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("ShiftBegin");
                }
            }
        }

        public DateTime ShiftEnd
        {
            get
            {
                return this._shiftEnd;
            }

            set
            {
                if (value != this._shiftEnd)
                {
                    this._shiftEnd = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("ShiftEnd");
                }
            }
        }

        public DateTime PauseBegin1
        {
            get
            {
                return this._pauseBegin1;
            }

            set
            {
                if (value != this._pauseBegin1)
                {
                    this._pauseBegin1 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin1");
                }
            }
        }

        public DateTime PauseEnd1
        {
            get
            {
                return this._pauseEnd1;
            }

            set
            {
                if (value != this._pauseEnd1)
                {
                    this._pauseEnd1 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd1");
                }
            }
        }

        public DateTime PauseBegin2
        {
            get
            {
                return this._pauseBegin2;
            }

            set
            {
                if (value != this._pauseBegin2)
                {
                    this._pauseBegin2 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin2");
                }
            }
        }

        public DateTime PauseEnd2
        {
            get
            {
                return this._pauseEnd2;
            }

            set
            {
                if (value != this._pauseEnd2)
                {
                    this._pauseEnd2 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd2");
                }
            }
        }

        public DateTime PauseBegin3
        {
            get
            {
                return this._pauseBegin3;
            }

            set
            {
                if (value != this._pauseBegin3)
                {
                    this._pauseBegin3 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin3");
                }
            }
        }

        public DateTime PauseEnd3
        {
            get
            {
                return this._pauseEnd3;
            }

            set
            {
                if (value != this._pauseEnd3)
                {
                    this._pauseEnd3 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd3");
                }
            }
        }

        public DateTime PauseBegin4
        {
            get
            {
                return this._pauseBegin4;
            }

            set
            {
                if (value != this._pauseBegin4)
                {
                    this._pauseBegin4 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin4");
                }
            }
        }

        public DateTime PauseEnd4
        {
            get
            {
                return this._pauseEnd4;
            }

            set
            {
                if (value != this._pauseEnd4)
                {
                    this._pauseEnd4 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd4");
                }
            }
        }

        public DateTime PauseBegin5
        {
            get
            {
                return this._pauseBegin5;
            }

            set
            {
                if (value != this._pauseBegin5)
                {
                    this._pauseBegin5 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin5");
                }
            }
        }

        public DateTime PauseEnd5
        {
            get
            {
                return this._pauseEnd5;
            }

            set
            {
                if (value != this._pauseEnd5)
                {
                    this._pauseEnd5 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd5");
                }
            }
        }

        public DateTime PauseBegin6
        {
            get
            {
                return this._pauseBegin6;
            }

            set
            {
                if (value != this._pauseBegin6)
                {
                    this._pauseBegin6 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseBegin6");
                }
            }
        }

        public DateTime PauseEnd6
        {
            get
            {
                return this._pauseEnd6;
            }

            set
            {
                if (value != this._pauseEnd6)
                {
                    this._pauseEnd6 = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("PauseEnd6");
                }
            }
        }

        public string NetWorkingTime
        {
            get
            {
                return this._netWorkingTime;
            }

            set
            {
                if (value != this._netWorkingTime)
                {
                    this._netWorkingTime = value;
                    RaisePropertyChanged("NetWorkingTime");
                }
            }
        }

        public string TargetValue
        {
            get
            {
                return this._targetValue;
            }

            set
            {
                if (value != this._targetValue)
                {
                    this._targetValue = value;
                    RaisePropertyChanged("TargetValue");
                }
            }
        }

        public DateTime CycleTime
        {
            get
            {
                return this._cycleTime;
            }

            set
            {
                if (value != this._cycleTime)
                {
                    // A change here recalculates only in CycleTime mode. In TargetValue mode the
                    // cycle time is an output that UpdateCtrl writes back.
                    this._cycleTime = ShiftPlan.NormalizeTime(value);
                    RaisePropertyChanged("CycleTime");
                }
            }
        }

        public bool TargetValueEnabled
        {
            get
            {
                return this._targetValueEnabled;
            }

            set
            {
                if (value != this._targetValueEnabled)
                {
                    this._targetValueEnabled = value;
                    RaisePropertyChanged("TargetValueEnabled");
                }
            }
        }

        public bool TargetValueReadOnly
        {
            get
            {
                return this._targetValueReadOnly;
            }

            set
            {
                if (value != this._targetValueReadOnly)
                {
                    this._targetValueReadOnly = value;
                    RaisePropertyChanged("TargetValueReadOnly");
                }
            }
        }

        public Brush TargetValueBackGnd
        {
            get
            {
                return this._targetValueBackGnd;
            }
            set
            {
                if (value != this._targetValueBackGnd)
                {
                    this._targetValueBackGnd = value;
                    RaisePropertyChanged("TargetValueBackGnd");
                }
            }
        }

        public bool CycleTimeEnabled
        {
            get
            {
                return this._cycleTimeEnabled;
            }

            set
            {
                if (value != this._cycleTimeEnabled)
                {
                    this._cycleTimeEnabled = value;
                    RaisePropertyChanged("CycleTimeEnabled");
                }
            }
        }

        public bool PauseEnabled1
        {
            get
            {
                return this._pauseEnabled1;
            }

            set
            {
                if (value != this._pauseEnabled1)
                {
                    this._pauseEnabled1 = value;
                    RaisePropertyChanged("PauseEnabled1");
                }
            }
        }

        public bool PauseEnabled2
        {
            get
            {
                return this._pauseEnabled2;
            }

            set
            {
                if (value != this._pauseEnabled2)
                {
                    this._pauseEnabled2 = value;
                    RaisePropertyChanged("PauseEnabled2");
                }
            }
        }

        public bool PauseEnabled3
        {
            get
            {
                return this._pauseEnabled3;
            }

            set
            {
                if (value != this._pauseEnabled3)
                {
                    this._pauseEnabled3 = value;
                    RaisePropertyChanged("PauseEnabled3");
                }
            }
        }

        public bool PauseEnabled4
        {
            get
            {
                return this._pauseEnabled4;
            }

            set
            {
                if (value != this._pauseEnabled4)
                {
                    this._pauseEnabled4 = value;
                    RaisePropertyChanged("PauseEnabled4");
                }
            }
        }

        public bool PauseEnabled5
        {
            get
            {
                return this._pauseEnabled5;
            }

            set
            {
                if (value != this._pauseEnabled5)
                {
                    this._pauseEnabled5 = value;
                    RaisePropertyChanged("PauseEnabled5");
                }
            }
        }

        public bool PauseEnabled6
        {
            get
            {
                return this._pauseEnabled6;
            }

            set
            {
                if (value != this._pauseEnabled6)
                {
                    this._pauseEnabled6 = value;
                    RaisePropertyChanged("PauseEnabled6");
                }
            }
        }

        public bool PauseAvailable1
        {
            get
            {
                return this._pauseAvailable1;
            }

            private set
            {
                if (value != this._pauseAvailable1)
                {
                    this._pauseAvailable1 = value;
                    RaisePropertyChanged("PauseAvailable1");
                }
            }
        }

        public bool PauseAvailable2
        {
            get
            {
                return this._pauseAvailable2;
            }

            private set
            {
                if (value != this._pauseAvailable2)
                {
                    this._pauseAvailable2 = value;
                    RaisePropertyChanged("PauseAvailable2");
                }
            }
        }

        public bool PauseAvailable3
        {
            get
            {
                return this._pauseAvailable3;
            }

            private set
            {
                if (value != this._pauseAvailable3)
                {
                    this._pauseAvailable3 = value;
                    RaisePropertyChanged("PauseAvailable3");
                }
            }
        }

        public bool PauseAvailable4
        {
            get
            {
                return this._pauseAvailable4;
            }

            private set
            {
                if (value != this._pauseAvailable4)
                {
                    this._pauseAvailable4 = value;
                    RaisePropertyChanged("PauseAvailable4");
                }
            }
        }

        public bool PauseAvailable5
        {
            get
            {
                return this._pauseAvailable5;
            }

            private set
            {
                if (value != this._pauseAvailable5)
                {
                    this._pauseAvailable5 = value;
                    RaisePropertyChanged("PauseAvailable5");
                }
            }
        }

        public bool PauseAvailable6
        {
            get
            {
                return this._pauseAvailable6;
            }

            private set
            {
                if (value != this._pauseAvailable6)
                {
                    this._pauseAvailable6 = value;
                    RaisePropertyChanged("PauseAvailable6");
                }
            }
        }

        public ICommand OkTargetCmd
        {
            get
            {
                if (this._okTargetCmd == null)
                {
                    // Created once, on first access. It executes SetTargetVal and can run only
                    // while the last target value validation passed and Mode is TargetValue.
                    this._okTargetCmd = new RelayCommand(
                        new Action(this.SetTargetVal),
                        () => this._targetValueError == false && this.Mode == ShiftPlanMode.TargetValue);
                }
                return this._okTargetCmd;
            }
        }

        /// <summary>
        /// Copies _targetValueError after each validation and is reset to false by UpdateCtrl. No
        /// change notification is raised for it.
        /// </summary>
        public bool HasInputError
        {
            get
            {
                return this._hasInputError;
            }
        }

        public ShiftPlanMode Mode
        {
            get
            {
                return this._mode;
            }

            // There is no equality check and no notification. Every assignment re-runs
            // UpdateCycleTargetEnabled with the current Enabled state.
            set
            {
                this._mode = value;
                this.UpdateCycleTargetEnabled(this.Enabled);
            }
        }


        /// <summary>
        /// When false, time edits are recalculated without being clamped by ValidateShiftTimeRange.
        /// </summary>
        public bool EnableTimeValidation
        {
            get; set;
        }

        public ShiftData ShiftData
        {
            // Copies the view values into the working copy and recalculates before returning it,
            // so callers see current values. The returned object is the internal instance itself.
            get
            {
                this.UpdateData(this._myShiftData);
                return (this._myShiftData);
            }
            set
            {
                // Null is rejected. The value is stored as its Clone(), so later changes to the
                // caller's object do not reach this view model.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this._myShiftData = (ShiftData)value.Clone();
                // These calls must follow the assignment above, because both read _myShiftData.
                this.UpdatePauseAvailable();
                this.UpdateCtrl(this._myShiftData);
            }
        }

        public ShiftData ShiftDataInternal
        {
            get
            {
                // Returns the working copy without first syncing it from the properties, unlike
                // the ShiftData getter.
                return this._myShiftData;
            }
        }

        /// <summary>
        /// Runs the same update as a time change in HandlePropertyChanged, for callers that need a
        /// recalculation without editing a time.
        /// </summary>
        public void RecalcShiftData()
        {
            ShiftData validatedShiftData = null;

            if (this.EnableTimeValidation == true)
            {
                validatedShiftData = this.ValidateShiftTimeRange();
            }

            // Null means validation was off or nothing needed clamping, so the plain round trip
            // (view to data to view) is enough. Otherwise the clamped copy already holds the view
            // values and only needs its derived values recalculated and shown.
            if (validatedShiftData == null)
            {
                this.UpdateData(this._myShiftData);
                this.UpdateCtrl(this._myShiftData);
            }
            else
            {
                this.UpdateCalcedData(validatedShiftData);
                this.UpdateCtrl(validatedShiftData);
            }
        }

        public void TriggerErrorInfo()
        {
            if (this.HasInputError == true)
            {
                // Assigning a different value and then the original raises PropertyChanged for
                // TargetValue twice. This gives a binding on TargetValue cause to query the
                // indexer again and show the current error.
                string currentValue = this.TargetValue;
                this.TargetValue = "1";
                this.TargetValue = currentValue;
            }
        }

        #endregion

        #region Member Functions

        private void UpdateInputError()
        {
            // HasInputError depends only on the target value check.
            this._hasInputError = this._targetValueError;
        }

        private string ValidateTargetValue()
        {
            // A read-only target (Mode not TargetValue, or the shift disabled) is not validated,
            // and _targetValueError keeps its previous value.
            if (this.TargetValueReadOnly == true)
            {
                return null;
            }

            // Examples: "" or "abc" get the first message; "0" or "-3" parse but get the second;
            // "25" passes and clears the error flag.
            string errorMsg = null;

            if (this.TargetValue == null || this.TargetValue.Length == 0)
            {
                errorMsg = "Es wird eine Zahl erwartet.";
                this._targetValueError = true;
            }
            else
            {
                int num;

                if (int.TryParse(this.TargetValue, out num) == false)
                {
                    this._targetValueError = true;
                    errorMsg = "Es wird eine Zahl erwartet.";
                }
                else
                {
                    if (num <= 0)
                    {
                        this._targetValueError = true;
                        errorMsg = "Die Zahl muss > 0 sein.";
                    }
                    else
                    {
                        this._targetValueError = false;
                    }
                }
            }

            // Runs on every path that validated, whether the check failed or passed.
            this.UpdateInputError();
            return errorMsg;
        }

        private void UpdatePauseEnabled(bool shiftEnabled)
        {
            // A pause is editable only if the shift is enabled and ShiftData enables that pause.
            this.PauseEnabled1 = shiftEnabled && this._myShiftData.IsPauseEnabled(0);
            this.PauseEnabled2 = shiftEnabled && this._myShiftData.IsPauseEnabled(1);
            this.PauseEnabled3 = shiftEnabled && this._myShiftData.IsPauseEnabled(2);
            this.PauseEnabled4 = shiftEnabled && this._myShiftData.IsPauseEnabled(3);
            this.PauseEnabled5 = shiftEnabled && this._myShiftData.IsPauseEnabled(4);
            this.PauseEnabled6 = shiftEnabled && this._myShiftData.IsPauseEnabled(5);
        }

        private void UpdatePauseAvailable()
        {
            this.PauseAvailable1 = this._myShiftData.IsPauseEnabled(0);
            this.PauseAvailable2 = this._myShiftData.IsPauseEnabled(1);
            this.PauseAvailable3 = this._myShiftData.IsPauseEnabled(2);
            this.PauseAvailable4 = this._myShiftData.IsPauseEnabled(3);
            this.PauseAvailable5 = this._myShiftData.IsPauseEnabled(4);
            this.PauseAvailable6 = this._myShiftData.IsPauseEnabled(5);
        }

        private void UpdateCycleTargetEnabled(bool shiftEnabled)
        {
            // With the shift enabled in TargetValue mode, the target is editable with a
            // transparent background and the cycle time is disabled. In CycleTime mode the target
            // turns read-only with the system control brush and the cycle time becomes editable.
            // With the shift disabled, both are locked.
            this.TargetValueEnabled = shiftEnabled && this.Mode == ShiftPlanMode.TargetValue;
            // Derived from the line above rather than from Mode directly, so the read-only and
            // enabled states never disagree.
            this.TargetValueReadOnly = this.TargetValueEnabled == false;
            this.TargetValueBackGnd = this.TargetValueReadOnly
                ? System.Windows.SystemColors.ControlBrush
                : new SolidColorBrush(Colors.Transparent);
            this.CycleTimeEnabled = shiftEnabled && this.Mode == ShiftPlanMode.CycleTime;
        }

        /// <summary>
        /// Action of OkTargetCmd: copies the view values into the data, recalculates the cycle time
        /// from the target, and shows the result.
        /// </summary>
        private void SetTargetVal()
        {
            this.UpdateData(this._myShiftData);
            this.UpdateCtrl(this._myShiftData);
        }

        /// <summary>
        /// Copies every view property into data, then calls UpdateCalcedData so the derived values
        /// match the new times.
        /// </summary>
        private void UpdateData(ShiftData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            data.Enabled = this.Enabled;
            data.Begin = this.ShiftBegin;
            data.End = this.ShiftEnd;
            data.SetPauseBegin(0, this.PauseBegin1);
            data.SetPauseBegin(1, this.PauseBegin2);
            data.SetPauseBegin(2, this.PauseBegin3);
            data.SetPauseBegin(3, this.PauseBegin4);
            data.SetPauseBegin(4, this.PauseBegin5);
            data.SetPauseBegin(5, this.PauseBegin6);
            data.SetPauseEnd(0, this.PauseEnd1);
            data.SetPauseEnd(1, this.PauseEnd2);
            data.SetPauseEnd(2, this.PauseEnd3);
            data.SetPauseEnd(3, this.PauseEnd4);
            data.SetPauseEnd(4, this.PauseEnd5);
            data.SetPauseEnd(5, this.PauseEnd6);

            this.UpdateCalcedData(data);
        }

        /// <summary>
        /// Writes data back into the properties, and each assignment raises PropertyChanged only
        /// when its value differs. Setting _updateCtrl around the block keeps HandlePropertyChanged
        /// and the indexer from starting another update for those notifications.
        /// </summary>
        private void UpdateCtrl(ShiftData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this._updateCtrl = true;

            // Set first so that, when Enabled changes, UpdatePauseEnabled and
            // UpdateCycleTargetEnabled run before the times are shown.
            this.Enabled = data.Enabled;
            this.ShiftBegin = data.Begin;
            this.ShiftEnd = data.End;
            this.PauseBegin1 = data.GetPauseBegin(0);
            this.PauseBegin2 = data.GetPauseBegin(1);
            this.PauseBegin3 = data.GetPauseBegin(2);
            this.PauseBegin4 = data.GetPauseBegin(3);
            this.PauseBegin5 = data.GetPauseBegin(4);
            this.PauseBegin6 = data.GetPauseBegin(5);
            this.PauseEnd1 = data.GetPauseEnd(0);
            this.PauseEnd2 = data.GetPauseEnd(1);
            this.PauseEnd3 = data.GetPauseEnd(2);
            this.PauseEnd4 = data.GetPauseEnd(3);
            this.PauseEnd5 = data.GetPauseEnd(4);
            this.PauseEnd6 = data.GetPauseEnd(5);
            this.NetWorkingTime = data.NetWorkingTime.ToString();
            this.TargetValue = data.TargetValue.ToString();
            this.CycleTime = ShiftPlan.NormalizeTime(data.CycleTime);

            // Clears the input error after the write-back. _targetValueError is left alone, so
            // OkTargetCmd keeps its last validation result.
            this._hasInputError = false;

            // Must be reset last: if it stayed true, HandlePropertyChanged would ignore every
            // later edit.
            this._updateCtrl = false;
        }

        private void UpdateCalcedData(ShiftData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Net working time is always recalculated; which second value is derived depends on
            // Mode.
            data.CalcNetWorkingTime();
            if (this.Mode == ShiftPlanMode.CycleTime)
            {
                // Only the time of day counts. A CycleTime of 00:01:30 becomes a 90-second
                // TimeSpan, from which CalcTargetValue derives the target; the date and any
                // milliseconds are dropped.
                data.CycleTime = new TimeSpan(this.CycleTime.Hour, this.CycleTime.Minute, this.CycleTime.Second);
                data.CalcTargetValue();
            }
            else
            {
                int targetVal;

                // In TargetValue mode, a target that does not parse leaves the cycle time as it
                // was. In any other mode only the net working time is updated.
                if (this.Mode == ShiftPlanMode.TargetValue &&
                    int.TryParse(this.TargetValue, out targetVal) == true) 
                {
                    data.TargetValue = targetVal;
                    data.CalcCycleTime();
                }
            }
        }

        /// <summary>
        /// Runs for every PropertyChanged this view model raises, including those from its own
        /// setters.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "ShiftBegin":
                case "ShiftEnd":
                case "PauseBegin1":
                case "PauseEnd1":
                case "PauseBegin2":
                case "PauseEnd2":
                case "PauseBegin3":
                case "PauseEnd3":
                case "PauseBegin4":
                case "PauseEnd4":
                case "PauseBegin5":
                case "PauseEnd5":
                case "PauseBegin6":
                case "PauseEnd6":

                    // Skips notifications caused by UpdateCtrl's own writes. Without this check,
                    // each written time would trigger another validation and write-back.
                    if (this._updateCtrl == true)
                    {
                        break;
                    }

                    ShiftData validatedShiftData = null;

                    if (this.EnableTimeValidation == true)
                    {
                        validatedShiftData = this.ValidateShiftTimeRange();
                    }

                    // Same decision as in RecalcShiftData: a plain round trip when nothing was
                    // clamped; otherwise recalculate and show the clamped copy.
                    if (validatedShiftData == null)
                    {
                        this.UpdateData(this._myShiftData);
                        this.UpdateCtrl(this._myShiftData);
                    }
                    else
                    {
                        this.UpdateCalcedData(validatedShiftData);
                        this.UpdateCtrl(validatedShiftData);
                    }

                    break; 

                case "CycleTime":

                    // In TargetValue mode CycleTime is an output, so its changes are not fed back
                    // into the data.
                    if (this._updateCtrl == false && this.Mode == ShiftPlanMode.CycleTime)
                    {
                        this.UpdateData(this._myShiftData);
                        this.UpdateCtrl(this._myShiftData); 
                    }
                    break;
            }
        }

        /// <summary>
        /// Pulls the view values into the working copy, then clamps them in place. The shift end
        /// may not precede its begin, each pause must lie inside the shift, each pause end may not
        /// precede its begin, and no pause may start before the previous one ends. Returns the
        /// modified copy if anything changed, otherwise null.
        /// </summary>
        private ShiftData ValidateShiftTimeRange()
        {
            bool corrected = false;

            this.UpdateData(this._myShiftData);

            // Example: a begin later than the end moves the end up to the begin, which leaves a
            // shift of zero length.
            if (this._myShiftData.Begin > this._myShiftData.End)
            {
                this._myShiftData.End = this._myShiftData.Begin;
                corrected = true;
            }

            for (int i = 0; i < this._myShiftData.PauseCount; i++)
            {
                // Example for a shift from 08:00 to 16:00: a pause from 07:30 to 07:45 gets begin
                // 08:00. Since 08:00 is after 07:45, the check below then moves its end to 08:00
                // too.
                if (this._myShiftData.Begin > this._myShiftData.GetPauseBegin(i))
                {
                    this._myShiftData.SetPauseBegin(i, this._myShiftData.Begin);
                    corrected = true;
                }
                // A pause that begins after the shift end is moved to the shift begin, not to the
                // end. So 17:00 in an 08:00 to 16:00 shift becomes 08:00.
                if (this._myShiftData.GetPauseBegin(i) > this._myShiftData.End)
                {
                    this._myShiftData.SetPauseBegin(i, this._myShiftData.Begin);
                    corrected = true;
                }

                if (this._myShiftData.GetPauseBegin(i) > this._myShiftData.GetPauseEnd(i))
                {
                    this._myShiftData.SetPauseEnd(i, this._myShiftData.GetPauseBegin(i));
                    corrected = true;
                }
                if (this._myShiftData.End < this._myShiftData.GetPauseEnd(i))
                {
                    this._myShiftData.SetPauseEnd(i, this._myShiftData.End);
                    corrected = true;
                }

                // Only the next pause is compared, so corrections carry forward one slot per
                // iteration. Example: pause 1 ends at 12:30 and pause 2 runs from 12:15 to 12:20.
                // Pause 2's begin moves to 12:30, and because that is after 12:20, its end moves
                // to 12:30 as well.
                if (i < this._myShiftData.PauseCount - 1)
                {
                    // start overlaps previous pause
                    if (this._myShiftData.GetPauseBegin(i + 1) < this._myShiftData.GetPauseEnd(i))
                    {
                        this._myShiftData.SetPauseBegin(i + 1, this._myShiftData.GetPauseEnd(i));
                        if (this._myShiftData.GetPauseBegin(i + 1) > this._myShiftData.GetPauseEnd(i + 1))
                        {
                            this._myShiftData.SetPauseEnd(i + 1, this._myShiftData.GetPauseBegin(i + 1));
                        }
                        corrected = true;
                    }
                }
            }

            // The returned object is _myShiftData itself, already holding the corrected times.
            return (corrected == true) ? this._myShiftData : null;
        }

        #region IDataErrorInfo Members

        public string ShiftName { get; set; }

        public string Error
        {
            get { throw new NotImplementedException(); }
        }
        public string this[string propertyName]
        {
            get 
            {
                // Only TargetValue is validated here.
                if (propertyName == "TargetValue")
                {
                    string error = this.ValidateTargetValue();

                    if (error == null)
                    {
                        // A valid target entered in TargetValue mode immediately recalculates the
                        // cycle time. During UpdateCtrl's write-back this step is skipped, so it
                        // does not start another update.
                        if (this._updateCtrl == false)
                        {
                            if (this._mode == ShiftPlanMode.TargetValue)
                            {
                                this.UpdateData(this._myShiftData);
                                this.UpdateCtrl(this._myShiftData);
                            }
                        }
                    }
                    
                    return error;
                }
                throw new NotImplementedException();
            }
        }

        #endregion

        #endregion
    }
}
