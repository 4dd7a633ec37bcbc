/*
 * Persists a per-user integer setting XcId through ApplicationSettingsBase, defaulting to 777.
 */
using System.Configuration;

namespace DispManager.Components.Storage
{
	internal class MyXCUserSettings : ApplicationSettingsBase
	{
		[UserScopedSettingAttribute()]
		[DefaultSettingValueAttribute("777")]
		public int XcId
		{
			get { return (int)this["XcId"]; }
			set { this["XcId"] = value; }
		}
	}
}
