/*
 * Exposes one persisted string setting through the Plugin.Settings cross-platform store. The value
 * is kept under a fixed key and reads back as an empty string when nothing has been saved.
 */
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace GalbeRio.Client.Helpers
{
    public static class Settings
    {
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
            }
            set
            {
                // Each set overwrites whatever value was stored under the same key.
                AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
            }
        }

    }
}
