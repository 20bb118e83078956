using MiraLor;
using QuareFen.Configuration.Core.Box;
using QuareFen.Configuration.LocalStorageSettings;

namespace AutoUpdate.AutoUpdateStorage
{
    /// <summary>
    /// The updater's own local settings file (not shared with the suite's apps).
    /// </summary>
    public static class AutoUpdateConfiguration
    {
        private static readonly object sync = new object();
        private static LocalSettingsStore store;
        private static AutoUpdateConfigurationSettings settings;

        /// <summary>
        /// Opens settingsFile, closing a file opened earlier.
        /// </summary>
        public static void Load(string settingsFile)
        {
            lock (sync)
            {
                store?.Dispose();
                store = new LocalSettingsStore(settingsFile);
                settings = new AutoUpdateConfigurationSettings(new AutoUpdateLocalSettings(new InterfaceInterceptor(store)));
            }
        }

        /// <summary>
        /// Loads PathConstants.AutoUpdaterSettingFile when nothing was loaded.
        /// </summary>
        public static AutoUpdateConfigurationSettings Settings
        {
            get
            {
                lock (sync)
                {
                    if (settings == null)
                    {
                        Load(PathConstants.AutoUpdaterSettingFile);
                    }
                    return settings;
                }
            }
        }

        public static void Dispose()
        {
            lock (sync)
            {
                store?.Dispose();
                store = null;
                settings = null;
            }
        }
    }
}
