namespace DispManager.Dialogs
{
	using System.Windows;
	using System.Windows.Input;

	using DispManager.Dialogs.Data;

	/// <summary>
	/// Interaction logic for WcfServicePropertiesDlg.xaml
	/// </summary>
	public partial class WcfServicePropertiesDlg : Window
	{
		private WcfServicePropertiesData _myData;

		/// <summary>
		/// Initializes a new instance of the <see cref="WcfServicePropertiesDlg"/> class.
		/// </summary>
		public WcfServicePropertiesDlg()
		{
			this.InitializeComponent();

			_myData = new WcfServicePropertiesData();
			// HostName and Port read and write this instance directly, and the XAML binds to it as
			// well.
			this.DataContext = _myData;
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
		/// Gets or sets the name of the host.
		/// </summary>
		/// <value>
		/// The name of the host.
		/// </value>
		public string HostName
		{
			get
			{
				return _myData.HostName;
			}

			set
			{
				_myData.HostName = value;
			}
		}

		/// <summary>
		/// Gets or sets the port.
		/// </summary>
		/// <value>
		/// The port.
		/// </value>
		public int Port
		{
			get
			{
				// int.Parse throws FormatException for non-numeric text, OverflowException outside
				// the int range and ArgumentNullException for null. Read Port only when HostPort
				// holds a whole number.
				return int.Parse(_myData.HostPort);
			}

			set
			{
				// The port is stored as text for the bound edit field. For example, 8080 becomes
				// "8080" and parses back to 8080.
				_myData.HostPort = value.ToString();
			}
		}

		#region Window Behavior

		//---------------------------------------------------------------------
		// Window Behavior
		//---------------------------------------------------------------------

		// handles 'OkCommand.CanExecute' event
		private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// OK-Button should be only enabled if there is no edit field error
			e.CanExecute = !_myData.HasInputError;
		}

		// handles 'OkCommand.Executed' event
		private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// the dialog should close itself after clicking on OK
			this.DialogResult = true;
		}

		// handles 'CancelCommand.CanExecute' event
		private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Cancel is always available, so invalid input never keeps the user in the dialog.
			e.CanExecute = true;
		}

		// handles 'CancelCommand.Executed' event
		private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		#endregion
	}
}
