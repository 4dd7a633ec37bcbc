/*
 * Holds the state the text timer dialog binds to. Each scalar is a backing field behind a property
 * whose setter passes the field, the new value and the property's name to SetProperty. The two
 * collections are created once and only their content changes. A new instance starts with the
 * daily option set and every other option false.
 */
using System;
using System.Collections.ObjectModel;

namespace DispManager.Dialogs.Data {
	/// <summary>
	/// Dialog data of the online text timer: the entry being edited and the list of timer items.
	/// </summary>
	class TextTimerData : DlgDataBase {
		private DateTime _selectedTime;
		private DateTime _selectedDate;
		private string _textFile;
		/// <summary>
		/// No setter here clears another option, so any exclusivity among Daily, Date and the
		/// weekdays is left to whatever sets them.
		/// </summary>
		private bool _dateOptDaily, _dateOptDate;
		private bool _dateOptMonday, _dateOptTuesday, _dateOptWednesday, _dateOptThursday;
		private bool _dateOptFriday, _dateOptSaturday, _dateOptSunday;

		public TextTimerData() {
			// Private setters keep these as the same instances for the object's lifetime, so bound
			// lists stay attached and callers change only the contents.
			Displays = new ObservableCollection<TextTimerDisp>();
			TimerItems = new ObservableCollection<TextTimerDlgItem>();
			// The field is set directly rather than through DateOptDaily, since nothing can have
			// subscribed to PropertyChanged during construction.
			_dateOptDaily = true;
		}

		/// <summary>
		/// Displays to choose from.
		/// </summary>
		public ObservableCollection<TextTimerDisp> Displays { get; private set; }

		/// <summary>
		/// Timer items of all displays.
		/// </summary>
		public ObservableCollection<TextTimerDlgItem> TimerItems { get; private set; }

		/// <summary>
		/// Until set, SelectedTime and SelectedDate hold default(DateTime), DateTime.MinValue, and
		/// TextFile is null.
		/// </summary>
		public DateTime SelectedTime { get { return _selectedTime; } set { SetProperty(ref _selectedTime, value, "SelectedTime"); } }
		public DateTime SelectedDate { get { return _selectedDate; } set { SetProperty(ref _selectedDate, value, "SelectedDate"); } }
		public string TextFile { get { return _textFile; } set { SetProperty(ref _textFile, value, "TextFile"); } }

		/// <summary>
		/// Each string passed to SetProperty equals its property's name, because bindings match
		/// change notices by that name.
		/// </summary>
		public bool DateOptDaily { get { return _dateOptDaily; } set { SetProperty(ref _dateOptDaily, value, "DateOptDaily"); } }
		public bool DateOptDate { get { return _dateOptDate; } set { SetProperty(ref _dateOptDate, value, "DateOptDate"); } }
		public bool DateOptMonday { get { return _dateOptMonday; } set { SetProperty(ref _dateOptMonday, value, "DateOptMonday"); } }
		public bool DateOptTuesday { get { return _dateOptTuesday; } set { SetProperty(ref _dateOptTuesday, value, "DateOptTuesday"); } }
		public bool DateOptWednesday { get { return _dateOptWednesday; } set { SetProperty(ref _dateOptWednesday, value, "DateOptWednesday"); } }
		public bool DateOptThursday { get { return _dateOptThursday; } set { SetProperty(ref _dateOptThursday, value, "DateOptThursday"); } }
		public bool DateOptFriday { get { return _dateOptFriday; } set { SetProperty(ref _dateOptFriday, value, "DateOptFriday"); } }
		public bool DateOptSaturday { get { return _dateOptSaturday; } set { SetProperty(ref _dateOptSaturday, value, "DateOptSaturday"); } }
		public bool DateOptSunday { get { return _dateOptSunday; } set { SetProperty(ref _dateOptSunday, value, "DateOptSunday"); } }
	}
}
