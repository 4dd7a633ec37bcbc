/*
 * Supplies the timestamp logic shared by log formatters. Derived classes implement both Format
 * overloads and call GetTimeStamp to prefix each line. Each date or time pattern is tested when it
 * is assigned by formatting the current time with it, so DateTime rejects a bad pattern at the
 * setter rather than at the first log line. The separator between the date and time parts is
 * protected so a derived formatter can tie it to its own field separator.
 */
using System;

namespace DispManager.Components.Logging {
    public abstract class BaseLogFormatter : ILogFormatter {
        private string _datePattern;
        private string _timePattern;
        private string _timeStampSeparator;

        public BaseLogFormatter() {
            DatePattern="dd-MM-yyyy";
            TimePattern="HH:mm:ss";
            TimeStampSeparator=" ";
        }



        public string DatePattern {
            get {
                return _datePattern;
            }
            set {
                if (value==null)
                    throw new ArgumentNullException();

                // A format string that DateTime cannot use makes ToString throw. That exception is
                // wrapped in an ArgumentException, and the previous pattern is kept.
                try {
                    DateTime.Now.ToString(value);
                } catch (Exception e) {
                    throw new ArgumentException("", e);
                }
                _datePattern=value;
            }
        }
        public string TimePattern {
            get {
                return _timePattern;
            }
            set {
                if (value==null)
                    throw new ArgumentNullException();
                try {
                    DateTime.Now.ToString(value);
                } catch (Exception e) {
                    throw new ArgumentException("", e);
                }
                _timePattern=value;
            }
        }
        protected string TimeStampSeparator {
            get {
                return _timeStampSeparator;
            }
            set {
                if (value==null)
                    throw new ArgumentNullException();

                _timeStampSeparator=value;
            }
        }
        /// <summary>
        /// Both parts come from one DateTime.Now read, so the date and the time cannot fall on
        /// different sides of midnight. With the defaults the result is day-month-year, a space,
        /// then hours:minutes:seconds.
        /// </summary>
        protected string GetTimeStamp() {
            DateTime now=DateTime.Now;
            string timestamp=now.ToString(TimePattern);
            return now.ToString(DatePattern)+TimeStampSeparator+timestamp;
        }
        public abstract string Format(string content);
        public abstract string Format(string[] content);
    }
}
