/*
 * Builds the crash report when the window is created, before it is shown. Writing the report is
 * inside a try whose failures are ignored, so the window always opens. The report text is then
 * filled in from the exporter or, if the exporter produced none, from the exception itself.
 */
using System;
using System.IO;
using System.Windows;

using DispManager.Components.Helper;

namespace DispManager.Diagnostics
{
    /// <summary>
    /// Shows an unhandled exception: writes the crash report (ExceptionExporter) to the product
    /// data folder and shows its text.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public ErrorWindow(Exception exception)
        {
            InitializeComponent();
            Title = App.Resx.GetString("appName");

            ExceptionExporter exporter = new ExceptionExporter();
            exporter.ExceptionInfo = new ExceptionInformation(exception);
            try
            {
                // ProductDataPath is read inside the try, so a failure there also falls through to
                // the fallback text. CreateDirectory runs before Export so the folder exists when
                // the file is written.
                exporter.Path = MyAssemblyInfo.ProductDataPath();
                exporter.FileName = "Exception.log";
                Directory.CreateDirectory(exporter.Path);
                exporter.Export();
                // Reached only after a successful Export; if any step above throws, tbFilePath
                // keeps its value from the XAML.
                tbFilePath.Text = exporter.FilePath;
            }
            catch (Exception)
            {
            }
            // When the exporter produced no content, for example because an earlier step threw,
            // the exception's ToString text is shown instead.
            tbReport.Text = (exporter.ExceptionContent != "") ? exporter.ExceptionContent : exception.ToString();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
