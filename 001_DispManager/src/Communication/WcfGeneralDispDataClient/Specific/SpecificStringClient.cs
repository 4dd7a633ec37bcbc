using System;
using System.Collections.Generic;
using DispDataService.DataContract;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
	/// <summary>
	/// Client für DispDataService. Verwaltet die Daten die zwischen der
	/// DispDataServiceDLL und der HostApplication ausgetauscht werden.
	/// Bietet die Möglichkeit die Daten mit strings zu verwalten z.B. Vsxxx ASCII-Anzeigen
	/// </summary>
	/// <typeparam name="T">Typ des Datenobjekts welches DispDataDescrition enthalten muss</typeparam>
	/// <remarks>Wie SpecificDispDataClient</remarks>
	class SpecificStringClient<T> : SpecificDispDataClient
		where T : SpecificAffixStringData
	{
		#region Construction and Destruction

		/// <summary>
		/// Erstellt ein SpecificStringClient-Objekt
		/// </summary>
		/// <param name="persistDispData">Wenn true werden die ausgetauschten
		/// Daten im DispDataService zwischengespeichert.</param>
		public SpecificStringClient(bool persistDispData)
			: base(persistDispData)
		{ }

		#endregion

		#region Public Interface

		/// <summary>
		/// Gibt die Anzahl der Anzeigendaten die verwaltet werden zurück
		/// </summary>
		public int DispDataCount
		{
			get { return _dispDataSpecification.Count; }
		}

		/// <summary>
		/// Setzt die Definition der Anzeigedaten.
		/// Muss gesetzt werden bevor eine Verbindung hergestellt werden kann.
		/// </summary>
		/// <param name="specification">Die Definition der Anzeigedaten.</param>
		/// <exception cref="System.InvalidOperationException">Service ist verbunden!</exception>
		/// <exception cref="System.ArgumentNullException">specification ist null.</exception>
		public void SetDispDataSpecification(List<T> specification)
		{
			if (IsConnected)
			{ throw new InvalidOperationException(); }

			if (specification == null)
			{ throw new ArgumentNullException("specification"); }

			// The list is kept by reference, so later changes the caller makes to it are seen
			// here. Only a non-null list is accepted, and only while not connected.
			_dispDataSpecification = specification;
		}

		/// <summary>
		/// Weist den zu transmittierenden Daten einen Wert zu.
		/// Muss vor dem Aufruf von <see cref="TransmitDispData()"/>
		/// ausgeführt werden.
		/// </summary>
		/// <param name="data">Der zu setztende Anzeigewert.</param>
		/// <param name="index">Die Identnummer des Anzeigewertes.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">index-Wert ist ungültig.</exception>
		/// <exception cref="System.ArgumentNullException">data ist null.</exception>
		public void SetDispData(string data, int index)
		{
			// Only the upper bound is checked. A negative index gets past this check, and the list
			// indexer then throws its own ArgumentOutOfRangeException.
			if (index >= DispDataCount)
			{ throw new ArgumentOutOfRangeException("index"); }

			if (data == null)
			{ throw new ArgumentNullException("data"); }

			_dispDataSpecification[index].TxValue = data;
		}

		/// <summary>
		/// Weist den zu transmittierenden Daten einen Wert zu.
		/// Muss vor dem Aufruf von <see cref="TransmitDispData()"/>
		/// ausgeführt werden.
		/// </summary>
		/// <param name="data">Der zu setztende Anzeigewert.</param>
		/// <param name="id">Die ID des Anzeigewertes.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">id-Wert ist ungültig.</exception>
		/// <exception cref="System.ArgumentNullException">data ist null.</exception>
		public void SetDispData(string data, string id)
		{
			if (id == null)
			{ throw new ArgumentNullException("id"); }

			if (data == null)
			{ throw new ArgumentNullException("data"); }

			// Find returns the first item with a matching ID, so if IDs repeat, later items are
			// never set.
			T dispData = _dispDataSpecification.Find(
				delegate(T item)
				{
					return item.ID == id;
				});

			if (dispData == null)
			{ throw new ArgumentOutOfRangeException("id"); }

			dispData.TxValue = data;
		}

		/// <summary>
		/// Gibt empfangene Daten in string-Form zurück.
		/// </summary>
		/// <param name="index">Die Identnummer des Anzeigewertes.</param>
		/// <returns>Der empfangene Anzeigewert.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">index-Wert ist ungültig.</exception>
		public string GetDispData(int index)
		{
			if (index >= DispDataCount)
			{ throw new ArgumentOutOfRangeException("index"); }

			// Under _syncDispData so that the value is not read while RawDispDataUpdated is
			// deserializing. A null RxValue is returned as "".
			lock (_syncDispData)
			{ return _dispDataSpecification[index].RxValue != null ? _dispDataSpecification[index].RxValue : ""; }
		}

		/// <summary>
		/// Gibt empfangene Daten in string-Form zurück.
		/// </summary>
		/// <param name="id">Die ID des Anzeigewertes.</param>
		/// <returns>Der empfangene Anzeigewert.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">id ist ungültig.</exception>
		public string GetDispData(string id)
		{
			if (id == null)
			{ throw new ArgumentNullException("id"); }

			lock (_syncDispData)
			{
				T dispData = _dispDataSpecification.Find(
					delegate(T data)
					{
						return data.ID == id;
					});

				if (dispData == null)
				{ throw new ArgumentOutOfRangeException("id"); }

				return dispData.RxValue != null ? dispData.RxValue : "";
			}
		}

		/// <summary>
		/// Transmittiert die gesamte Anzeigendaten
		/// </summary>
		public void TransmitDispData()
		{
			// Every item is queued, including ones whose TxValue was never set; those are sent as
			// their current value. Items are queued in list order and then sent in a single Write
			// call.
			foreach (T item in _dispDataSpecification)
			{
				ISpecificData data = item;
				AddWriteData(data.ID, data.Serialize());
			}
			Write();
		}

		/// <summary>
		/// Transmittiert lediglich Daten die idList-Listenparameter
		/// enthält.
		/// </summary>
		/// <param name="idList">Enthält die ID-Werte der zu transmittierenden Daten.</param>
		public void TransmitDispData(string[] idList)
		{
			if (idList == null)
			{ throw new ArgumentNullException("idList"); }

			// IDs with no matching specification are skipped without an error. Write is still
			// called even when nothing was queued.
			foreach (string id in idList)
			{
				ISpecificData data = _dispDataSpecification.Find(
					delegate(T item)
					{
						return item.ID == id;
					});

				if (data != null)
				{ AddWriteData(data.ID, data.Serialize()); }
			}
			Write();
		}

		#endregion

		#region protected Methods

		/// <summary>
		/// Registriert die Metadatenobjekete, die im Anschluss mit ihren <see cref="ISpecificData.ID"/>
		/// werden.
		/// </summary>
		/// <param name="specification">Das zu registrierende Metadatenobjekt</param>
		/// <exception cref="System.ArgumentNullException">specification ist null.</exception>
		protected void RegisterMetaDataSpecification(ISpecificData specification)
		{
			if (specification == null)
			{ throw new ArgumentNullException("specification"); }

			// Registering the same object twice has no effect, so each metadata object is
			// deserialized only once per update.
			if (_metaDataSpecification.Contains(specification))
			{ return; }

			_metaDataSpecification.Add(specification);
		}

		#endregion

		#region abstract methods

		/// <summary>
		/// Anzeigedaten wurden empfangen. Das Auswerten, deserialieseren ist Aufgabe der
		/// erbenden Klasse des <see cref="ISpecificData"/>-interfaces.
		/// </summary>
		/// <param name="dataID">IDs der empfangenen Anzeigendaten.</param>
		/// <param name="dispData">Die empfangenen Daten.</param>
		/// <param name="senderClientID">Kennung des clients der die Daten gesendet hat.</param>
		protected override void RawDispDataUpdated(string[] dataID, RegData[] dispData, string senderClientID)
		{
			// Only received IDs that have both a specification and matching received data are
			// applied. Unknown IDs are ignored, and if nothing matched, no event is raised.
			lock (_syncDispData)
			{
				// Wird true wenn neuen Daten für die Anzeige relevant sind.
				bool altered = false;

				// Kopie da Elemente entfernt werden
				List<RegData> dispDataCopy = new List<RegData>(dispData);

				// Daten zu denen es eine Spezifikation gibt aktualisieren                
				List<string> updatedDataList = new List<string>();
				foreach(string id in dataID)
				{
					// entsprechende Anzeigendaten suchen
					ISpecificData data = _dispDataSpecification.Find(
						delegate(T item)
						{
							return item.ID == id;
						});

					// entsprechende empfangenen Daten suchen
					RegData recData = dispDataCopy.Find(
						delegate(RegData item)
						{
							return item.DataId == id;
						});

					// Daten gefunden
					if ((data != null) && (recData != null))
					{
						// merken das sich neue Daten geben
						altered = true;

						// Duplicate IDs in dataID are deserialized again but reported only once in
						// the event.
						if (!updatedDataList.Contains(id))
						{ updatedDataList.Add(id); }

						// Daten übernehmen
						data.Deserialize(recData.Data);
					}
				}

				// dann ereignis auslösen
				if (altered) OnDispDataUpdated(new DispDataUpdatedEventArgs(updatedDataList.ToArray(), senderClientID));
			}
		}

		/// <summary>
		/// Sequenzbehaftete Daten die zusammen gehören wurden empfangen. Das Klassenmerkmal
		/// <see cref="SpecificProtocolDispDataClient.SequenceSize"/> gibt die Anzahl der
		/// zusammengehörigen Meta-Daten an.
		/// </summary>
		/// <param name="dataID">ID der empfangenen Metadaten.</param>
		/// <param name="metaData">Die empfangenen Metadaten.</param>
		/// <param name="sequenzNb">Die exakte Postition innerhalb der Sequenz. Ist
		/// Die Datensequenz nicht abgeschlossen wird die Position auf null gesetzt.</param>
		/// <param name="senderClientID">Kennung des clients der die Daten gesendet hat.</param>
		/// <remarks>Erbende Klasse kann ereignis auslösen sobald die Datensequenz
		/// vollständig übertragende wurde.</remarks>
		protected override void RawMetaDataUpdated(string[] dataID, RegData[] metaData, int sequenzNb, string senderClientID)
		{
			// ohne Metadaten gibt es nichts auszuwerten
			if (metaData.Length == 0) return;

			lock (_syncMetaData)
			{
				List<string> updatedSpecId = new List<string>();
				List<RegData> metaDataCopy = new List<RegData>(metaData);
				foreach (string id in dataID)
				{
					// entsprechende Metadaten suchen
					ISpecificData metaSpec = _metaDataSpecification.Find(delegate(ISpecificData item)
						{
							return item.ID == id;
						});

					// entsprechende empfangenen Metadaten suchen
					RegData recData = metaDataCopy.Find(
						delegate(RegData item)
						{
							return item.DataId == id;
						});

					// Daten gefunden
					if ((metaSpec != null) && (recData != null))
					{
						// Falls noch nicht registriert wird sequenzNb auf - 1 gesetzt
						int spSeqNb;
						// The first time an ID is seen, spSeqNb is -1, so any sequenzNb of 0 or
						// more is accepted. For example, a first sequenzNb of 5 is applied and
						// stored.
						if (!_metaDataSequenzNb.TryGetValue(id, out spSeqNb))
						{
							spSeqNb = -1;
							_metaDataSequenzNb.Add(id, sequenzNb);
						}

						// neue Daten sind für das Specific-Objekt zu übernehmen?
						// gleichbedeutent:
						// (sequenzNb == 0) || (sequenzNb > _metaDataSpecSequenzNb[id])
						if ((sequenzNb > spSeqNb) || (sequenzNb == 0))
						{
							// Daten übernehmen
							_metaDataSequenzNb[id] = sequenzNb;
							// Older or repeated sequence numbers are dropped. For example, with 3
							// stored, 2 and 3 are ignored and 4 is applied. Sequence 0 is always
							// applied and restarts the count.
							metaSpec.Deserialize(recData.Data);

							// wenn id nicht enthalten in updatedZW => hinzufügen
							// wegen der Möglichkeit, das mehr als Sequenz-Anzeigendaten
							// mit der RawMetaDataUpdated übertragen werden können
							if (!updatedSpecId.Contains(metaSpec.ID))
							{ updatedSpecId.Add(metaSpec.ID); }
						}
					}
				}

				// erbende Klassen über aktualisierte Metadaten informieren
				foreach (string id in updatedSpecId)
				{ RawMetaDataUpdatedHook(id, _metaDataSequenzNb[id], senderClientID); }
			}
		}

		/// <summary>
		/// Called once per updated ID, while _syncMetaData is still held, after every deserialize
		/// has finished.
		/// </summary>
		protected virtual void RawMetaDataUpdatedHook(string id, int sequenzNb, string senderClientID) { }

		#endregion

		#region Events

		/// <summary>
		/// Wird ausgelöst sobald neue Anzeigenetzerdaten vom WCF-Service empfangen
		/// wurden
		/// </summary>
		public event EventHandler<DispDataUpdatedEventArgs> DispDataUpdated;

		/// <summary>
		/// Löst das <see cref="DispDataUpdated"/>-Ereignis aus.
		/// </summary>
		/// <param name="args">EventArgs für das DispDataUpdated-Ereignis.</param>
		protected virtual void OnDispDataUpdated(DispDataUpdatedEventArgs args)
		{
			if (args == null)
			{ throw new ArgumentNullException("args"); }

			// The handler is copied first, so an unsubscribe from another thread between the check
			// and the call cannot cause a null call.
			EventHandler<DispDataUpdatedEventArgs> handler = DispDataUpdated;
			if (handler != null)
			{ handler(this, args); }
		}

		#endregion

		#region Private / Protected Fields

		// Konfiguration der Anzeigedaten. Muss vor der Verbindung zum WCF-Dienst
		// gesetzt werden.
		private List<T> _dispDataSpecification = new List<T>();

		// Konfiguration der Metadaten. Muss vor der Verbindung zum WCF-Dienst
		// die Metadaten registriert werden
		private List<ISpecificData> _metaDataSpecification = new List<ISpecificData>();

		// Speichert die Sequenznummer für die jeweiligen Metadaten - Daten
		private Dictionary<string, int> _metaDataSequenzNb = new Dictionary<string, int>();

		// object für die Syncronisation von Anzeigendaten-zugriffe
		// SetDispData, TransmitDispData, RawDispDataUpdated
		protected object _syncDispData = new object();

		// object für die Syncronisation von Metadatenzugriffen
		// RawMetaDataUpdated
		protected object _syncMetaData = new object();

		#endregion
	}
}
