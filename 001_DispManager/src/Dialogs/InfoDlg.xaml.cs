using System.Reflection;
using System.Windows;
using DispManager.Components.Helper;

namespace DispManager.Dialogs
{
    /// <summary>
    /// The about box: product name and version of the program.
    /// </summary>
    public partial class InfoDlg : Window
    {
        public InfoDlg()
        {
            InitializeComponent();
            productText.Text = MyAssemblyInfo.ProductName();
            versionText.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
