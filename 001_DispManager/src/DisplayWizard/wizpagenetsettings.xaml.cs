/*
 * Lets the user edit the display's IP address and TCP port through a bound NetSettingsData copy,
 * loading values from the shared DispWizardData each time the page becomes visible and writing
 * them back on UpdateWizardData. Moving forward or back is allowed only while neither text box has
 * a WPF binding validation error. A test button pings the address once with the system ping tool
 * and reports the result in a message box.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using DispManager.DisplayWizard.Data;
using DispManager.WizardBase;

namespace DispManager.DisplayWizard
{
    public partial class WizPageNetSettings : WizPageBase
    {
        private static readonly ResourceManager _res =
            new ResourceManager("DispManager.Resources.LanguageResources.Local.DispWizard.WizPageNetSettingsRes",
                                typeof (App).Assembly);

        private readonly NetSettingsData _data = new NetSettingsData();
        private readonly DispWizardData _wizardData;

        public WizPageNetSettings(DispWizardData wizardData)
        {
            InitializeComponent();
            _wizardData = wizardData;
            // Bindings target the local copy, so typed values reach the wizard data only through
            // UpdateWizardData.
            DataContext = _data;

            NextEnabled = true;
            PrevEnabled = true;
        }

        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Reloading on every show overwrites any edits that were not written back.
                _data.IpAdr = _wizardData.IpAdr;
                _data.Port = _wizardData.TcpPort;
            }
        }

        public override void DoBeforeShow()
        {
            base.DoBeforeShow();
        }

        public override bool DoNext()
        {
            return ValidateInput();
        }

        public override bool DoPrev()
        {
            return ValidateInput();
        }

        public override void UpdateWizardData()
        {
            // Invalid input leaves the wizard data unchanged, with no message.
            if (ValidateInput())
            {
                _wizardData.IpAdr = _data.IpAdr;
                _wizardData.TcpPort = _data.Port;
            }
        }

        private bool ValidateInput()
        {
            // Reads the error flag that binding validation sets on each text box.
            bool hasError = Validation.GetHasError(tbIpAdr)
                            || Validation.GetHasError(tbPort);
            return !hasError;
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateInput())
            {
                MessageBox.Show(_res.GetString("msgErrInvalidInput"), App.Resx.GetString("appName"),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (Ping(_data.IpAdr))
            {
                MessageBox.Show(_res.GetString("msgPingOK"), App.Resx.GetString("appName"),
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(_res.GetString("msgErrHostNotReachable"), App.Resx.GetString("appName"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private bool Ping(string ipAdr)
        {
            if (ipAdr == null)
            {
                throw new ArgumentNullException("ipAdr");
            }

            // Rejects a leading '-' or any whitespace or double quote, so the value cannot act as
            // an extra ping option or argument; such input is reported as unreachable.
            if (ipAdr.StartsWith("-") || ipAdr.Any(c => char.IsWhiteSpace(c) || c == '"'))
            {
                return false;
            }

            var pPing = new ProcessStartInfo();
            pPing.CreateNoWindow = true;
            pPing.UseShellExecute = false;
            // "-n 1" sends a single echo request.
            pPing.Arguments = string.Format("-n 1 {0}", ipAdr);
            pPing.FileName = "ping.exe";
            pPing.RedirectStandardOutput = true;
            Process pingProcess = Process.Start(pPing);
            // Drains the redirected output before waiting, so a full pipe cannot block the child
            // process.
            do
            {
                ;
            } while (pingProcess.StandardOutput.ReadLine() != null);
            pingProcess.WaitForExit();
            int exitCode = pingProcess.ExitCode;
            // An exit code of 0 counts as reachable.
            return exitCode == 0;
        }
    }
}
