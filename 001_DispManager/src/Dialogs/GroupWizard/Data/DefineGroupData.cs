/*
 * Holds the values the define-group wizard step edits: the group name, line count, chars per line
 * and two colour flags, plus two flags for whether the dimension and the colour can be set. Each
 * setter stores its value through SetProperty with the property's own name.
 */
using DispManager.WizardBase;

namespace DispManager.Dialogs.GroupWizard.Data
{
    /// <summary>
    /// Wizard step data for defining a broadcast group (name, dimension and colour).
    /// </summary>
    internal class DefineGroupData : WizardDataBase
    {
        private string _groupName;
        private int _groupLines;
        private int _groupLineChars;
        private bool _colorMulti;
        private bool _colorRed;
        /// <summary>
        /// Both enable flags start true, so until something sets them false they report the
        /// dimension and colour as settable.
        /// </summary>
        private bool _groupDimensionEnabled = true;
        private bool _colorEnabled = true;

        public string GroupName { get { return _groupName; } set { SetProperty(ref _groupName, value, "GroupName"); } }
        public int GroupLines { get { return _groupLines; } set { SetProperty(ref _groupLines, value, "GroupLines"); } }
        public int GroupLineChars { get { return _groupLineChars; } set { SetProperty(ref _groupLineChars, value, "GroupLineChars"); } }
        public bool ColorMulti { get { return _colorMulti; } set { SetProperty(ref _colorMulti, value, "ColorMulti"); } }
        public bool ColorRed { get { return _colorRed; } set { SetProperty(ref _colorRed, value, "ColorRed"); } }
        public bool GroupDimensionEnabled { get { return _groupDimensionEnabled; } set { SetProperty(ref _groupDimensionEnabled, value, "GroupDimensionEnabled"); } }
        public bool ColorEnabled { get { return _colorEnabled; } set { SetProperty(ref _colorEnabled, value, "ColorEnabled"); } }
    }
}
