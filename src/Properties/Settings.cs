/*
 * Keeps four user-scoped boolean settings of the launcher, each read and written through the
 * ApplicationSettingsBase indexer under a key that matches its property name. Every caller shares
 * the single Default instance, and changes reach the user's configuration file only when Save is
 * called on it.
 */
using System.Configuration;

namespace WindowsWidgets.WPF.Core.Properties
{
    /// <summary>
    /// The user's settings of the launcher, stored in the user's configuration file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads go through
        /// one lock.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Gets the one settings instance of the application.
        /// </summary>
        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LaunchOnStartup
        {
            // The indexer returns a boxed object that must be cast back; until a value is stored,
            // it is the "False" default parsed as a bool.
            get => (bool)this["LaunchOnStartup"];
            set => this["LaunchOnStartup"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool WidgetsOnTop
        {
            get => (bool)this["WidgetsOnTop"];
            set => this["WidgetsOnTop"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsDeveloperMode
        {
            get => (bool)this["IsDeveloperMode"];
            set => this["IsDeveloperMode"] = value;
        }

        /// <summary>
        /// Unlike the other three settings, this one starts as true.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsFirstRun
        {
            get => (bool)this["IsFirstRun"];
            set => this["IsFirstRun"] = value;
        }
    }
}
