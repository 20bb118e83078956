using OfficeSuite.Settings;
using System;

namespace MiraLor.AutoUpdate.SilentUpdateAllowance
{
    public static class SilentUpdatePermissionWriter
    {
        /// <summary>
        /// Notes only the first receipt, so the timeout counts from the first update found.
        /// </summary>
        public static void NewUpdateReceived()
        {
            if (AutoUpdateSettings.FirstUpdateReceivedUtc == default(DateTime))
            {
                AutoUpdateSettings.FirstUpdateReceivedUtc = DateTime.UtcNow;
            }
        }

        public static void Reset()
        {
            AutoUpdateSettings.AutomaticUpdateFailuresCount = 0;
            AutoUpdateSettings.FirstUpdateReceivedUtc = default(DateTime);
        }
    }
}
