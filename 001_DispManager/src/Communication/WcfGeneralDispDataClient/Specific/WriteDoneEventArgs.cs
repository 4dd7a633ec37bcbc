using System;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
	/// <summary>
	/// EvetArgs für das <see cref="SpecificDispDataClient.WriteDone"/>
	/// </summary>
	public class WriteDoneEventArgs : EventArgs
	{
		#region Construktor

		/// <summary>
		/// Erzeugt ein WriteDoneEventArgs-Objekt.
		/// </summary>
		/// <param name="dataId">id der Anzeigedaten</param>
		public WriteDoneEventArgs(string[] dataId)
		{
			if (dataId == null)
			{ throw new ArgumentNullException("dataId"); }

			// The array is stored by reference, not copied.
			DataId = dataId;
		}

		#endregion

		#region Eigenschaften

		/// <summary>
		/// Gibt die ids der versendeten Daten zurück
		/// </summary>
		public string[] DataId { get; private set; }

		#endregion
	}
}
