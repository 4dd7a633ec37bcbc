namespace DispManager.Dialogs
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using DispManager.Components.ShiftPlanning;
	using DispManager.Dialogs.Data.ShiftPlanning;

	/// <summary>
	/// Interaction logic for ShiftPlanDlg.xaml
	/// </summary>
	public partial class ShiftPlanDlg : Window
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether [enable cancel BTN].
		/// </summary>
		/// <value>
		///   <c>true</c> if [enable cancel BTN]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableCancelBtn
		{
			get { return true; }
		}

		#endregion

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ShiftPlanDlg"/> class.
		/// </summary>
		public ShiftPlanDlg()
		{
			this.InitializeComponent();
			// No field keeps this view model. Mode, SetShiftData and GetShiftData cast DataContext
			// back to ShiftPlanVM, so replacing DataContext with another type makes them throw
			// InvalidCastException.
			this.DataContext = new ShiftPlanVM();
		}

		#endregion

		#region Behavior

		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		/// <value>
		/// The mode.
		/// </value>
		public ShiftPlanMode Mode
		{
			get
			{
				return ((ShiftPlanVM)this.DataContext).Mode;
			}

			set
			{
				((ShiftPlanVM)this.DataContext).Mode = value;
			}
		}

		/// <summary>
		/// Sets the shift data.
		/// </summary>
		/// <param name="day">The day.</param>
		/// <param name="data">The data.</param>
		public void SetShiftData(DayOfWeek day, ShiftData[] data)
		{
			// A null array is rejected here, before it reaches the view model.
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			((ShiftPlanVM)this.DataContext).SetShiftData(day, data);
		}

		/// <summary>
		/// Gets the shift data.
		/// </summary>
		/// <param name="day">The day.</param>
		/// <returns>Returns an array of ShiftData</returns>
		public ShiftData[] GetShiftData(DayOfWeek day)
		{
			return ((ShiftPlanVM)this.DataContext).GetShiftData(day);
		}

		private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			ShiftPlanVM vm = (ShiftPlanVM)this.DataContext;
			// WPF re-evaluates this as the user works, so OK stays disabled while the view model
			// reports input errors.
			e.CanExecute = !vm.HasInputErrors;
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
			// Cancel stays available even with input errors, so an invalid plan can still be
			// abandoned.
			this.DialogResult = false;
		}

		#endregion
	}
}
