/*
 * Holds the display-definition values for the wizard: a name, a line count, characters per line,
 * two colour options and two enabled flags. Each setter returns early when the value is unchanged;
 * otherwise it stores the value and raises a change notification through WizardDataBase, so bound
 * controls refresh only on real changes.
 */
using DispManager.WizardBase;

namespace DispManager.DisplayWizard.Data
{
    internal class DefineDispData : WizardDataBase
    {
        private string _displayName;
        private int _displayLines;
        private int _dispLineChars;
        private bool _colorMulti;
        private bool _colorRed;
        private bool _dispDimensionEnabled;
        private bool _colorEnabled;

        /// <summary>
        /// Both enabled flags start true; the other fields keep their defaults of null, 0 and
        /// false.
        /// </summary>
        public DefineDispData()
        {
            DispDimensionEnabled = true;
            ColorEnabled = true;
        }
        #region public properties
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                // String equality compares text, so assigning null over null or the same text
                // raises no event.
                if (value == _displayName) return;
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// The setter does no range check, so zero or negative line counts are stored as given.
        /// </summary>
        public int DisplayLines
        {
            get { return _displayLines; }
            set
            {
                if (value == _displayLines) return;
                _displayLines = value;
                RaisePropertyChanged("DisplayLines");
            }
        }

        public int DispLineChars
        {
            get { return _dispLineChars; }
            set
            {
                if (value == _dispLineChars) return;
                _dispLineChars = value;
                RaisePropertyChanged("DispLineChars");
            }
        }

        public bool ColorMulti
        {
            get { return _colorMulti; }
            set
            {
                if (value == _colorMulti) return;
                _colorMulti = value;
                RaisePropertyChanged("ColorMulti");

            }
        }

        public bool ColorRed
        {
            get { return _colorRed; }
            set
            {
                if (value == _colorRed) return;
                _colorRed = value;
                RaisePropertyChanged("ColorRed");

            }
        }
        /// <summary>
        /// The constructor assigns true here, and that raises a change event because the field
        /// starts false.
        /// </summary>
        public bool DispDimensionEnabled
        {
            get
            {
                return _dispDimensionEnabled;
            }
            set
            {
                if (value == _dispDimensionEnabled) return;
                _dispDimensionEnabled = value;
                RaisePropertyChanged("DispDimensionEnabled");
            }
        }
        public bool ColorEnabled
        {
            get
            {
                return _colorEnabled;
            }
            set
            {
                if (value == _colorEnabled) return;
                _colorEnabled = value;
                RaisePropertyChanged("ColorEnabled");
            }
        }
        #endregion
    }
}
