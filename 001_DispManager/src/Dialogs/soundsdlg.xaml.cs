namespace DispManager.Dialogs
{
	using System.Windows;
	using System.Windows.Input;

	using DispManager.Dialogs.Data;

	/// <summary>
	/// Interaction logic for SoundsDlg.xaml
	/// </summary>
	public partial class SoundsDlg : Window
	{
		private SoundsData _data;

		/// <summary>
		/// Initializes a new instance of the <see cref="SoundsDlg"/> class.
		/// </summary>
		public SoundsDlg()
		{
			this.InitializeComponent();

			// Kept in _data and set as DataContext, so Data returns the object the XAML edited.
			_data = new SoundsData();
			this.DataContext = _data;
		}

		/// <summary>
		/// Gets a value indicating whether [enable cancel BTN].
		/// </summary>
		/// <value>
		///   <c>true</c> if [enable cancel BTN]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableCancelBtn
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public SoundsData Data
		{
			get
			{
				return _data;
			}
		}

		#region Window Behavior

		//---------------------------------------------------------------------
		// Window Behavior
		//---------------------------------------------------------------------

		// handles 'OkCommand.Executed' event
		private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// close window as OK button has been clicked
			this.DialogResult = true;
		}

		// handles 'CancelCommand.Executed' event
		private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult closes the window. This only works when the window was opened
			// with ShowDialog.
			this.DialogResult = false;
		}

		// handles 'OkCommand.CanExecute' event
		private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// OK is never blocked, so the dialog has no invalid state that stops it closing with
			// true.
			e.CanExecute = true;
		}

		// handles 'CancelCommand.CanExecute' event
		private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		#endregion
    }
}
