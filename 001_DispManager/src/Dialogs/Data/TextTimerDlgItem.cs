using System;
using System.Text;
using DispManager.Components.OnlineTextTimer;
using System.Threading;
using System.Resources;

namespace DispManager.Dialogs.Data {
	/// <summary>
	/// Class for items in a timer data queue.
	/// </summary>
	class TextTimerDlgItem : TextTimerItem {
		/// <summary>
		/// Initializes a new instance of the TextTimerDlgItem class.
		/// </summary>
		/// <param name="item">Base item.</param>
		/// <param name="imgPath">Image path or empty if no image exists.</param>
		/// <exception cref="ArgumentNullException"></exception>
		public TextTimerDlgItem(TextTimerItem item, string imgPath) : base(item) {
			// The base copy constructor has already thrown on a null item, so this check is never
			// reached.
			if(item == null) {
				throw new ArgumentNullException("item");
			}

			_imgPath = imgPath;
		}

		/// <summary>
		/// Display ID Name.
		/// </summary>
		public string DisplayName { get { return DispInfo.Name; } }

		/// <summary>
		/// Date Option as String.
		/// </summary>
		public string DateOptionName {
			get {
				// Only the field matching DateOption is meaningful; the others are ignored for
				// display.
				switch(DateOption) {
					case DateOpt.Daily:
						return _res.GetString("_dailyRadioBtn.Content");
					case DateOpt.Date:
						return FormatDate(Date);
					case DateOpt.DayOfWeek:
						// The weekday name follows the culture of the thread reading the property.
						return Thread.CurrentThread.CurrentCulture.DateTimeFormat.GetDayName(DayOfWeek);
					default:
						// A DateOpt value not handled here makes the getter throw.
						throw new NotImplementedException("DateOption");
				}
			}
		}

		/// <summary>
		/// Formatted Time of text selection.
		/// </summary>
		public string TimeString { get { return FormatTime(Time); } }

		/// <summary>
		/// Image path or empty if no image exists.
		/// </summary>
		public string ImagePath { get { return _imgPath; } }

		/// <summary>
		/// Image path.
		/// </summary>
		private string _imgPath;

		/// <summary>
		/// Convert DateTime into an under local sys. used date format.
		/// </summary>
		private string FormatDate(DateTime date) {
			// A fixed day.month.year pattern, so the date reads the same in every culture, e.g.
			// 24.12.1972.
			string formated = date.ToString("dd.MM.yyyy");
			return formated;
		}

		/// <summary>
		/// Convert DateTime into an under local sys. used time format.
		/// </summary>
		private string FormatTime(DateTime time) {
			// "T" is the long time pattern of the current culture, e.g. 14:05:00.
			string formated = time.ToString("T");
			return formated;
		}

		/// <summary>
		/// Resource manager.
		/// </summary>
		static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.TextTimerDlgRes", typeof(App).Assembly);
	}
}
