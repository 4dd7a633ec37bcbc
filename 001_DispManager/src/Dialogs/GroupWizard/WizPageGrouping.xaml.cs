/*
 * Wizard page for moving the group's broadcast clients between available and current lists. Each
 * time the page becomes visible, it copies the shared wizard data into its own GroupingData, which
 * is its data context, and then calls Init. If the broadcast display ID has changed since the last
 * showing, the old ID is first removed from every group client, so no client keeps the outdated
 * ID. The four button handlers pass the list moves to GroupingData, and the navigation overrides
 * only call the base page.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using DispManager.Dialogs.Data;
using DispManager.Dialogs.GroupWizard.Data;

namespace DispManager.Dialogs.GroupWizard
{
    /// <summary>
    /// Interaction logic for WizPageGrouping.xaml
    /// </summary>
    public partial class WizPageGrouping : WizardBase.WizPageBase
    {
        private readonly GroupWizardData _wizardData;

        private readonly GroupingData _data = new GroupingData();

        public WizPageGrouping(GroupWizardData wizardData)
        {
            InitializeComponent();
            _wizardData = wizardData;
            DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }

        private void WizPageBase_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // A null ID means the page has not been shown yet, so there is nothing stale to
                // remove.
                if (_data.BroadcastDispID != null && _data.BroadcastDispID != _wizardData.BroadcastDispID)
                {
                    foreach (BroadcastClientItem bci in _wizardData.GroupClients)
                    {
                        bci.BroadcastDispIDs.Remove(_data.BroadcastDispID);
                    }
                }

                _data.BroadcastDispID = _wizardData.BroadcastDispID;
                // Sizes are derived from the wizard settings, for example 20 line chars and 4
                // lines give 120 by 32.
                _data.BroadcastDispXSize = _wizardData.GroupLineChars*6;
                _data.BroadcastDispYSize = _wizardData.GroupLines*8;
                _data.SupportedClientType = _wizardData.GroupClientType;
                // Clearing before adding keeps repeated showings of the page from duplicating
                // clients.
                _data.BroadcastClients.Clear();
                _data.BroadcastClients.AddRange(_wizardData.GroupClients);
                // Init runs last, after every field it may read has been refreshed.
                _data.Init();
            }
        }

        public override void DoBeforeShow()
        {
            base.DoBeforeShow();
        }

        public override bool DoNext()
        {
            return base.DoNext();
        }

        public override bool DoPrev()
        {
            return base.DoPrev();
        }

        public override void UpdateWizardData()
        {
            base.UpdateWizardData();
        }

        private void btnAddBroadcast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _data.AvailableClientToCurrentClient();
        }

        private void btnAddAllBroadcast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _data.AllToCurrentClient();
        }

        private void btnRemoveBroadcast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _data.CurrentClientToAvailableClient();
        }

        private void btnRemoveAllBroadcast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _data.AllToAvailableClient();
        }
    }
}
