using MiraLor.AutoUpdate;
using System;
using System.ComponentModel;

namespace OfficeSuite.Settings
{
    /// <summary>
    /// Update state shared by the updater and the suite's apps through the shared settings file.
    /// </summary>
    public interface IAutoUpdateSettings
    {
        [DefaultValue(AutoUpdateType.Automatically)]
        AutoUpdateType AutoInstallUpdatesType { get; set; }

        bool StartSynchronizerOnNextLaunch { get; set; }

        string PendingUpdateVersion { get; set; }

        uint AutomaticUpdateFailuresCount { get; set; }

        string InstallingVersion { get; set; }

        string VersionBeforeUpdate { get; set; }

        bool PendingAutomaticUpdate { get; set; }

        bool IsManualUpdateForced { get; set; }

        DateTime LastCheckForUpdateUtc { get; set; }

        DateTime LastInstallTime { get; set; }

        string UpdateChannel { get; set; }

        string SkippedVersion { get; set; }

        DateTime FirstUpdateReceivedUtc { get; set; }

        /// <summary>
        /// Written by a suite app when it closes.
        /// </summary>
        DateTime LastApplicationClosedUtc { get; set; }
    }
}
