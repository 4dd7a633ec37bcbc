namespace DispManager.Dialogs
{
	using System.Windows;
	using System.Windows.Input;
	using DispManager.Dialogs.Data;
	using System.Windows.Controls;

	#region UserFontsDlg

	/// <summary>
	/// Dialog zu den Benutzerschriften
	/// </summary>
	public partial class UserFontsDlg : Window
	{
		UserFontsData _data;

		#region Properties return UserFontsData

		/// <summary>
		/// ruft die Schrifteinstellungen ab
		/// </summary>
		public UserFontsData Data
		{
			get { return _data; }
			set
			{
				_data = value;
				// Setting DataContext is what points the TextBox bindings and the browse handlers
				// at this object, so Data must be set before the dialog is shown.
				this.DataContext = _data;
			}
		}

		/// <summary>
		/// das Cancel Menu ist vorhanden
		/// - damit ein unterdrücktes Aktivieren möglich ist
		/// - ein weiteres CancelCommandCanExecute ist wg. der compiler fehlermeldung nicht erforderlich
		/// </summary>
		public bool EnableCancelBtn
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="UserFontsDlg"/> class.
		/// </summary>
		public UserFontsDlg()
		{
			InitializeComponent();
		}

		#endregion

		#region EventHandling

		#region Event handler for OK button commands

		private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult closes the window, and ShowDialog returns this value.
			DialogResult = true;
		}

		#endregion

		#region Event handler for Cancel button commands

		private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = false;
		}

		#endregion

		#endregion

		#region Event handler for Button Click

		private void btnBrowseFont1_Click(object sender, RoutedEventArgs e)
		{
			// Reads DataContext rather than _data, so a DataContext set elsewhere is what gets
			// updated.
			UserFontsData data = this.DataContext as UserFontsData;
			// Initialverzeichnis holen
			string fn = System.IO.Path.GetDirectoryName(data.UserFont1Path);

			string fontPath;
			// If the picker is cancelled, the current path stays unchanged.
			if (GetFontPath(fn, out fontPath ))
			{
				data.UserFont1Path = fontPath;
			}
		}
		private void btnBrowseFont2_Click(object sender, RoutedEventArgs e)
		{
			UserFontsData data = this.DataContext as UserFontsData;
			// Initialverzeichnis holen
			string fn = System.IO.Path.GetDirectoryName(data.UserFont2Path);

			string fontPath;
			if (GetFontPath(fn, out fontPath))
			{
				data.UserFont2Path = fontPath;
			}
		}

		/// <summary>
		/// If initDirectory is null or does not exist, no initial folder is set and the picker uses
		/// its own default.
		/// </summary>
		private bool GetFontPath( string initDirectory, out string fontPath)
		{
			// Voreinstellungen
			fontPath = "";

			// Dateiauswahl
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.Filter = DispManager.Components.Helper.PelmetoFiles.FontFilter;
			dlg.Multiselect = false;

			// Initialverzeichnis setzen
			if (System.IO.Directory.Exists(initDirectory))
				dlg.InitialDirectory = initDirectory;

			// Dateiauswahl durchführen
			if (dlg.ShowDialog() == true)
			{
				// Pfad auslesen
				fontPath = dlg.FileName;
				return true;
			}
			// Cancelling or closing the picker returns false and leaves fontPath empty.
			return false;
		}

		#endregion
	}
	#endregion
}
