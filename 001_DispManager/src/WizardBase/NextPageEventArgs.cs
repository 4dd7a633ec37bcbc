using System;

namespace DispManager.WizardBase
{
	#region NextPageEventArgs
	/// <summary>
	/// enthält Informationen, welche Seite angezeigt werden soll
	/// </summary>
	public class NextPageEventArgs : EventArgs
	{
		private Type _pageType;

		public Type PageType
		{
			get { return _pageType; }
		}

		/// <summary>
		/// finishPage is accepted but not stored.
		/// </summary>
		public NextPageEventArgs(Type pageType, bool finishPage)
		{
			_pageType = pageType;
		}
	}
	#endregion
}
