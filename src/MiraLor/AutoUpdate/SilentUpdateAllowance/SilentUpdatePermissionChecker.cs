/*
 * Reads the failure count and the first-receipt time from AutoUpdateSettings and turns them into a
 * SilentUpdateData verdict; the failure check runs first, so its reason wins when both limits are
 * passed.
 */
using OfficeSuite.Settings;
using System;

namespace MiraLor.AutoUpdate.SilentUpdateAllowance
{
    /// <summary>
    /// Falls back to manual updates once silent installs failed too often, or once an update has
    /// waited longer than the allowed minutes since it was first received.
    /// </summary>
    public class SilentUpdatePermissionChecker
    {
        private readonly int switchToManualUpdateInMinutes;
        private readonly uint allowedAutomaticUpdateFailuresCount;

        public SilentUpdatePermissionChecker(int switchToManualUpdateInMinutes, uint allowedAutomaticUpdateFailuresCount)
        {
            this.switchToManualUpdateInMinutes = switchToManualUpdateInMinutes;
            this.allowedAutomaticUpdateFailuresCount = allowedAutomaticUpdateFailuresCount;
        }

        public SilentUpdateData ShouldDisableSilentUpdate()
        {
            // A limit of 0 disables silent updates from the start; a limit of 3 trips once three
            // failures are recorded.
            if (AutoUpdateSettings.AutomaticUpdateFailuresCount >= allowedAutomaticUpdateFailuresCount)
            {
                return new SilentUpdateData { ShouldDisableUpdate = true, FallbackReason = "AutomaticUpdateFailures" };
            }

            DateTime firstUpdateReceivedUtc = AutoUpdateSettings.FirstUpdateReceivedUtc;
            // default(DateTime) means no update is pending, so there is no timeout; with a limit
            // of 10,080, an update received 10,081 minutes ago times out but one received exactly
            // 10,080 minutes ago does not.
            if (firstUpdateReceivedUtc != default(DateTime) &&
                (DateTime.UtcNow - firstUpdateReceivedUtc).TotalMinutes > switchToManualUpdateInMinutes)
            {
                return new SilentUpdateData { ShouldDisableUpdate = true, FallbackReason = "UpdateTimeout" };
            }

            return new SilentUpdateData { ShouldDisableUpdate = false, FallbackReason = null };
        }
    }
}
