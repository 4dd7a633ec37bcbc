/*
 * Holds serializable settings for four cycle events (end, warning, stop, start). For each event it
 * keeps an enabled flag and a SigNb number, plus one CycleWarningTimeMinute value.
 */
namespace DispManager.Components.XC.Data
{
    using System;

    [Serializable()]
    public class SoundSettings
    {
        #region Construction & Destruction

        /// <summary>
        /// Defaults: end and warning are enabled, stop and start are disabled. SigNb values run 1
        /// to 4 in the order end, warning, stop, start, and the warning time is 10.
        /// </summary>
        public SoundSettings()
        {
            this.CycleEndEnabled = true;
            this.CycleWarningEnabled = true;
            this.CycleStopEnabled = false;
            this.CycleStartEnabled = false;

            this.SigNbCycleEnd = 1;
            this.SigNbCycleWarning = 2;
            this.SigNbCycleStop = 3;
            this.SigNbCycleStart = 4;

            this.CycleWarningTimeMinute = 10;
        }

        #endregion

        #region Properties

        public bool CycleEndEnabled { get; set; }

        public bool CycleWarningEnabled { get; set; }

        public bool CycleStopEnabled { get; set; }

        public bool CycleStartEnabled { get; set; }

        public int SigNbCycleEnd { get; set; }

        public int SigNbCycleWarning { get; set; }

        public int SigNbCycleStop { get; set; }

        public int SigNbCycleStart { get; set; }

        public int CycleWarningTimeMinute { get; set; }

        #endregion
    }
}
