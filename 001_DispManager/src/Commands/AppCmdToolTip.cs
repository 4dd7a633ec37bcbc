/*
 * Supplies culture-dependent tooltip texts for cut, copy and paste, read by key from one resource
 * set on every property access. The header properties combine a command text with its shortcut
 * text through GetKeyInfo.
 */
using System;
using System.Resources;

namespace DispManager.Commands
{
	/// <summary>
	/// Enthält ToolTip feste Texte. Die Texte sind abhängig von der
	/// Zielkultur
	/// </summary>
	public static class AppCmdToolTip
	{
		#region public static Interface
		public static string CutHeader
		{
			// The header is the cut text followed by the shortcut in parentheses, so text "A" and
			// key text "B" give "A (B)".
			get { return _res.GetString("cutText") + GetKeyInfo(_res.GetString("cutKeyText")); }
		}
		public static string CopyHeader
		{
			get { return _res.GetString("copyText") + GetKeyInfo(_res.GetString("copyKeyText")); }
		}
		public static string PasteHeader
		{
			get { return _res.GetString("pasteText") + GetKeyInfo(_res.GetString("pasteKeyText")); }
		}
		public static string CutInfo
		{
			get { return _res.GetString("cutInfo"); }
		}
		public static string CopyInfo
		{
			get { return _res.GetString("copyInfo"); }
		}
		public static string PasteInfo
		{
			get { return _res.GetString("pasteInfo"); }
		}
		public static string CutKeyText
		{
			get { return _res.GetString("cutKeyText"); }
		}
		public static string CopyKeyText
		{
			get { return _res.GetString("copyKeyText"); }
		}
		public static string PasteKeyText
		{
			get { return _res.GetString("pasteKeyText"); }
		}
		#endregion

		#region Private static methods
		private static string GetKeyInfo(string keyStr)
		{
			// ResourceManager.GetString returns null for a missing key, so a missing shortcut
			// entry makes the header getter throw instead of returning "A ()".
			if (keyStr == null)
			{ throw new ArgumentNullException("keyStr"); }

			return " (" + keyStr + ")";
		}
		#endregion

		#region private static fields
		private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.AppCmdToolTipRes", typeof(App).Assembly);
		#endregion
	}
}
