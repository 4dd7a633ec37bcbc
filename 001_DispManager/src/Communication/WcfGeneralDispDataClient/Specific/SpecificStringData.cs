using System;
using System.Text;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
	/// <summary>
	/// Basisklasse um Daten verschiedener Anzeigentypen z.B. Vsxxx ASCII
	/// Anzeigen im Zusammenhang mit <see cref="SpecificStringClient{T}"/>. Zudem meta
	/// Daten z.B. Text. Die Daten werden mit Landessystemcodepage Daten
	/// strings konvertiert
	/// </summary>
	public class SpecificStringData : ISpecificData
	{
		#region construction and Destruction

		/// <summary>
		/// Erstellt ein SpecificStringData-Objekt
		/// </summary>
		/// <param name="id">ID mit der die Daten übermittelt werden
		/// soll.</param>
		public SpecificStringData(string id)
		{
			ID = id;
		}

		#endregion

		#region public Interface

		/// <summary>
		/// Anzeigedaten die zum Display übertragen werden sollen.
		/// </summary>
		/// <exception cref="ArgumentNullException">Falls value null</exception>
		public string TxValue
		{
			get { return _txValue; }
			set
			{
				if (value == null)
				{ throw new ArgumentNullException("TxValue"); }

				_txValue = value;
			}
		}

		/// <summary>
		/// Anzeigedaten die vom Display empfangen wurden
		/// </summary>
		public string RxValue
		{
			get { return _rxValue; }
			private set
			{
				if (value == null)
				{ throw new ArgumentNullException("RxValue"); }

				_rxValue = value;
			}
		}

		/// <summary>
		/// <see cref="ISpecificData.ID"/>
		/// </summary>
		public string ID
		{
			get;
			private set;
		}

		/// <summary>
		/// <see cref="ISpecificData.Serialize"/>
		/// </summary>
		/// <returns>Die serialisierten Daten</returns>
		public byte[] Serialize()
		{
			return Encode(TxValue);
		}

		/// <summary>
		/// <see cref="ISpecificData.Deserialize"/>
		/// </summary>
		/// <param name="buffer">Daten mit der Definition der Daten.</param>
		public void Deserialize(byte[] buffer)
		{
			RxValue = Decode(buffer);
		}

		/// <summary>
		/// Konvertiert die übergebenen Daten anhand der Landessystemcodepage in
		/// ein Byte-Array
		/// </summary>
		/// <param name="data">Daten die konvertiert werden sollen</param>
		/// <returns>Daten als Array</returns>
		protected virtual byte[] Encode(string data)
		{
			// Code page 437 is fixed here, not taken from the system setting. Characters it cannot
			// represent are replaced by the encoder's fallback.
			return Encoding.GetEncoding(437).GetBytes(data);
		}

		/// <summary>
		/// Konvertiert die übergebenene Daten anhand der Landessystemcodepage in ein
		/// String-Array
		/// </summary>
		/// <param name="buffer">Daten die konvertiert werden sollen</param>
		/// <returns>Daten als Array</returns>
		protected virtual string Decode(byte[] buffer)
		{
			return Encoding.GetEncoding(437).GetString(buffer);
		}

		#endregion

		#region Private Member Fields

		/// <summary>
		/// Both values start as "" and the setters reject null, so RxValue is never null for this
		/// class.
		/// </summary>
		private string _txValue = "";
		private string _rxValue = "";

		#endregion
	}
}
