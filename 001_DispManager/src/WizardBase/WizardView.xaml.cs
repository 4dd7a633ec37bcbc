using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace DispManager.WizardBase {
	/// <summary>
	/// Interaktionslogik für WizardView.xaml
	/// </summary>
	public partial class WizardView : System.Windows.Controls.UserControl {
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the WizardView class.
		/// </summary>
		public WizardView() {
			// Loads the XAML; the view has no content of its own yet.
			InitializeComponent();
		}
		#endregion

		#region Public properties
		#endregion

		#region Public methods

		#endregion
	}
}
