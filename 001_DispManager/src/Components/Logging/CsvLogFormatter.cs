/*
 * Turns log content into a single delimited line: the timestamp, then the content fields, all
 * joined by one separator. Setting Separator also sets the base class's date/time separator, so
 * the date and the time come out as two separate columns rather than one.
 */
using System;
using System.Linq;
using System.Text;

namespace DispManager.Components.Logging {
    public class CsvLogFormatter : BaseLogFormatter {
        private string _separator;

        public CsvLogFormatter()
            : base() {
            Separator=";";
        }
        public string Separator {
            get {
                return _separator;
            }
            set {
                if (value==null)
                    throw new ArgumentNullException();
                _separator=value;
                // Keeps the date and time as separate fields. With ";" a line reads
                // date;time;content.
                TimeStampSeparator=_separator;
            }
        }
        public override string Format(string content) {
            if (content==null)
                throw new ArgumentNullException();

            StringBuilder line=new StringBuilder();

            line.Append(GetTimeStamp());
            line.Append(this.Separator);
            line.Append(content);
            return line.ToString();
        }
        /// <summary>
        /// Null elements become empty fields, and separators go only between elements. For example,
        /// {"a", null, "b"} gives date;time;a;;b. An empty array leaves a trailing separator after
        /// the time.
        /// </summary>
        public override string Format(string[] content) {
            if (content==null)
                throw new ArgumentNullException();

            StringBuilder line=new StringBuilder();

            line.Append(GetTimeStamp());
            line.Append(_separator);

            for (int i=0; i<content.Length; i++) {
                string part=content[i]!=null ? content[i] : "";

                line.Append(part);
                if (i!=content.Length-1)
                    line.Append(Separator);
            }
            return line.ToString();
        }
    }
}
