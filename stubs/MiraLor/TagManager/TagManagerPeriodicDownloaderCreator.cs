// Stand-in for the tag-manager service: downloads nothing; when a check is due it logs it and records the check time.
using OfficeSuite.TagManager.MsTagManager.Fetch;
using QuareFen.Logging;
using System;
using System.Threading;

namespace MiraLor.TagManager
{
    public static class TagManagerPeriodicDownloaderCreator
    {
        public static TagManagerFilePeriodicDownloader Create(string containerId, ITagManagerSettingsStorage storage)
        {
            return new TagManagerFilePeriodicDownloader(containerId, storage);
        }
    }

    public class TagManagerFilePeriodicDownloader : IDisposable
    {
        private const string TAG = "TagManager";
        private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(24);
        private static readonly TimeSpan TimerInterval = TimeSpan.FromHours(1);
        private readonly string containerId;
        private readonly ITagManagerSettingsStorage storage;
        private Timer timer;

        public TagManagerFilePeriodicDownloader(string containerId, ITagManagerSettingsStorage storage)
        {
            this.containerId = containerId;
            this.storage = storage;
        }

        /// <summary>
        /// Checks at once, then every hour; the stored time is UTC, so it is compared with UtcNow.
        /// </summary>
        public void Start()
        {
            Check();
            timer = new Timer(state => Check(), null, TimerInterval, TimerInterval);
        }

        public void Dispose()
        {
            timer?.Dispose();
            timer = null;
        }

        private void Check()
        {
            try
            {
                if (DateTime.UtcNow - storage.GetLastCheckTime() >= CheckInterval)
                {
                    Log.WriteRelease(TAG, "container {0} checked", containerId);
                    storage.SetLastCheckTime();
                }
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, "Container {0} check failed: {1}", containerId, ex.ToString());
            }
        }
    }
}
