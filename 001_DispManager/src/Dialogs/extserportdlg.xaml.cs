namespace DispManager.Dialogs
{
	using System.Windows;
	using System.Windows.Input;

	using DispManager.Dialogs.Data;

	/// <summary>
	/// Interaction logic for ExtSerPortDlg.xaml
	/// </summary>
	public partial class ExtSerPortDlg : Window
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether [enable cancel BTN].
		/// </summary>
		/// <value>
		/// <c>true</c> if [enable cancel BTN]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableCancelBtn
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public ExtSerPortData Data { get; private set; }

		#endregion

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtSerPortDlg"/> class.
		/// </summary>
		public ExtSerPortDlg()
		{
			this.InitializeComponent();

			// Made after InitializeComponent and set as DataContext, so the XAML binds to the same
			// instance that callers read through Data after ShowDialog.
			this.Data = new ExtSerPortData();
			this.DataContext = this.Data;
		}

		#endregion

		#region Behavior

		// handles 'Window.Loaded' event
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// OK is never blocked here, unlike the dialogs that check for input errors.
		/// </summary>
		private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// close window as OK button has been clicked
			this.DialogResult = true;
		}

		private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult to false closes the dialog, and ShowDialog returns false.
			this.DialogResult = false;
		}

		#endregion
	}
}
