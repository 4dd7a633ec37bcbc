/*
 * Per-user settings for the host name and port, persisted by ApplicationSettingsBase. Values never
 * set read as localhost and 22799, and each property reads and writes the setting under its own
 * name.
 */
namespace DispManager.Components.Storage
{
  // Settings for the host side DispDataHost

  class WcfDispDataHostSettings : System.Configuration.ApplicationSettingsBase
  {
    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValueAttribute("localhost")]
    public string HostName
    {
      get
      {
        return ((string)(this["HostName"]));
      }
      set
      {
        this["HostName"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValueAttribute("22799")]
    public int Port
    {
      get
      {
        return ((int)(this["Port"]));
      }
      set
      {
        this["Port"] = value;
      }
    }
  }
}
