using System;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
	/// <summary>
	/// Client für SXC502- Anzeigen
	/// </summary>
	class SX502SpecificClient : SpecificStringClient<SpecificAffixSXData>
	{
		#region Construction and Destruction

		/// <summary>
		/// Erstellt ein SX502Specific-Objekt.
		/// </summary>
		public SX502SpecificClient()
			: base(true)
		{
			// Metadaten registrieren

			// 1. Text Metadaten
			RegisterMetaDataSpecification(_specificMetaText);
		}

		#endregion

		#region Public Interface

		/// <summary>
		/// Enthält den Metatext. Wird nach dem Aufruf von <see cref="TransmitText"/>
		/// zur Anzeige gebracht. Wird aus den Metadaten beschafft.
		/// </summary>
		public string Text
		{
			get
			{
				// Read under _syncMetaData so the text is not read while RawMetaDataUpdated is
				// deserializing it.
				lock (_syncMetaData)
				{ return _specificMetaText.RxValue; }
			}
			set
			{
				if (value == null)
				{ throw new ArgumentNullException("Text"); }
				_specificMetaText.TxValue = value;
			}
		}

		/// <summary>
		/// Übermittelt den Metatext zur Anzeige.
		/// </summary>
		/// <returns>True im Erfolgsfalle, sonst false.</returns>
		public bool TransmitText()
		{
			// Only the text metadata is sent; display data goes through TransmitDispData. The
			// return value reports whether SetMetaData succeeded.
			return SetMetaData(_specificMetaText.ID, _specificMetaText.Serialize());
		}

		#endregion

		#region Events

		/// <summary>
		/// Wird ausgelöst wenn neuer Metatext empfangen wurde
		/// </summary>
		public event EventHandler<MetaDataUpdatedEventArgs> TextUpdated;

		/// <summary>
		/// Löst das <see cref="TextUpdated"/>-Ereignis aus.
		/// </summary>
		/// <param name="args">EventArgs für das MetaDataUpdated-Ereignis</param>
		protected virtual void OnTextUpdated(MetaDataUpdatedEventArgs args)
		{
			if (args == null)
			{ throw new ArgumentNullException(); }

			EventHandler<MetaDataUpdatedEventArgs> handler = TextUpdated;
			if (handler != null)
			{ handler(this, args); }
		}

		#endregion

		#region Private/Protected Fields

		// Metadaten - Text
		private SpecificData<string> _specificMetaText = new SpecificData<string>("MetaText");

		#endregion

		#region protected Methods

		/// <summary>
		/// Unterklasse kann zusätzliche Ereignisauslösungen durchführen,
		/// nachdem neue Metadaten empfangen wurden <see cref="RawMetaDataUpdated"/>.
		/// wird aufgerufen
		/// </summary>
		///  <param name="id">Kennung für die überarbeiteten Meta-data.</param>
		/// <param name="sequenzNb">SequenzNummer.</param>
		/// <param name="senderClientID">SenderID.</param>
		protected override void RawMetaDataUpdatedHook(string id, int sequenzNb, string senderClientID)
		{
			// Only the registered text ID raises TextUpdated; any other metadata ID is ignored
			// here.
			if (id == _specificMetaText.ID)
			{ OnTextUpdated(new MetaDataUpdatedEventArgs(sequenzNb, senderClientID)); }
		}

		#endregion

	}
}
