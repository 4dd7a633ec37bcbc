/*
 * Holds per-user, persisted UI preferences: which toolbars are shown and where, the main window's
 * size, position and state, tray-icon use and interface language. Each property reads and writes
 * the ApplicationSettingsBase indexer under its own name. Its attributes mark it as user scoped
 * and give a default string, which is converted to the property's type when no saved value exists.
 */
using System;
using System.Configuration;
using System.Windows;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Indexer keys must equal the property names exactly. The base class registers each attributed
    /// property under its name, and a lookup by any other key throws
    /// SettingsPropertyNotFoundException.
    /// </summary>
    internal class MyUserSettings : ApplicationSettingsBase
    {
        //TB Settings
        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ShowDefaultTB
        {
            // The unboxing cast needs the stored object to be a bool; the default "true" is
            // already converted to bool before it reaches this getter.
            get { return (bool)this["ShowDefaultTB"]; }
            set { this["ShowDefaultTB"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ShowFormatTB
        {
            get { return (bool)this["ShowFormatTB"]; }
            set { this["ShowFormatTB"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ShowFixTextTB
        {
            get { return (bool)this["ShowFixTextTB"]; }
            set { this["ShowFixTextTB"] = value; }
        }

        /// <summary>
        /// With the defaults, the default toolbar sits at band 0 index 0, the format toolbar at
        /// band 1 index 0, and the fixed-text toolbar at band 1 index 1.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("1")]
        public Int32 FixTextTBBand
        {
            // The stored value must be an Int32 for this unboxing cast to succeed.
            get { return (Int32)this["FixTextTBBand"]; }
            set { this["FixTextTBBand"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("1")]
        public Int32 FixTextTBBandIndex
        {
            get { return (Int32)this["FixTextTBBandIndex"]; }
            set { this["FixTextTBBandIndex"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("1")]
        public Int32 FormatTBBand
        {
            get { return (Int32)this["FormatTBBand"]; }
            set { this["FormatTBBand"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public Int32 FormatTBBandIndex
        {
            get { return (Int32)this["FormatTBBandIndex"]; }
            set { this["FormatTBBandIndex"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public Int32 DefaultTBBand
        {
            get { return (Int32)this["DefaultTBBand"]; }
            set { this["DefaultTBBand"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public Int32 DefaultTBBandIndex
        {
            get { return (Int32)this["DefaultTBBandIndex"]; }
            set { this["DefaultTBBandIndex"] = value; }
        }


        //Window Settings
        [UserScopedSetting()]
        [DefaultSettingValue("800")]
        public Double WindowWidth
        {
            // The defaults open an 800 by 600 window with its top-left corner at 100, 100.
            get { return (Double)this["WindowWidth"]; }
            set { this["WindowWidth"] = (Double)value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("600")]
        public Double WindowHeight
        {
            get { return (Double)this["WindowHeight"]; }
            set { this["WindowHeight"] = (Double)value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("Normal")]
        public WindowState WindowState
        {
            // The default "Normal" is parsed into the WindowState enum by its name.
            get { return (WindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("100")]
        public Double WindowLeft
        {
            get { return (Double)this["WindowLeft"]; }
            set { this["WindowLeft"] = (Double)value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("100")]
        public Double WindowTop
        {
            get { return (Double)this["WindowTop"]; }
            set { this["WindowTop"] = (Double)value; }
        }

        /// <summary>
        /// False by default, so the tray-icon option starts off until the user changes and saves
        /// it.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool IsTrayIcon
        {
            get { return (bool)this["IsTrayIcon"]; }
            set { this["IsTrayIcon"] = (bool)value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("auto")]
        public UILang Language
        {
            // The default "auto" is converted to UILang from its string form, so UILang must
            // accept that text.
            get { return (UILang)this["Language"]; }
            set { this["Language"] = value; }
        }
    }
}
