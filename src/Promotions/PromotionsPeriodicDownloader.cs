/*
 * Keeps the local promotions store in step with the remote service on a schedule. Start checks
 * right away whether the poll interval has passed since the last recorded download, downloads if
 * it has, then starts a repeating timer that runs the same check on each tick. A download records
 * its time first, syncs promotions, on Windows 10 or later fetches images for unpresented
 * promotions and deletes images of obsolete ones, and raises NewPromotionsDownloaded only when a
 * downloaded promotion is still unpresented. The last download time is persisted, so the interval
 * spans restarts.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using MSAppExtensions = MiraLor.Utils;
using MiraLor.Promotions;
using MiraLor.Logging;
using QuareFen.Logging;
using MiraLor;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiraLor.Utils;
namespace AutoUpdate.Promotions
{
    /// <summary>
    /// Downloads promotions periodically from the remote service.
    /// Timer logic: a timer with an interval of 10 minutes (or the poll interval, if it is shorter) is started when the client is started.
    /// 1. On Timer tick => download the promotions if the specified poll interval is elapsed since the last download (check the last download date time)
    /// 2. On Application startup => Start the timer and download the promotions if the poll interval is elapsed
    /// </summary>
    class PromotionsPeriodicDownloader
    {
        /// <summary>
        /// Tick period: ten minutes by default, lowered to the poll interval in the constructor.
        /// Example: a 5-minute poll interval gives 5-minute ticks; a 60-minute one keeps 10-minute
        /// ticks, and a download happens on the first tick at least 60 minutes after the last one.
        /// </summary>
        private readonly double _timerIntervalMs = TimeSpan.FromMinutes(10).TotalMilliseconds;
        private readonly double _pollIntervalMs;
        private Timer _promotionsPollTimer;
        private PromotionsXmlSerializer _promotionsSerializer;
        private readonly PromotionsSynchronizer _promotionsSynchronizer;
        private DateTime _lastDownloadTime;
        private static readonly string TAG = nameof(PromotionsPeriodicDownloader);

        public PromotionsPeriodicDownloader(PromotionsXmlSerializer promotionsSerializer, double pollIntervalMs)
        {
            _promotionsSerializer = promotionsSerializer ?? throw new System.ArgumentNullException(nameof(promotionsSerializer));

            _pollIntervalMs = pollIntervalMs;

            if (_timerIntervalMs > _pollIntervalMs)
            {
                _timerIntervalMs = _pollIntervalMs;
            }

            _promotionsSynchronizer = new PromotionsSynchronizer(MiraLor.MSConnect.MSConnect.Instance.Api,
                _promotionsSerializer, new MiraLor.Logging.Logger());

            // Loaded from settings, so a restart within the poll interval does not trigger another
            // download.
            _lastDownloadTime = PromotionsSettings.LastPromotionDownloadTime;
        }

        public event EventHandler NewPromotionsDownloaded;

        public void Start()
        {
            bool downloadPromotions = ShouldDownloadPromotions();

            if (downloadPromotions)
            {
                // The timer starts only once the initial download task has completed; the
                // continuation runs however that task ended.
                DownloadPromotionsAsync().ContinueWith((task) =>
                {
                    // Star the poll timer, wait a timeout time and check again for promotions
                    StartTimer(_timerIntervalMs);
                });
            }
            else
            {
                // Start the poll timer, wait a timeout time and check again for promotions
                StartTimer(_timerIntervalMs);
            }
        }

        public void Stop()
        {
            _promotionsPollTimer?.Stop();
            _promotionsPollTimer?.Dispose();
        }

        private void OnNewPromotionsAvailable(EventArgs args)
        {
            NewPromotionsDownloaded?.Invoke(this, args);
        }

        private void PollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ticks come more often than the poll interval, so most of them do nothing; the
            // download task is not awaited here and catches its own errors.
            if (ShouldDownloadPromotions())
            {
                DownloadPromotionsAsync();
            }
        }

        private bool ShouldDownloadPromotions()
        {
            var nowUtc = DateTime.UtcNow;
            // Example: last download at 09:00 UTC, now 10:05 UTC, 60-minute interval: 3,900,000 ms
            // is at least 3,600,000, so a download is due.
            double downloadSpanMs = (nowUtc - _lastDownloadTime).TotalMilliseconds;
            // If the time since the last download has reached the poll interval then the promotions should be downloaded
            return downloadSpanMs >= _pollIntervalMs;
        }

        private async Task DownloadPromotionsAsync()
        {
            try
            {
                // The time is stored before the sync, so a failed sync still counts as an attempt
                // and the next one waits a full poll interval.
                _lastDownloadTime = DateTime.UtcNow;
                await PromotionsSettings.SetLastPromotionDownloadTime(_lastDownloadTime);

                await DownloadPromotionsCoreAsync(System.Threading.CancellationToken.None);
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, e.ToString());
                Log.WriteRelease(TAG, "Promotions download failed.");
            }
        }

        private async Task DownloadPromotionsCoreAsync(System.Threading.CancellationToken cancellationToken)
        {
            PromoSyncResult promotionsResult = await _promotionsSynchronizer.Sync(cancellationToken);

            if (Windows10Detector.IsWindows10OrHigher())
            {
                // Images are fetched before the event is raised, so toasts built afterwards can
                // point at local files named after each promotion Id.
                await DownloadPromotionsImages(promotionsResult.DownloadedPromos.Where(promo => !promo.IsPresented).ToList());
                RemoveObsoletePromotionsImages(promotionsResult.ObsoletePromos);
            }

            // Downloads in which every promotion is already presented raise no event.
            bool shouldNotifyNewPromotions = promotionsResult.DownloadedPromos.Any(promotion => !promotion.IsPresented);

            // Notify only if we have other promotions that we need to present.
            if (shouldNotifyNewPromotions)
            {
                OnNewPromotionsAvailable(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each deletion is handled on its own: a rejected path or an IO error for one promotion is
        /// logged and the loop moves on.
        /// </summary>
        private void RemoveObsoletePromotionsImages(IEnumerable<Promotion> promotions)
        {
            foreach (var promo in promotions)
            {
                try
                {
                    var promoFilePath = Path.Combine(PathConstants.ToastImageLocalDirectory, promo.Id);
                    if (!IsInImageDirectory(promoFilePath))
                    {
                        Log.WriteRelease(TAG, "Promotion notification image delete failed.");
                        continue;
                    }
                    File.Delete(promoFilePath);
                }
                catch
                {
                    Log.WriteRelease(TAG, "Promotion notification image delete failed.");
                }
            }
        }

        private async Task DownloadPromotionsImages(IEnumerable<Promotion> promotions)
        {
            foreach (var promo in promotions)
            {
                // An empty Id would make the file path the image directory itself, so such
                // promotions are skipped.
                if (string.IsNullOrEmpty(promo.Id))
                {
                    Log.WriteRelease(TAG, "Promotion notification image download failed.");
                    continue;
                }

                var promoFilePath = Path.Combine(PathConstants.ToastImageLocalDirectory, promo.Id);

                if (!IsInImageDirectory(promoFilePath))
                {
                    Log.WriteRelease(TAG, "Promotion notification image download failed.");
                    continue;
                }

                await TrySaveImageLocally(promo.Payload.ToastImageUri, promoFilePath);
            }
        }

        /// <summary>
        /// Resolves both paths to full form and requires the file to lie strictly inside the image
        /// directory. Example: with directory C:\img, C:\img\42 passes, C:\img itself fails the
        /// length test, and C:\img\..\x resolves to C:\x and fails. An empty directory setting
        /// falls back to the current directory; any exception gives false.
        /// </summary>
        private static bool IsInImageDirectory(string filePath)
        {
            try
            {
                var imageDirectory = PathConstants.ToastImageLocalDirectory;
                var baseDirectory = string.IsNullOrEmpty(imageDirectory)
                    ? Directory.GetCurrentDirectory()
                    : Path.GetFullPath(imageDirectory);
                // The trailing separator keeps a sibling such as C:\img2\x from matching the
                // prefix C:\img.
                baseDirectory = baseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                var fullPath = Path.GetFullPath(filePath);
                return fullPath.Length > baseDirectory.Length &&
                       fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any failure, such as an unreachable URL or an unwritable directory, is logged and gives
        /// false; the caller does not check the result, so one bad image does not stop the rest.
        /// </summary>
        private async Task<bool> TrySaveImageLocally(string imageUrl, string filePath)
        {
            try
            {
                var directory = Path.GetDirectoryName(filePath);
                EnsureDirectoryCreated(directory);

                using (var webClient = new WebClient())
                {
                    var imagePath = Path.Combine(directory, filePath);
                    await webClient.DownloadFileTaskAsync(imageUrl, imagePath);
                }

                return true;
            }
            catch
            {
                Log.WriteRelease(TAG, "Promotion notification image download failed.");
            }

            return false;
        }

        private void EnsureDirectoryCreated(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Repeating timer; each Elapsed runs PollTimer_Elapsed on a thread-pool thread.
        /// </summary>
        private void StartTimer(double pollIntervalMs)
        {
            _promotionsPollTimer = new Timer(pollIntervalMs)
            {
                AutoReset = true
            };
            _promotionsPollTimer.Elapsed += PollTimer_Elapsed;
            _promotionsPollTimer.Start();
        }
    }
}
