/*
 * Wizard page that copies the connection and text-mode choices between the shared DispWizardData
 * and its own CommunicationData, which the page binds to. Each time the page becomes visible, it
 * loads the modes and their enabled flags from the wizard data. UpdateWizardData writes only the
 * five mode choices back. Both paths rebuild the page chain, so the settings page after this one
 * follows the chosen connection.
 */
using System;
using System.Windows;
using DispManager.DisplayWizard.Data;
using DispManager.WizardBase;

namespace DispManager.DisplayWizard
{
    /// <summary>
    /// Wizard page for the text mode and the connection; the connection chooses the settings page
    /// that follows, and the store page ends the chain.
    /// </summary>
    public partial class WizPageCommunication : WizPageBase
    {
        private readonly CommunicationData _data = new CommunicationData();
        private readonly DispWizardData _wizardData;

        public WizPageCommunication(DispWizardData wizardData)
        {
            InitializeComponent();
            _wizardData = wizardData;
            DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }

        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                _data.ModeOnline = _wizardData.ModeOnline;
                _data.ModeFix = _wizardData.ModeFix;
                _data.ModeTcp = _wizardData.ModeTcp;
                _data.ModeCom = _wizardData.ModeCom;
                _data.ModeModem = _wizardData.ModeModem;
                _data.ModeTextEnabled = _wizardData.ModeTextEnabled;
                _data.ModeTcpEnabled = _wizardData.ModeTcpEnabled;
                _data.ModeComEnabled = _wizardData.ModeComEnabled;
                _data.ModeModemEnabled = _wizardData.ModeModemEnabled;
                // Rebuilt right after loading, so the chain matches the stored modes even before
                // the user changes anything.
                UpdatePageChain();
            }
        }

        public override void UpdateWizardData()
        {
            _wizardData.ModeOnline = _data.ModeOnline;
            _wizardData.ModeFix = _data.ModeFix;
            _wizardData.ModeTcp = _data.ModeTcp;
            _wizardData.ModeCom = _data.ModeCom;
            _wizardData.ModeModem = _data.ModeModem;
            // Runs after the copy, so the chain follows the modes that were just chosen.
            UpdatePageChain();
        }

        /// <summary>
        /// This page, the settings page of the chosen connection (serial by default), the store page.
        /// </summary>
        private void UpdatePageChain()
        {
            // ModeTcp wins over ModeModem. With neither set, for example with ModeCom or with no
            // mode at all, the serial settings page is used.
            Type settingsPage = _data.ModeTcp ? typeof(WizPageNetSettings)
                : _data.ModeModem ? typeof(WizPageModemSettings) : typeof(WizPageComSettings);
            SetPageChain(new Type[] { GetType(), settingsPage, typeof(WizPageStore) }, 1, PrevPage, 2);
        }
    }
}
