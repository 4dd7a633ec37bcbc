using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows;
using System.Windows.Data;

using DispManager.Components.Storage;
using DispManager.Displays.Interfaces;

namespace DispManager.Dialogs.Data
{
	#region BroadcastClientItem
	/// <summary>
	/// Actient als eine Zuordnung von Anzeige-IDs zu einem Display-Client
	/// </summary>
	public class BroadcastClientItem
	{
		/// <summary>
		/// Keeps a copy of the display's broadcast IDs. Edits made in the dialog change only this
		/// list, not DisplayInfo.
		/// </summary>
		private DisplayInfo _dispInfo;
		private List<string> _broadcastDispIDs;
		private IBroadcastClient _broadcastClient;

		public BroadcastClientItem(DisplayInfo dispInfo, IBroadcastClient broadcastClient)
		{
			if (dispInfo == null)
				throw new ArgumentNullException("dispInfo");

			if (broadcastClient == null)
				throw new ArgumentNullException("broadcastClient");

			_dispInfo = dispInfo;
			_broadcastDispIDs = new List<string>();
			// A copy, so the dialog's edits stay off DisplayInfo's own list.
			_broadcastDispIDs.AddRange(_dispInfo.GetBroadcastDispIds());
			_broadcastClient = broadcastClient;
		}

		public List<string> BroadcastDispIDs
		{
			get { return _broadcastDispIDs; }
		}

		public string Name
		{
			get { return _dispInfo.Name; }
		}

		public IBroadcastClient BroadcastClient
		{
			get { return _broadcastClient; }
		}

		public DisplayInfo DisplayInfo
		{
			get { return _dispInfo; }
		}
	}
	#endregion

	#region BroadcastDisplayItem
	/// <summary>Aktiert als eine Zuordnung eines Displayclients zu einer Anzeige-ID</summary>
	public class BroadcastDisplayItem
	{
		private DisplayInfo _dispInfo;
		private IBroadcastDisplay _broadcastDisplay;

		public BroadcastDisplayItem(DisplayInfo dispInfo, IBroadcastDisplay broadcastDisplay)
		{
			if (dispInfo == null)
				throw new ArgumentNullException("dispInfo");

			if (broadcastDisplay == null)
				throw new ArgumentNullException("broadcastDisplay");

			_dispInfo = dispInfo;
			_broadcastDisplay = broadcastDisplay;
		}

		public IBroadcastDisplay BroadcastDisplay
		{
			get { return _broadcastDisplay; }
		}

		public DisplayInfo DisplayInfo
		{
			get { return _dispInfo; }
		}
	}
	#endregion

	/// <summary>
	/// Datenklasse für den Dialog MultiLedDialog
	/// </summary>
	class BroadcastDisplaysData : DlgDataBase
	{
		#region fields & constructors

		/// <summary>
		/// Source lists that are filled from outside before Init. The ObservableCollections below
		/// are rebuilt from them for the selected display.
		/// </summary>
		private List<BroadcastDisplayItem> _broadcastDisplays;
		private List<BroadcastClientItem> _broadcastClients;

		private ObservableCollection<BroadcastClientItem> _availableClients;
		private ObservableCollection<BroadcastClientItem> _currentClients;

		private ListCollectionView _availableClientsView;
		private ListCollectionView _currentClientsView;
		private ListCollectionView _broadcastDisplaysView;

		private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.BroadcastDisplaysDlgRes", typeof(App).Assembly);
		private BroadcastDisplayItem _currentBroadcastDispItem;

		/// <summary>
		/// Initialisiert alle Liste des Datenkontextes
		/// </summary>
		public BroadcastDisplaysData()
		{
			_broadcastDisplays = new List<BroadcastDisplayItem>();
			_broadcastClients = new List<BroadcastClientItem>();

			_availableClients = new ObservableCollection<BroadcastClientItem>();
			_currentClients = new ObservableCollection<BroadcastClientItem>();

			_availableClientsView = new ListCollectionView(_availableClients);
			_currentClientsView = new ListCollectionView(_currentClients);
			_broadcastDisplaysView = new ListCollectionView(_broadcastDisplays);
		}

		/// <summary>Initialisiert alle ListCollectionViews</summary>
		public void Init()
		{
			_broadcastDisplaysView.SortDescriptions.Clear();
			SortDescription sortDescr = new SortDescription("BroadcastDisplay.Id", ListSortDirection.Ascending);
			_broadcastDisplaysView.SortDescriptions.Add(sortDescr);

			// Sorting is set up before selecting the first item, so the lowest display Id becomes
			// current. If the list is empty, the current item is null.
			BroadcastDisplaysView.MoveCurrentToFirst();
			CurrentBroadcastDispItem = _broadcastDisplaysView.CurrentItem as BroadcastDisplayItem;

			_availableClientsView.SortDescriptions.Clear();
			sortDescr = new SortDescription("Name", ListSortDirection.Ascending);
			_availableClientsView.SortDescriptions.Add(sortDescr);

			_currentClientsView.SortDescriptions.Clear();
			sortDescr = new SortDescription("Name", ListSortDirection.Ascending);
			_currentClientsView.SortDescriptions.Add(sortDescr);
		}

		#endregion

		#region properties

		/// <summary>Listet Information zu den Anzeigen nach Anzeigen-ID geordnet auf.</summary>
		public List<BroadcastDisplayItem> BroadcastDisplays
		{
			get { return _broadcastDisplays; }
		}

		/// <summary>Listet Information zu allen Displayclients auf.</summary>
		public List<BroadcastClientItem> BroadcastClients
		{
			get { return _broadcastClients; }
		}

		/// <summary> SortDescription nach BroadcastId</summary>
		public ListCollectionView BroadcastDisplaysView
		{
			get { return _broadcastDisplaysView; }
		}

		/// <summary>Information zu der aktuell gewählten Anzeige-ID und dem Display</summary>
		public BroadcastDisplayItem CurrentBroadcastDispItem
		{
			get { return _currentBroadcastDispItem; }
			set
			{
				// Reassigning the same item skips rebuilding the client lists.
				if (value == _currentBroadcastDispItem)
					return;

				_currentBroadcastDispItem = value;
				UpdateAvailableClients();
				UpdateCurrentClients();

				RaisePropertyChanged("CurrentBroadcastDispItem");
			}
		}

		/// <summary> Liste mit allen verfügbaren Displayclients (muss sortiert sein)</summary>
		public ListCollectionView AvailableClientsView
		{
			get { return _availableClientsView; }
		}

		/// <summary> Liste mit den der aktuellen Anzeige zugeordneten Displayclients (muss sortiert sein)</summary>
		public ListCollectionView CurrentClientsView
		{
			get { return _currentClientsView; }
		}
		#endregion

		#region methods

		/// <summary>Fügt der aktuell gewählten Anzeige einen weiteren Client hinzu.</summary>
		public void AvailableClientToCurrentClient()
		{
			// If no display is selected, displayClient is null and the method returns below.
			IBroadcastDisplay displayClient = CurrentBroadcastDispItem != null ? CurrentBroadcastDispItem.BroadcastDisplay : null;
			BroadcastClientItem broadcastClientItem = _availableClientsView.CurrentItem as BroadcastClientItem;

			if (displayClient == null || broadcastClientItem == null)
				return;

			// A client whose LED size matches moves without asking. A mismatch moves only if the
			// user confirms.
			if (CheckClientSize(broadcastClientItem, CurrentBroadcastDispItem) || UserConfirmationDifferentSize())
			{
				broadcastClientItem.BroadcastDispIDs.Add(displayClient.Id);
				_availableClients.Remove(broadcastClientItem);
				_currentClients.Add(broadcastClientItem);
			}
		}

		/// <summary>Löst den aktuell gewählten Client von der Anzeige.</summary>
		public void CurrentClientToAvailableClient()
		{
			IBroadcastDisplay displayClient = CurrentBroadcastDispItem != null ? CurrentBroadcastDispItem.BroadcastDisplay : null;
			BroadcastClientItem broadcastClientItem = _currentClientsView.CurrentItem as BroadcastClientItem;

			if (displayClient == null || broadcastClientItem == null)
				return;

			broadcastClientItem.BroadcastDispIDs.Remove(displayClient.Id);
			_availableClients.Add(broadcastClientItem);
			_currentClients.Remove(broadcastClientItem);
		}

		/// <summary>Fügt alle vergügbaren Clients an die Anzeige an.</summary>
		public void AllToCurrentClient()
		{
			IBroadcastDisplay displayClient = CurrentBroadcastDispItem != null ? CurrentBroadcastDispItem.BroadcastDisplay : null;
			if (displayClient == null)
				return;

			// The user is asked at most once. The first mismatch's answer applies to every later
			// mismatching client.
			bool firstLoop = true; // 1. "ja" Ergebnis kann auch für alle anderen Mode 'verwendet' werden
			bool dlgResultYes = false;
			// Moving a client removes it from _availableClients, so the loop runs over the
			// starting count and reads index i. i only advances past clients that are skipped.
			// Example: with 3 clients where the first is skipped, indices 0, 1, 1 are read.
			int count = _availableClients.Count;
			int i = 0;

			for (int j = 0; j <count; j++)
			{
				BroadcastClientItem broadcastClientItem = _availableClients[i];

				if (!CheckClientSize(broadcastClientItem, CurrentBroadcastDispItem))
				{
					if (firstLoop)
					{
						firstLoop = false;
						dlgResultYes = UserConfirmationDifferentSize();
						if (!dlgResultYes)
						{
							i++;
							continue;
						}
					}
					else
					{
						if (!dlgResultYes)
						{
							i++;
							continue;
						}
					}
				}

				broadcastClientItem.BroadcastDispIDs.Add(displayClient.Id);
				_availableClients.Remove(broadcastClientItem);
				_currentClients.Add(broadcastClientItem);
			}
		}

		/// <summary>Löst alle zurzeit der Anzeige zugeordneten Clients von der Anzeige.</summary>
		public void AllToAvailableClient()
		{
			IBroadcastDisplay displayClient = CurrentBroadcastDispItem != null ? CurrentBroadcastDispItem.BroadcastDisplay : null;
			if (displayClient == null)
				return;

			// Always takes index 0, because each pass removes that entry.
			while (_currentClients.Count > 0)
			{
				BroadcastClientItem broadcastClientItem = _currentClients[0];
				broadcastClientItem.BroadcastDispIDs.Remove(displayClient.Id);
				_currentClients.Remove(broadcastClientItem);
				_availableClients.Add(broadcastClientItem);
			}
		}

		/// <summary> 
		/// Berechnet die in der Liste der "verfügbaren Clients" anzuzeigenden Clients neu aufgrund des neu gewählten Displays. 
		/// </summary>
		private void UpdateAvailableClients()
		{
			_availableClients.Clear();
			if (CurrentBroadcastDispItem == null)
				return;

			foreach (BroadcastClientItem client in _broadcastClients)
			{
				// Available means not yet linked to this display Id and supported by the display.
				string aktDisplayId = client.BroadcastDispIDs.Find(id => id == CurrentBroadcastDispItem.BroadcastDisplay.Id);

				if (aktDisplayId == null && CurrentBroadcastDispItem.BroadcastDisplay.IsClientSupported(client.BroadcastClient))
					_availableClients.Add(client);
			}
		}
	
		/// <summary> 
		/// Berechnet die in der Liste der "dem Display zugeordneten Clients" anzuzeigenden Clients neu aufgrund des neu gewählten Displays. 
		/// </summary>
		private void UpdateCurrentClients()
		{
			_currentClients.Clear();
			if (CurrentBroadcastDispItem == null)
				return;

			foreach (BroadcastClientItem client in _broadcastClients)
			{
				string aktDisplayId = client.BroadcastDispIDs.Find(id => id == CurrentBroadcastDispItem.BroadcastDisplay.Id);

				if (aktDisplayId != null)
					_currentClients.Add(client);
			}
		}

		private bool UserConfirmationDifferentSize()
		{
			string msg = _res.GetString("msgDifferentSize");
			MessageBoxResult dlgResult = MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.YesNo, MessageBoxImage.Question);

			return dlgResult == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Returns true only when LedX and LedY both match, comparing the first entry of each
		/// side's SX display info. This assumes that info has at least one entry.
		/// </summary>
		private bool CheckClientSize(BroadcastClientItem clientItem, BroadcastDisplayItem currentBroadcastDispItem)
		{
			// LedX & LedY der DisplayClient-Anzeige und der zuzuordnenden Anzeige abfragen und vergleich

			// LedX & LedY der DisplayClient-Anzeige
			int displayClientLedX = clientItem.DisplayInfo.GetSXDispInfo()[0].LedX;
			int displayClientLedY = clientItem.DisplayInfo.GetSXDispInfo()[0].LedY;

			// LedX & LedY der Anzeige, welcher der Anzeigen-Client zugeordnet werden soll
			int currentLedX = currentBroadcastDispItem.DisplayInfo.GetSXDispInfo()[0].LedX;
			int currentLedY = currentBroadcastDispItem.DisplayInfo.GetSXDispInfo()[0].LedY;

			bool isEqual;
			if (displayClientLedX != currentLedX || displayClientLedY != currentLedY) // ungleich
				isEqual = false;
			else
				isEqual = true;

			return isEqual;
		}
		#endregion
	}
}
