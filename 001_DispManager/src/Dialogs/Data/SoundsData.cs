/*
 * Edits sound settings for the cycle events end, start, stop and warning: an enabled flag and a
 * signal number for each, plus the warning time. The SoundSettings property converts between these
 * separate bindable properties and a single SoundSettings object. Every property setter raises a
 * change notification, even when the value is the same.
 */
using System;
using System.ComponentModel;
using DispManager.Components.XC.Data;

namespace DispManager.Dialogs.Data
{
    public class SoundsData : DlgDataBase, IDataErrorInfo
    {
        #region Construction

        public SoundsData() { }

        /// <summary>
        /// The getter builds a new SoundSettings on each read, so changing the returned object does
        /// not change this instance. The setter copies every field from the given object, which
        /// must not be null.
        /// </summary>
        public SoundSettings SoundSettings 
        { 
            get 
            {
                return new SoundSettings() 
                { 
                    CycleEndEnabled = this.CycleEndEnabled,
                    CycleStartEnabled = this.CycleStartEnabled,
                    CycleStopEnabled = this.CycleStopEnabled,
                    CycleWarningEnabled = this.CycleWarningEnabled,
                    SigNbCycleEnd = this.SigNbEnd,
                    SigNbCycleStart = this.SigNbStart,
                    SigNbCycleStop = this.SigNbStop,
                    SigNbCycleWarning = this.SigNbWarning,
                    CycleWarningTimeMinute = this.CycleWarningTime
                }; 
            }
            set
            {
                this.CycleEndEnabled = value.CycleEndEnabled;
                this.CycleStartEnabled = value.CycleStartEnabled;
                this.CycleStopEnabled = value.CycleStopEnabled;
                this.CycleWarningEnabled = value.CycleWarningEnabled;
                // The SigNb properties map to the SigNbCycle fields of the same event.
                this.SigNbEnd = value.SigNbCycleEnd;
                this.SigNbStart = value.SigNbCycleStart;
                this.SigNbStop = value.SigNbCycleStop;
                this.SigNbWarning = value.SigNbCycleWarning;
                this.CycleWarningTime = value.CycleWarningTimeMinute;
            }
        }
        #endregion

        #region Fields
        bool _cycleEndEnabled;
        bool _cycleWarningEnabled;
        bool _cycleStopEnabled;
        bool _cycleStartEnabled;
        int _sigNbEnd;
        int _sigNbWarning;
        int _sigNbStop;
        int _sigNbStart;
        /// <summary>
        /// Starts at 1 until settings are assigned; it maps to CycleWarningTimeMinute.
        /// </summary>
        int _cycleWarningTime = 1;
        #endregion

        #region Properties

        public bool CycleEndEnabled
        {
            get { return _cycleEndEnabled; }
            set 
            { 
                _cycleEndEnabled = value;
                RaisePropertyChanged("CycleEndEnabled");;
            }
        }

        public bool CycleWarningEnabled
        {
            get { return _cycleWarningEnabled; }
            set 
            { 
                _cycleWarningEnabled = value;
                RaisePropertyChanged("CycleWarningEnabled");
            }
        }

        public bool CycleStopEnabled
        {
            get { return _cycleStopEnabled; }
            set 
            { 
                _cycleStopEnabled = value;
                RaisePropertyChanged("CycleStopEnabled");
            }
        }

        public bool CycleStartEnabled
        {
            get { return _cycleStartEnabled; }
            set 
            { 
                _cycleStartEnabled = value;
                RaisePropertyChanged("CycleStartEnabled");
            }
        }

        public int SigNbEnd
        {
            get { return _sigNbEnd; }
            set 
            { 
                _sigNbEnd = value;
                RaisePropertyChanged("SigNbEnd");
            }
        }

        public int SigNbWarning
        {
            get { return _sigNbWarning; }
            set 
            { 
                _sigNbWarning = value;
                RaisePropertyChanged("SigNbWarning");
            }
        }

        public int SigNbStop
        {
            get { return _sigNbStop; }
            set 
            { 
                _sigNbStop = value;
                RaisePropertyChanged("SigNbStop");
            }
        }

        public int SigNbStart
        {
            get { return _sigNbStart; }
            set 
            { 
                _sigNbStart = value;
                RaisePropertyChanged("SigNbStart");
            }
        }

        public int CycleWarningTime
        {
            get { return _cycleWarningTime; }
            set 
            { 
                _cycleWarningTime = value;
                RaisePropertyChanged("CycleWarningTime");
            }
        }

        # endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // Reading either IDataErrorInfo member throws NotSupportedException, so this class
            // supplies no validation messages.
            get { throw new NotSupportedException(); }
        }

        public string this[string propertyName]
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
