using System;
using DispManager.Components.Storage;
using System.IO;

namespace DispManager.Components.OnlineTextTimer {
	/// <summary>
	/// Class for items that define a time- and date dependend text presentation.
	/// </summary>
	[Serializable]
	public class TextTimerItem {
		/// <summary>
		/// Path of text file.
		/// </summary>
		public string TextFile { get; private set; }

		/// <summary>
		/// Text file name without file path.
		/// </summary>
		public string TextFileName { get; private set;}
		/// <summary>
		/// Presentation time.
		/// </summary>
		public DateTime Time { get; private set; }
		/// <summary>
		/// Presentation date.
		/// </summary>
		public DateTime Date { get; private set; }
		/// <summary>
		/// Display id.
		/// </summary>
		public DisplayInfo DispInfo { get; private set; }
		/// <summary>
		/// Day of week.
		/// </summary>
		public System.DayOfWeek DayOfWeek { get; private set; }
		/// <summary>
		/// Date dependency.
		/// </summary>
		public DateOpt DateOption { get; private set; }

		/// <summary>
		/// Date time of last timer action for this text. Needed to avoid multiple action in one minute
		/// and when timer option "on request" is changed to timer option. By default time 0:00:00
		/// and date 12/24/1972.
		/// </summary>
		public DateTime LastTimerAction {
			get { return _lastTimerAction; }
			set { _lastTimerAction = value; }
		}
		/// <summary>
		/// The 1972 default lies far in the past, so the first timer check never counts as already
		/// acted on in this minute.
		/// </summary>
		private DateTime _lastTimerAction = new DateTime(1972, 12, 24, 0, 0, 0);

		/// <summary>
		/// Initializes a new instance of the TextTimerItem class.
		/// </summary>
		/// <param name="textFile">Text file.</param>
		/// <param name="time">Presentation time.</param>
		/// <param name="date">Presentation date.</param>
		/// <param name="dispInfo">Display id.</param>
		/// <param name="dateOption">Date dependency.</param>
		/// <param name="dayOfWeek">Day of week.</param>
		/// <exception cref="ArgumentNullException">
		/// textFile == null or
		/// dispInfo == null.
		/// </exception>
		public TextTimerItem(string textFile, DateTime time, DateTime date, DisplayInfo dispInfo, 
				DateOpt dateOption, DayOfWeek dayOfWeek) {
			if(textFile == null) {
				throw new ArgumentNullException("textFile");
			}
			if(dispInfo == null) {
				throw new ArgumentNullException("dispInfo");
			}
			TextFile = textFile;
			// Only the name without folder and extension is stored, e.g. "C:\\t\\news.txt" gives
			// "news".
			TextFileName = Path.GetFileNameWithoutExtension(textFile);
			Time = time;
			Date = date;
			DispInfo = dispInfo;
			DateOption = dateOption;
			DayOfWeek = dayOfWeek;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="item"></param>
		/// <exception cref="ArgumentNullException">
		/// item == null
		/// </exception>
		public TextTimerItem(TextTimerItem item) {
			// The copy shares the same DispInfo instance. LastTimerAction is not copied, so the
			// copy starts again from the default date.
			if(item == null) {
				throw new ArgumentNullException("item");
			}
			TextFile = item.TextFile;
			TextFileName = item.TextFileName;
			Time = item.Time;
			Date = item.Date;
			DispInfo = item.DispInfo;
			DateOption = item.DateOption;
			DayOfWeek = item.DayOfWeek;
		}
	}
}
