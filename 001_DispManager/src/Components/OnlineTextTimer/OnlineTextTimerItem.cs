/*
 * Holds a text-timer entry whose text comes from a file. It keeps both the given file path and
 * that path's bare name without directory or extension. For example, "news/today.txt" gives
 * "today". Both are set only by the constructors, and the copy constructor copies them from
 * another item.
 */
using System;
using System.Xml.Serialization;
using DispManager.Components.Storage;
using System.IO;

namespace DispManager.Components.OnlineTextTimer {
    [Serializable]
    public class OnlineTextTimerItem : TextTimerItem {
        public string TextFile {get;private set;}
        public string TextFileName { get; private set; }
        public OnlineTextTimerItem(string textFile, DateTime time, DateTime date, DisplayInfo dispInfo, DateOpt dateOption, DayOfWeek dayOfWeek)
            : base(textFile, time, date, dispInfo, dateOption,dayOfWeek) {
                if (textFile==null)
                    throw new ArgumentNullException("textFile");
                TextFile=textFile;
                // Path.GetFileNameWithoutExtension drops both the directory and the last
                // extension.
                TextFileName=Path.GetFileNameWithoutExtension(textFile);
        }
        public OnlineTextTimerItem(OnlineTextTimerItem item):base(item) {
            if (item==null)
                throw new ArgumentNullException("item");
            TextFile=item.TextFile;
            TextFileName=item.TextFileName;
        }
    }
}
