using System.Configuration;

namespace DispManager.Properties
{
    /// <summary>
    /// Application settings (defaults below, overridable in DispManager.exe.config).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>WCF connection: inactivity timeout in minutes.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public double wcfInactivityTimeout
        {
            get { return (double)this["wcfInactivityTimeout"]; }
        }

        /// <summary>WCF specific client: largest message received, in bytes.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("102400")]
        public long wcfSpecificMaxReceivedMessageSize
        {
            get { return (long)this["wcfSpecificMaxReceivedMessageSize"]; }
        }

        /// <summary>WCF specific client: write timer due time in ms.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("2000")]
        public int wcfSpecificWrTimerDue
        {
            get { return (int)this["wcfSpecificWrTimerDue"]; }
        }

        /// <summary>WCF specific client: write timeout in ms.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("60000")]
        public int wcfSpecificWrTout
        {
            get { return (int)this["wcfSpecificWrTout"]; }
        }

        /// <summary>WCF specific client: write timer repetitions.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("5")]
        public int wcfSpecificWrTimerMaxCount
        {
            get { return (int)this["wcfSpecificWrTimerMaxCount"]; }
        }

        /// <summary>WCF specific client: connection attempts.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("2")]
        public int wcfSpecificConnectMaxCount
        {
            get { return (int)this["wcfSpecificConnectMaxCount"]; }
        }

        /// <summary>Sound signals: time in ms until the relays are switched off again.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("1000")]
        public int soundRelayPeriod
        {
            get { return (int)this["soundRelayPeriod"]; }
        }
    }
}
