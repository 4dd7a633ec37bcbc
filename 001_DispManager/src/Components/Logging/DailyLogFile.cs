/*
 * Rotates the log to a new file for each calendar day. The file name is the current day formatted
 * with DatePattern, plus the base class's suffix and extension, placed in FilePath. The base log
 * thread calls CheckCreateNewLog before every write attempt. When the date has changed, it
 * switches the day and opens the new file. If that fails, it restores the old day so the next
 * attempt tries the rotation again.
 */
using System;

namespace DispManager.Components.Logging {
    public class DailyLogFile : LogFile {
        private string _datePattern;
        /// <summary>
        /// Starts at construction time. If logging starts on a later day, Start still opens this
        /// day's file, and the first write attempt then switches to the current day.
        /// </summary>
        private DateTime _currentDay=DateTime.Now;

        public DailyLogFile()
            : base() {
            DatePattern="yyyy-MM-dd";
        }
        public string DatePattern {
            get {
                return _datePattern;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value==null)
                    throw new ArgumentNullException();
                // The pattern is tested by formatting the current time with it. The setter is
                // refused while the thread runs because the pattern decides the name of the file
                // in use.
                try {
                    DateTime.Now.ToString(value);
                } catch (Exception e) {
                    throw new ArgumentException("", e);
                }
                _datePattern=value;
            }
        }
        protected override bool CheckCreateNewLog(out string err) {
            err="";
            DateTime now=DateTime.Now;
            DateTime oldCurrentDay=_currentDay;
                
            // Compares only the calendar date, so any change of day, month or year triggers a new
            // file, whatever the time of day.
            if (now.Day!=_currentDay.Day||now.Month!=_currentDay.Month||now.Year!=_currentDay.Year) {
                try {
                    _currentDay=now;
                    InitLogFile();
                    return true;
                } catch (Exception e) {
                    // Rolling back means the failed switch is detected and retried on the next
                    // write attempt. The caller counts the false result as a write error.
                    _currentDay=oldCurrentDay;
                    err=e.Message;
                    return false;
                }
            }

            return true;
        }
        protected override void InitLogFile() {
            // With the default pattern "yyyy-MM-dd" and no suffix, the name is the formatted day
            // followed by ".log", combined with FilePath.
            string fileName=GetFileName(_currentDay);
            string fullPath=System.IO.Path.Combine(FilePath, fileName);
            InitLogFile(fullPath);
        }
        private string GetFileName(DateTime date) {
            return GetFileName(date.ToString(DatePattern));
        }
    }
}
