/*
 * A timer calls CheckForUpdate on a thread-pool thread. ReadFeed downloads the appcast, picks the
 * newest enclosure and compares it with the running and skipped versions. On success it stores the
 * version, the silent flag and the installer url for RunInstaller, and UpdateFound is raised.
 * CheckForUpdateExecuted is raised after the check even when ReadFeed threw. RunInstaller and
 * SkipThisUpdate use the values that the last successful ReadFeed set.
 */
using AutoUpdate;
using NetSparkle;
using OfficeSuite.Settings;
using QuareFen.Logging;
using MiraLor.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace MiraLor.AutoUpdate
{
    /// <summary>
    /// Checks a NetSparkle appcast for a newer version, at once and then every 4 hours, and runs
    /// the installer of the update found.
    /// </summary>
    public class AutoUpdateService
    {
        static readonly string TAG = "AutoUpdateService";
        static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        /// <summary>
        /// Period of the timer; the first check runs with no delay.
        /// </summary>
        static readonly TimeSpan CheckInterval = TimeSpan.FromHours(4);
        private readonly string updatesUrl;
        private readonly ISharedSettingsRepository repository;
        /// <summary>
        /// Null while stopped. StartService replaces it and StopService disposes it.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// The enclosure's url attribute from the last update found; it may be relative and is
        /// resolved against the feed in RunInstaller.
        /// </summary>
        private string _installerUrl;

        public AutoUpdateService(string updatesUrl, ISharedSettingsRepository repository)
        {
            this.updatesUrl = updatesUrl;
            this.repository = repository;
        }

        public event Action UpdateFound;

        public event EventHandler<CheckForUpdateExecutedEventArgs> CheckForUpdateExecuted;

        public bool SilentUpdate { get; set; }

        public bool RelaunchAfterUpdate { get; set; }

        public string UpdateVersion { get; private set; }

        public bool SilentInstallSupported { get; private set; }

        public bool StartService()
        {
            // Disposing any running timer first means a second StartService call does not leave
            // two timers checking.
            StopService();
            Log.WriteRelease(TAG, "Checking for updates every {0} hours.", CheckInterval.TotalHours);
            _timer = new Timer(state => CheckForUpdate(), null, TimeSpan.Zero, CheckInterval);
            return true;
        }

        public void StopService()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void SkipThisUpdate()
        {
            Log.WriteRelease(TAG, "Skipping update {0}.", UpdateVersion);
            // The stored string is compared in ReadFeed with later feed versions, and both come
            // from Version.ToString after the same normalization.
            repository.Get<IAutoUpdateSettings>().SkippedVersion = UpdateVersion;
        }

        /// <summary>
        /// Downloads the installer of the update found into the temp folder and starts it; a
        /// failure is logged.
        /// </summary>
        public void RunInstaller()
        {
            try
            {
                // A relative enclosure url is taken relative to the feed.
                Uri installerUri = new Uri(new Uri(updatesUrl), _installerUrl);
                string fileName = Path.GetFileName(installerUri.LocalPath);
                string installerPath = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "QuareFenSetup.exe" : fileName);
                using (var client = new WebClient())
                {
                    // DownloadFile writes to installerPath, replacing a file of the same name left
                    // in the temp folder.
                    client.DownloadFile(installerUri, installerPath);
                }

                // Null entries are dropped so no stray spaces remain: both flags give "/silent
                // /relaunch", relaunch only gives "/relaunch", and neither gives an empty string.
                string arguments = string.Join(" ", new[] { SilentUpdate ? "/silent" : null, RelaunchAfterUpdate ? "/relaunch" : null }
                    .Where(argument => argument != null));
                Log.WriteRelease(TAG, "Starting installer {0} {1}", installerPath, arguments);
                Process.Start(installerPath, arguments);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, "Failed to run installer: {0}", ex.ToString());
            }
        }

        private void CheckForUpdate()
        {
            // Stays false when ReadFeed throws, so a failed check raises no UpdateFound.
            bool updateFound = false;
            try
            {
                updateFound = ReadFeed();
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, "Check for update failed: {0}", ex.ToString());
            }

            if (updateFound)
            {
                UpdateFound?.Invoke();
            }
            CheckForUpdateExecuted?.Invoke(this, new CheckForUpdateExecutedEventArgs(DateTime.UtcNow));
        }

        /// <summary>
        /// Takes the item with the highest sparkle:version; true when it is newer than the running
        /// version and was not skipped.
        /// </summary>
        private bool ReadFeed()
        {
            string feed;
            using (var client = new WebClient())
            {
                feed = client.DownloadString(updatesUrl);
            }

            // Only unnamespaced item elements whose enclosure carries sparkle:version count.
            // Ordering by parsed Version puts "1.10" above "1.9", unlike a string sort. An
            // unparsable version throws out of ReadFeed, and the check is logged as failed.
            XElement enclosure = XDocument.Parse(feed).Descendants("item")
                .Select(item => item.Element("enclosure"))
                .Where(element => element?.Attribute(SparkleNamespace + "version") != null)
                .OrderByDescending(VersionOf)
                .FirstOrDefault();
            if (enclosure == null)
            {
                Log.WriteRelease(TAG, "No versions in the update feed.");
                return false;
            }

            Version version = VersionOf(enclosure);
            IAutoUpdateSettings settings = repository.Get<IAutoUpdateSettings>();
            // Both sides are normalized because System.Version ranks a missing component below
            // zero, so 2.1 sorts below 2.1.0.0.
            if (version <= VersionHelper.AddZeroRevisionIfNotSpecified(ApplicationUtils.GetCurrentApplicationVersion()) ||
                version.ToString() == settings.SkippedVersion)
            {
                Log.WriteRelease(TAG, "No new update: latest {0}, skipped {1}.", version, settings.SkippedVersion);
                return false;
            }

            UpdateVersion = version.ToString();
            // A missing or unparsable attribute gives false; "True" and "true" both give true.
            SilentInstallSupported = bool.TryParse((string)enclosure.Attribute(SparkleNamespace + "silent"), out bool silent) && silent;
            _installerUrl = (string)enclosure.Attribute("url");
            // The found version is also written to the shared settings as the pending one.
            settings.PendingUpdateVersion = UpdateVersion;
            Log.WriteRelease(TAG, "Update {0} found, silent install supported: {1}.", UpdateVersion, SilentInstallSupported);
            return true;
        }

        private static Version VersionOf(XElement enclosure)
        {
            return VersionHelper.AddZeroRevisionIfNotSpecified(Version.Parse((string)enclosure.Attribute(SparkleNamespace + "version")));
        }
    }
}
