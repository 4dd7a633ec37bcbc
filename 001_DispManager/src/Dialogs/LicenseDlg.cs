/*
 * Opens an XPS document from the program's execution folder, named by LicensesFileName, and shows
 * it read-only, with OK closing the dialog and Cancel kept disabled.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Automation.Peers;

using DispManager.Components.Helper;

namespace DispManager.Dialogs
{
	/// <summary>
	/// Interaction logic for LicenseDlg.xaml
	/// </summary>
	public partial class LicenseDlg : Window
	{
		public bool EnableCancelBtn
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Read only in Window_Loaded, so it must be set before the window loads.
		/// </summary>
		public string LicensesFileName 
		{
			get;
			set;
		}

		public LicenseDlg()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				string fileName = MyAssemblyInfo.ExecutionPath() + "\\" + LicensesFileName;
				XpsDocument xpsDoc = new XpsDocument(fileName, FileAccess.Read);

				this.documentViewer.Document = xpsDoc.GetFixedDocumentSequence();	
			}
			catch (Exception ex)
			{
				// If opening fails, only the exception message is shown, and the viewer stays
				// empty.
				string errmsg = ex.Message;
				MessageBox.Show(errmsg, App.Resx.GetString("appName"), MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}

		#region OK-Command
		private void HandleOkCommandCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void HandleOkCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult closes a dialog opened with ShowDialog and returns true to the
			// caller.
			base.DialogResult = true;
		}

		#endregion

		#region Cancel-Command
		private void HandleCancelCommandCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// Never executable, so HandleCancelCommandExecuted is not reached through this
			// command.
			e.CanExecute = false;
		}

		private void HandleCancelCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			base.DialogResult = false;
		}
		#endregion

	}
}
