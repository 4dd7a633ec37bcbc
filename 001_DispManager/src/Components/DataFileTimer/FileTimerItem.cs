/*
 * Holds the settings and run state of one scheduled file job, marked [Serializable] so the runtime
 * formatters can persist it.
 */
using System;

namespace DispManager.Components.DataFileTimer
{
    [Serializable]
    public class FileTimerItem
    {
        public string TargetID { get; set; }
        public string FilePath { get; set; }
        public string Description { get; set; }
        public TimeSpan Period { get; set; }
        public bool Enabled { get; set; }
        public DateTime LastCheck { get; set; }
        public bool InProcess { get; set; }
        public int ErrCount { get; set; }

        public FileTimerItem()
        {
            this.TargetID = "";
            this.FilePath = "";
            this.Description = "";
            // A new item checks every minute, starts disabled with no errors, and has a LastCheck
            // fixed well in the past.
            this.Period = TimeSpan.FromMinutes(1.0);
            this.Enabled = false;
            this.InProcess = false;
            this.ErrCount = 0;
            this.LastCheck = new DateTime(1972,12,24,0,0,0);
        }
    }
}
