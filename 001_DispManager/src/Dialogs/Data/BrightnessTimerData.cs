using System;

namespace DispManager.Dialogs.Data
{
    /// <summary>
    /// Dialog data of the brightness timer: index 1 is the lighted, index 2 the dimmed setting.
    /// </summary>
    public class BrightnessTimerData : DlgDataBase
    {
        private bool _enabled;
        private int _brightness1;
        private int _brightness2;
        private DateTime _time1;
        private DateTime _time2;

        public bool Enabled { get { return _enabled; } set { SetProperty(ref _enabled, value, "Enabled"); } }
        public int Brightness1 { get { return _brightness1; } set { SetProperty(ref _brightness1, value, "Brightness1"); } }
        public int Brightness2 { get { return _brightness2; } set { SetProperty(ref _brightness2, value, "Brightness2"); } }
        public DateTime Time1 { get { return _time1; } set { SetProperty(ref _time1, value, "Time1"); } }
        public DateTime Time2 { get { return _time2; } set { SetProperty(ref _time2, value, "Time2"); } }

        // range of the brightness sliders
        public int MinBrightness { get; set; }
        public int MaxBrightness { get; set; }
    }
}
