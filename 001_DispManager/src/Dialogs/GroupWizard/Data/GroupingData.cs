using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using DispManager.Dialogs.Data;
using DispManager.WizardBase;

namespace DispManager.Dialogs.GroupWizard.Data
{
    /// <summary>
    /// Wizard step data for assigning clients to the group's broadcast display. Moving a client
    /// adds or removes the group's broadcast ID in the client's BroadcastDispIDs.
    /// </summary>
    internal class GroupingData : WizardDataBase
    {
        private readonly ObservableCollection<BroadcastClientItem> _availableClients = new ObservableCollection<BroadcastClientItem>();
        private readonly ObservableCollection<BroadcastClientItem> _currentClients = new ObservableCollection<BroadcastClientItem>();

        public GroupingData()
        {
            BroadcastClients = new List<BroadcastClientItem>();
            AvailableClientsView = new ListCollectionView(_availableClients);
            CurrentClientsView = new ListCollectionView(_currentClients);
            AvailableClientsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            CurrentClientsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        /// <summary>ID of the group's broadcast display.</summary>
        public string BroadcastDispID { get; set; }

        /// <summary>LED size of the group's broadcast display; only clients of this size are offered.</summary>
        public int BroadcastDispXSize { get; set; }
        public int BroadcastDispYSize { get; set; }

        /// <summary>Only clients of this type are offered.</summary>
        public Type SupportedClientType { get; set; }

        /// <summary>All clients that may join the group.</summary>
        public List<BroadcastClientItem> BroadcastClients { get; private set; }

        /// <summary>Clients that may join and are not in the group (sorted by name).</summary>
        public ListCollectionView AvailableClientsView { get; private set; }

        /// <summary>Clients in the group (sorted by name).</summary>
        public ListCollectionView CurrentClientsView { get; private set; }

        /// <summary>Sorts BroadcastClients into the group's clients and the available ones.</summary>
        public void Init()
        {
            _availableClients.Clear();
            _currentClients.Clear();
            foreach (BroadcastClientItem client in BroadcastClients)
            {
                if (client.BroadcastDispIDs.Contains(BroadcastDispID))
                    _currentClients.Add(client);
                else if (IsClientSupported(client))
                    _availableClients.Add(client);
            }
        }

        public void AvailableClientToCurrentClient()
        {
            MoveToCurrent(AvailableClientsView.CurrentItem as BroadcastClientItem);
        }

        public void CurrentClientToAvailableClient()
        {
            MoveToAvailable(CurrentClientsView.CurrentItem as BroadcastClientItem);
        }

        public void AllToCurrentClient()
        {
            while (_availableClients.Count > 0)
                MoveToCurrent(_availableClients[0]);
        }

        public void AllToAvailableClient()
        {
            while (_currentClients.Count > 0)
                MoveToAvailable(_currentClients[0]);
        }

        private void MoveToCurrent(BroadcastClientItem client)
        {
            if (client == null)
                return;
            client.BroadcastDispIDs.Add(BroadcastDispID);
            _availableClients.Remove(client);
            _currentClients.Add(client);
        }

        private void MoveToAvailable(BroadcastClientItem client)
        {
            if (client == null)
                return;
            client.BroadcastDispIDs.Remove(BroadcastDispID);
            _currentClients.Remove(client);
            _availableClients.Add(client);
        }

        private bool IsClientSupported(BroadcastClientItem client)
        {
            if (!SupportedClientType.IsInstanceOfType(client.BroadcastClient))
                return false;
            // LED size of the client's first SX display
            var sxInfo = client.DisplayInfo.GetSXDispInfo()[0];
            return sxInfo.LedX == BroadcastDispXSize && sxInfo.LedY == BroadcastDispYSize;
        }
    }
}
