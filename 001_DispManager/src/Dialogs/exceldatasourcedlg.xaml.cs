namespace DispManager.Dialogs
{
	using System.Windows;
	using System.Windows.Input;

	using DispManager.Dialogs.Data;

	/// <summary>
	/// Interaction logic for ExcelDataSourceDlg.xaml
	/// </summary>
	public partial class ExcelDataSourceDlg : Window
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExcelDataSourceDlg"/> class.
		/// </summary>
		public ExcelDataSourceDlg()
		{
			this.InitializeComponent();

			// The data object is made after InitializeComponent and set as DataContext, so the
			// XAML binds to the same instance that callers read through Data.
			this.Data = new ExcelDataSourceData();
			this.DataContext = this.Data;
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
		public ExcelDataSourceData Data { get; private set; }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Data is requested only once the window has loaded, not in the constructor.
			this.Data.RequestDataAsync();
		}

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
			// Setting DialogResult closes the dialog and makes ShowDialog return false.
			this.DialogResult = false;
		}
	}
}
