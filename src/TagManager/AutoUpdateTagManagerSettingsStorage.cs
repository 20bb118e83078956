/*
 * Persists the tag manager's last check time in the auto update settings.
 */
using AutoUpdate.AutoUpdateStorage;
using OfficeSuite.TagManager.MsTagManager.Fetch;
using System;

namespace AutoUpdate.TagManager
{
    public class AutoUpdateTagManagerSettingsStorage : ITagManagerSettingsStorage
    {
        public DateTime GetLastCheckTime()
        {
            return AutoUpdateConfiguration.Settings.ReadOnly.TagManagerSettings.TagManagerLastCheckTime;
        }

        public void SetLastCheckTime()
        {
            AutoUpdateConfiguration.Settings.Open(settings =>
            {
                // Always stored as the current UTC time.
                settings.TagManagerSettings.TagManagerLastCheckTime = DateTime.UtcNow;
            });
        }
    }
}
