using System;

namespace AutoUpdate.AutoUpdateStorage
{
    public class AutoUpdateConfigurationSettings
    {
        private readonly object sync = new object();

        public AutoUpdateConfigurationSettings(AutoUpdateLocalSettings settings)
        {
            ReadOnly = settings;
        }

        public AutoUpdateLocalSettings ReadOnly { get; }

        /// <summary>
        /// Runs change on the settings, one caller at a time; each value is saved as it is set.
        /// </summary>
        public void Open(Action<AutoUpdateLocalSettings> change)
        {
            lock (sync)
            {
                change(ReadOnly);
            }
        }
    }
}
