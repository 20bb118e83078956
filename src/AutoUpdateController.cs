/*
 * Decides when and how an available application update is installed, persisting state in
 * AutoUpdateSettings across runs. It wraps AutoUpdateService: when the service reports an update,
 * the controller either schedules a silent install once every product app and the synchronizer
 * process have exited, or shows a toast (Windows 10 or later) or a tray balloon that lets the user
 * start the installer. Just before the installer runs, InstallUpdate records the old version, the
 * target version and the time. On the next Start, CheckUpdateResult compares those values with the
 * running version to log success, cancellation or failure. Construct it, call Start with the
 * installer's last result, and call Stop to end the service.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.AutoUpdate.SilentUpdateAllowance;
using MiraLor.MSConnect;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using forms = System.Windows.Forms;

namespace AutoUpdate
{
    public class AutoUpdateController
    {
        /// <summary>
        /// Counted as running only when checkSynchronizer is set. When it is the only process left,
        /// it is asked to close through a named event.
        /// </summary>
        const string SynchronizerProcessName = "MobiDrive";
        /// <summary>
        /// Toast action arguments that ToastActivated matches against. Install is always offered;
        /// Skip is offered only when canSkipUpdates is set.
        /// </summary>
        const string ToastInstallActionArgument = "install";
        const string ToastSkipActionArgument = "skip";
        static readonly string TAG = "AutoUpdaterController";
        private readonly AutoUpdateService _autoUpdateService;
        private readonly forms.NotifyIcon _notifyIcon = new forms.NotifyIcon();
        private readonly IEnumerable<string> productApps;
        private readonly bool checkSynchronizer;
        private readonly string balloonIconPath;
        private readonly string updateAvailableStringKey;
        private readonly string updateAvailableToolTipStringKey;
        private readonly IGA4Analytics ga4Analytics;
        private readonly bool canSkipUpdates;
        /// <summary>
        /// AlreadyTriedToInstallThisUpdate blocks a new silent attempt for the same version inside
        /// this window.
        /// </summary>
        private readonly TimeSpan SameUpdateNextInstallAttemptInterval = TimeSpan.FromHours(12);

        /// <summary>
        /// True while subscribed to ApplicationClosed and waiting for apps to exit. It keeps a
        /// second wait from being registered and tells CancelSilentInstall whether there is
        /// anything to undo.
        /// </summary>
        private bool _startInstallerOnAllWindowsClosed;
        /// <summary>
        /// Starts true, so an activation that arrives before any toast is shown is ignored.
        /// ShowToastNotification sets it to false, and the first activation of that toast sets it
        /// back to true.
        /// </summary>
        private bool _toastActivated = true;
        /// <summary>
        /// The last toast shown, kept so HideToastNotification can remove it. It is null until the
        /// first toast.
        /// </summary>
        private object _toastNotificationFor8;
        private SilentUpdatePermissionChecker _silentUpdatePermissionChecker;

        public event UpdateTypeChangedDelegate UpdateTypeChanged;

        public event EventHandler InstallerStarted;

        public bool IsStarted
        {
            get; private set;
        }

        /// <summary>
        /// Sets SilentUpdate from the current setting, subscribes to the service's events and
        /// registers for setting changes. The registration passes the SynchronizationContext that
        /// is current when the constructor runs.
        /// </summary>
        public AutoUpdateController(
            uint allowedAutomaticUpdateFailuresCount,
            string updatesUrl,
            IEnumerable<string> productApps,
            bool checkSynchronizer,
            string balloonIconPath,
            string updateAvailableStringKey,
            string updateAvailableToolTipStringKey,
            bool canSkipUpdates,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository)
        {
            // Decides whether silent updates should fall back to manual, from a configured number
            // of minutes and the allowed count of automatic-install failures.
            _silentUpdatePermissionChecker = new SilentUpdatePermissionChecker(
                AppConfiguration.SwithToManualUpdateInMinutes,
                allowedAutomaticUpdateFailuresCount);

            _autoUpdateService = new AutoUpdateService(updatesUrl, sharedSettingsRepository);
            _autoUpdateService.RelaunchAfterUpdate = true;
            _autoUpdateService.SilentUpdate = AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatically;
            _autoUpdateService.UpdateFound += UpdateService_UpdateFound;
            _autoUpdateService.CheckForUpdateExecuted += UpdateService_CheckForUpdateExecuted;

            sharedSettingsRepository.SubscribeForNotifications<IAutoUpdateSettings>(UpdateSettings_PropertyChanged, SynchronizationContext.Current);

            Log.WriteRelease(TAG, "Auto update controller initialized.");

            this.productApps = productApps;
            this.checkSynchronizer = checkSynchronizer;
            this.balloonIconPath = balloonIconPath;
            this.updateAvailableStringKey = updateAvailableStringKey;
            this.updateAvailableToolTipStringKey = updateAvailableToolTipStringKey;
            this.ga4Analytics = ga4Analytics;
            this.canSkipUpdates = canSkipUpdates;
        }

        public void Start(string lastResult)
        {
            Log.WriteRelease(TAG, "Starting auto update service.");
            // Hides any update toast or balloon when the application exits.
            Application.Current.Exit += App_Exit;
            AutoUpdateSettings.PendingUpdateVersion = string.Empty;

            CheckUpdateResult(lastResult);
            AutoUpdateSettings.PendingAutomaticUpdate = false;

            // When fallback is required, silent mode is switched off before the service starts, so
            // the service starts in manual mode.
            SilentUpdateData silentUpdateData = _silentUpdatePermissionChecker.ShouldDisableSilentUpdate();
            if (silentUpdateData.ShouldDisableUpdate)
            {
                AutoUpdateSettings.IsManualUpdateForced = true;
                _autoUpdateService.SilentUpdate = false;
            }
            // IsStarted reflects what StartService returns, not merely that Start was called.
            IsStarted = _autoUpdateService.StartService();
            Log.WriteRelease(TAG, "Auto update service started.");
        }

        public void Stop()
        {
            _autoUpdateService.StopService();
            IsStarted = false;
        }

        protected void OnInstallerStarted()
        {
            InstallerStarted?.Invoke(this, EventArgs.Empty);
        }

        private void CheckUpdateResult(string lastResult)
        {
            string installingVersion = AutoUpdateSettings.InstallingVersion;
            // Nothing happens when no install was recorded or the recorded text is not a valid
            // version.
            if (!string.IsNullOrEmpty(installingVersion) && Version.TryParse(installingVersion, out Version insVersion))
            {
                // Normalized so that a recorded version with three parts still matches the app's
                // four-part version string.
                installingVersion = VersionHelper.AddZeroRevisionIfNotSpecified(insVersion).ToString();
                if (installingVersion == ApplicationUtils.GetApplicationVersion())
                {
                    string initialVersion = AutoUpdateSettings.VersionBeforeUpdate;
                    MSGA4Analytics.TrackEvent(
                        SystemEvents.ApplicationUpdated,
                        new Dictionary<System.Enum, object>()
                        {
                            { EventParameter.AppVersion, initialVersion},
                            { EventParameter.NewAppVersion, ApplicationUtils.GetApplicationVersion()}
                        });
                    Log.WriteRelease("AutoUpdateController", "Successfully updated {0} to {1}.", initialVersion, installingVersion);
                    AutoUpdateSettings.InstallingVersion = string.Empty;
                    AutoUpdateSettings.VersionBeforeUpdate = string.Empty;
                    SilentUpdatePermissionWriter.Reset();

                }
                else
                {
                    string currentVersion = ApplicationUtils.GetApplicationVersion();
                    // With an empty lastResult, nothing is logged or counted. InstallingVersion is
                    // kept on every non-matching path, so AlreadyTriedToInstallThisUpdate can
                    // still see it.
                    if (!string.IsNullOrEmpty(lastResult))
                    {
                        // These two results are logged as a cancellation and leave the failure
                        // count unchanged.
                        if (lastResult.Equals("0") || lastResult.Equals("-2147023294"))
                        {
                            Log.WriteRelease("AutoUpdateController", "Update from {0} to {1} cancelled.", currentVersion, installingVersion);
                        }
                        else
                        {
                            // Only a failure of a pending automatic install raises the count.
                            // Failures of manual installs are only logged.
                            if (AutoUpdateSettings.PendingAutomaticUpdate)
                            {
                                AutoUpdateSettings.AutomaticUpdateFailuresCount += 1;
                            }
                            Log.WriteRelease("AutoUpdateController", "Update from {0} to {1} failed with error {2}.", currentVersion, installingVersion, lastResult);
                        }
                    }
                }
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            HideNotificationForNewUpdate();
        }

        public bool IsUpdateDisabled()
        {
            return AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Disabled;
        }

        /// <summary>
        /// Fills the localized template with the version the service reports as available.
        /// </summary>
        string GetUpdateNotificationText()
        {
            return string.Format(LocalizersRegistry.Localize(updateAvailableStringKey),
                _autoUpdateService.UpdateVersion);
        }

        /// <summary>
        /// Exceptions from the toast are logged and swallowed, so a failed toast shows nothing.
        /// There is no fallback to the balloon on that path.
        /// </summary>
        private void ShowNotificationForNewUpdate()
        {
            if (Windows10Detector.IsWindows10OrHigher())
            {
                try
                {
                    ShowToastNotification();
                }
                catch (Exception ex)
                {
                    Log.WriteRelease("AutoUpdateController", "Failed to display toast notification for update with exception: {0}", ex.ToString());
                }
            }
            else
            {
                ShowBalloonNotification(balloonIconPath);
            }
        }

        private void HideNotificationForNewUpdate()
        {
            if (Windows10Detector.IsWindows10OrHigher())
            {
                HideToastNotification();
            }
            else
            {
                HideBalloonNotification();
            }
        }

        /// <summary>
        /// Reuses the single NotifyIcon. The stream is disposed once the new icon is built from it,
        /// and the previous icon is disposed only after the replacement is assigned. The balloon is
        /// shown with a 20000 ms timeout hint.
        /// </summary>
        private void ShowBalloonNotification(string iconPath)
        {
            Log.WriteRelease(TAG, "Show notification for update.");

            string updateText = GetUpdateNotificationText();
            _notifyIcon.BalloonTipTitle = "QuareFen";
            _notifyIcon.BalloonTipText = updateText;
            _notifyIcon.Text = string.Format(LocalizersRegistry.Localize(updateAvailableToolTipStringKey));
            System.Drawing.Icon previousIcon = _notifyIcon.Icon;
            using (System.IO.Stream iconStream = Application.GetResourceStream(new Uri(iconPath, UriKind.Relative)).Stream)
            {
                _notifyIcon.Icon = new System.Drawing.Icon(iconStream);
            }
            previousIcon?.Dispose();
            // Removed before adding so each handler is subscribed once, however often the balloon
            // is shown.
            _notifyIcon.BalloonTipClicked -= NotifyIcon_Click;
            _notifyIcon.BalloonTipClicked += NotifyIcon_Click;
            _notifyIcon.Click -= NotifyIcon_Click;
            _notifyIcon.Click += NotifyIcon_Click;
            _notifyIcon.DoubleClick -= NotifyIcon_Click;
            _notifyIcon.DoubleClick += NotifyIcon_Click;
            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(20000, "QuareFen", updateText, forms.ToolTipIcon.Info);
        }

        /// <summary>
        /// Only hides the tray icon. Its handlers stay attached and are re-added without duplicates
        /// on the next show.
        /// </summary>
        private void HideBalloonNotification()
        {
            _notifyIcon.Visible = false;
        }

        /// <summary>
        /// Does nothing if no toast has been shown yet. Errors while hiding are logged at debug
        /// level only.
        /// </summary>
        private void HideToastNotification()
        {
            Log.WriteRelease(TAG, "Remove toast notification.");
            try
            {
                var toastNotification = _toastNotificationFor8 as Windows.UI.Notifications.ToastNotification;
                if (toastNotification is not null)
                {
                    Microsoft.Toolkit.Uwp.Notifications.DesktopNotificationManagerCompat.CreateToastNotifier()
                        .Hide(toastNotification);
                }
            }
            catch (Exception ex)
            {
                Log.WriteDebug(TAG, "Failed to remove toast notification\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Hides the previous toast first, so at most one update toast is tracked. _toastActivated
        /// is cleared just before Show, so the first activation of this new toast is acted on.
        /// </summary>
        private void ShowToastNotification()
        {
            HideToastNotification();

            Log.WriteRelease(TAG, "Show toast notification for update.");
            Windows.UI.Notifications.ToastNotification toastNotification = CreateUpdateToastNotification();
            toastNotification.Activated += ToastActivated;
            toastNotification.Dismissed += ToastDismissed;
            toastNotification.Failed += ToastFailed;

            _toastNotificationFor8 = toastNotification;

            _toastActivated = false;
            Microsoft.Toolkit.Uwp.Notifications.DesktopNotificationManagerCompat.CreateToastNotifier().Show(toastNotification);
            Log.WriteRelease(TAG, "Toast notification for update displayed.");
        }

        /// <summary>
        /// Both actions bring the app to the foreground. The Skip button is added only when
        /// canSkipUpdates is set.
        /// </summary>
        Windows.UI.Notifications.ToastNotification CreateUpdateToastNotification()
        {
            string updateText = GetUpdateNotificationText();
            var installAction = new Notifications.ToastAction(LocalizersRegistry.Localize("InstallButton"), ToastInstallActionArgument)
            {
                ActivationType = Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Foreground
            };
            var actions = new List<Notifications.ToastAction> { installAction };

            if (canSkipUpdates)
            {
                var skipAction = new Notifications.ToastAction(LocalizersRegistry.Localize("SkipButton"), ToastSkipActionArgument)
                {
                    ActivationType = Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Foreground
                };

                actions.Add(skipAction);
            }

            var toastDetails = new Notifications.ToastNotificationDetails("QuareFen", updateText)
            {
                ToastActions = actions
            };

            return new Notifications.ToastNotificationCreator().Create(toastDetails);
        }

        /// <summary>
        /// Acts once per shown toast. The install argument, and any unrecognized or empty argument
        /// (for example a click on the toast body), start the installer. Skip tells the service to
        /// skip this version and clears PendingUpdateVersion.
        /// </summary>
        public void ToastActivated(string action)
        {
            if (_toastActivated == false) // Workaround for event fired twice
            {
                Log.WriteRelease(TAG, "Toast activated with action {0}", action);
                _toastActivated = true;

                if (action == ToastInstallActionArgument)
                {
                    InstallUpdate(false);
                }
                else if (action == ToastSkipActionArgument)
                {
                    _autoUpdateService.SkipThisUpdate();
                    AutoUpdateSettings.PendingUpdateVersion = string.Empty;
                }
                else
                {
                    InstallUpdate(false);
                }
            }
            else
            {
                Log.WriteRelease(TAG, "Toast already activated");
            }
        }

        /// <summary>
        /// If the event args are not ToastActivatedEventArgs, the action stays empty, which the
        /// public overload treats as install.
        /// </summary>
        private void ToastActivated(Windows.UI.Notifications.ToastNotification sender, object e)
        {
            Log.WriteRelease(TAG, "Toast activated");
            string action = string.Empty;

            if (e is Windows.UI.Notifications.ToastActivatedEventArgs arguments)
            {
                action = arguments.Arguments;
            }

            ToastActivated(action);
        }

        /// <summary>
        /// A reason not listed here is logged as an empty string.
        /// </summary>
        private void ToastDismissed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastDismissedEventArgs e)
        {
            string toastDismissalReason = "";
            switch (e.Reason)
            {
                case Windows.UI.Notifications.ToastDismissalReason.ApplicationHidden:
                    toastDismissalReason = "The app hid the toast using ToastNotifier.Hide";
                    break;

                case Windows.UI.Notifications.ToastDismissalReason.UserCanceled:
                    toastDismissalReason = "The user dismissed the toast";
                    break;

                case Windows.UI.Notifications.ToastDismissalReason.TimedOut:
                    toastDismissalReason = "The toast has timed out";
                    break;
            }

            Log.WriteDebug(TAG, toastDismissalReason);
        }

        private void ToastFailed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastFailedEventArgs e)
        {
            Log.WriteRelease(TAG, "Failed to show toast notification. Reason: {0}", e.ErrorCode.ToString());
        }

        /// <summary>
        /// Shared by balloon click, icon click and double click. Each one starts the installer in
        /// non-silent mode.
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            InstallUpdate(false);
        }

        /// <summary>
        /// Reacts only to a change of AutoInstallUpdatesType. It clears the recorded install
        /// attempt and the pending state, so a previous attempt neither blocks a retry nor is
        /// reported at the next start. It then stops any wait for apps to close when the mode is no
        /// longer automatic, hides the notification unless manual install still applies, and syncs
        /// the service's silent flag before raising UpdateTypeChanged.
        /// </summary>
        private void UpdateSettings_PropertyChanged(IEnumerable<string> propertiesChanged)
        {
            if (propertiesChanged.Any(p => p == nameof(IAutoUpdateSettings.AutoInstallUpdatesType)))
            {
                AutoUpdateSettings.VersionBeforeUpdate = string.Empty;
                AutoUpdateSettings.InstallingVersion = string.Empty;
                AutoUpdateSettings.PendingUpdateVersion = string.Empty;
                AutoUpdateSettings.PendingAutomaticUpdate = false;

                if (AutoUpdateSettings.AutoInstallUpdatesType != AutoUpdateType.Automatically)
                {
                    // Stop all pending silent updates.
                    // Manual download can still be performed.
                    CancelSilentInstall();
                }

                if (!ShouldInstallManually())
                {
                    HideNotificationForNewUpdate();
                }

                _autoUpdateService.SilentUpdate = AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatically;
                UpdateTypeChanged?.Invoke();
            }
        }

        /// <summary>
        /// The pending flag is set before the permission writer is told about the new update and
        /// before the update is handled.
        /// </summary>
        private void UpdateService_UpdateFound()
        {
            SetAutomaticUpdateExistence();
            SilentUpdatePermissionWriter.NewUpdateReceived();
            HandleAvailableUpdate();
        }

        /// <summary>
        /// Stores the check time in UTC; only the log line is converted to local time.
        /// </summary>
        private void UpdateService_CheckForUpdateExecuted(object sender, NetSparkle.CheckForUpdateExecutedEventArgs e)
        {
            Log.WriteRelease(TAG, "Checked for update: {0}.", e.DateTimeUtc.ToLocalTime());
            AutoUpdateSettings.LastCheckForUpdateUtc = e.DateTimeUtc;
        }

        /// <summary>
        /// True only for the Automatically setting when the service also supports silent install.
        /// </summary>
        public bool ShouldInstallAutomatically()
        {
            var type = AutoUpdateSettings.AutoInstallUpdatesType;
            bool automatically = type == AutoUpdateType.Automatically && _autoUpdateService.SilentInstallSupported;

            Log.WriteRelease(TAG, "Should install automatically: {0}", automatically);
            Log.WriteRelease(TAG, "Update type: {0}", type);
            Log.WriteRelease(TAG, "Silent update support: {0}", _autoUpdateService.SilentInstallSupported);

            return automatically;
        }

        /// <summary>
        /// Automatically without silent support also counts as manual. Disabled gives false here
        /// and in ShouldInstallAutomatically, so HandleAvailableUpdate takes no action.
        /// </summary>
        public bool ShouldInstallManually()
        {
            var type = AutoUpdateSettings.AutoInstallUpdatesType;
            bool manually = type == AutoUpdateType.Manually ||
                (AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatically && !_autoUpdateService.SilentInstallSupported);

            Log.WriteRelease(TAG, "Should install manually: {0}", manually);
            Log.WriteRelease(TAG, "Update type: {0}", type);
            Log.WriteRelease(TAG, "Silent update support: {0}", _autoUpdateService.SilentInstallSupported);

            return manually;
        }

        /// <summary>
        /// When fallback is required, analytics receives true in place of the service's
        /// silent-support flag. Only the first branch that matches runs: forced manual (no
        /// notification is shown on this path), silent install, or a notification.
        /// </summary>
        async void HandleAvailableUpdate()
        {
            Log.WriteRelease(TAG, "Update available.");

            bool isAutoUpdate = AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatically;
            var silentUpdateData = _silentUpdatePermissionChecker.ShouldDisableSilentUpdate();
            if (silentUpdateData.ShouldDisableUpdate)
            {
                ga4Analytics.TrackUpdateFound(isAutoUpdate, true, AutoUpdateSettings.PendingUpdateVersion, silentUpdateData.FallbackReason);
            }
            else
            {
                ga4Analytics.TrackUpdateFound(isAutoUpdate, _autoUpdateService.SilentInstallSupported, AutoUpdateSettings.PendingUpdateVersion, silentUpdateData.FallbackReason);
            }

            if (ShouldInstallAutomatically() && silentUpdateData.ShouldDisableUpdate)
            {
                // Forcing manual here also recomputes PendingAutomaticUpdate, which still depends
                // only on the setting and silent support.
                AutoUpdateSettings.IsManualUpdateForced = true;

                Log.WriteRelease("AutoUpdateController", "Disable silent update.");
                _autoUpdateService.SilentUpdate = false;
                SetAutomaticUpdateExistence();
            }
            else if (ShouldInstallAutomatically())
            {
                await TryStartSilentInstall().ConfigureAwait(false);
            }
            else if (ShouldInstallManually())
            {
                // The notification is created on the application's dispatcher thread.
                await Application.Current.Dispatcher.BeginInvoke(() =>
                    ShowNotificationForNewUpdate());
            }
        }

        /// <summary>
        /// Example: an attempt recorded at 10:00 for the same version blocks a retry at 15:00 (5 h
        /// &lt; 12 h) but not at 23:00 (13 h). A different version is never blocked.
        /// </summary>
        private bool AlreadyTriedToInstallThisUpdate()
        {
            return !string.IsNullOrEmpty(AutoUpdateSettings.InstallingVersion) &&
                AutoUpdateSettings.InstallingVersion.Equals(_autoUpdateService.UpdateVersion) &&
                DateTime.Now - AutoUpdateSettings.LastInstallTime < SameUpdateNextInstallAttemptInterval;
        }

        /// <summary>
        /// Delays a random 60 to 299 seconds, since Next's upper bound is exclusive. A positive
        /// configured value replaces the random delay. After the wait the mode and the running apps
        /// are checked again. If an app has started in the meantime, TryStartSilentInstall is
        /// re-entered, which waits for the apps to close.
        /// </summary>
        async Task InstallUpdateAfterRandomTime()
        {
            Random random = new Random();
            int interval = random.Next(60, 5 * 60);

            if (AppConfiguration.AutomaticUpdateScheduleAfterSeconds > 0)
            {
                interval = AppConfiguration.AutomaticUpdateScheduleAfterSeconds;
            }

            Log.WriteRelease(TAG, "Silent update scheduled after {0} seconds", interval);
            await Task.Delay(TimeSpan.FromSeconds(interval));

            if (ShouldInstallAutomatically())
            {
                if (CanInstallUpdate())
                {
                    Log.WriteRelease(TAG, "Running installer for silent update.");
                    InstallUpdate(true);
                }
                else
                {
                    await TryStartSilentInstall().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Entry point of a silent install. It installs now, after the random delay, when nothing
        /// blocking is running; otherwise it subscribes once to ApplicationClosed and retries on
        /// each close.
        /// </summary>
        async Task TryStartSilentInstall()
        {
            if (AlreadyTriedToInstallThisUpdate())
            {
                Log.WriteRelease(TAG, $"Already tried to install this update in last {SameUpdateNextInstallAttemptInterval.Hours} hours.");
                return;
            }

            if (ShouldInstallAutomatically())
            {
                if (CanInstallUpdate())
                {
                    _startInstallerOnAllWindowsClosed = false;
                    // No longer waiting for apps to close: a close during the delay must not
                    // schedule a second install.
                    AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                    await InstallUpdateAfterRandomTime();
                }
                else
                {
                    // The first wait subscribes the handler. Removing it before adding it keeps a
                    // single subscription.
                    if (!_startInstallerOnAllWindowsClosed)
                    {
                        Log.WriteRelease(TAG, "Wait for all office windows to close.");
                        _startInstallerOnAllWindowsClosed = true;
                        AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                        AutoUpdateSettings.ApplicationClosed += AutoUpdateSettings_ApplicationClosed;
                        CloseSynchronizerIfRunningAlone();
                    }
                    else
                    {
                        Log.WriteRelease(TAG, "Already waiting for apps to close.");
                        CloseSynchronizerIfRunningAlone();
                    }
                }
            }
        }

        /// <summary>
        /// Marks the synchronizer to be restarted on the next launch before signalling it to close.
        /// </summary>
        private void CloseSynchronizerIfRunningAlone()
        {
            if (IsOnlySynchronizerRunning())
            {
                Log.WriteRelease(TAG, "Only MobiDrive is running. Sending close request.");
                AutoUpdateSettings.StartSynchronizerOnNextLaunch = true;
                CloseSynchronizer();
            }
        }

        /// <summary>
        /// Only undoes a wait that is in progress; otherwise it does nothing.
        /// </summary>
        private void CancelSilentInstall()
        {
            if (_startInstallerOnAllWindowsClosed)
            {
                Log.WriteRelease(TAG, "Canceled silent install.");
                AutoUpdateSettings.ApplicationClosed -= AutoUpdateSettings_ApplicationClosed;
                _startInstallerOnAllWindowsClosed = false;
            }
        }

        /// <summary>
        /// Re-runs the whole check each time an application closes, until an install is started or
        /// the wait is cancelled.
        /// </summary>
        async void AutoUpdateSettings_ApplicationClosed()
        {
            await TryStartSilentInstall();
        }

        /// <summary>
        /// The three values written before RunInstaller are what CheckUpdateResult and
        /// AlreadyTriedToInstallThisUpdate read later. OnInstallerStarted fires right after
        /// RunInstaller returns, on the dispatcher thread.
        /// </summary>
        private void InstallUpdate(bool silentUpdate)
        {
            // BeginInvoke is used for notify icon update to work. (syncronous call will freez notify icon UI untill installer is exited)
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                Log.WriteRelease(TAG, "Running installer on exit.");
                AutoUpdateSettings.VersionBeforeUpdate = ApplicationUtils.GetApplicationVersion();
                AutoUpdateSettings.InstallingVersion = _autoUpdateService.UpdateVersion;
                AutoUpdateSettings.LastInstallTime = DateTime.Now;
                _autoUpdateService.RunInstaller();
                OnInstallerStarted();
            });
        }

        /// <summary>
        /// Install is possible only when no listed product app runs and the synchronizer is not
        /// running or not checked.
        /// </summary>
        private bool CanInstallUpdate()
        {
            return !AreThereRunningProductApps() && !IsSynchronizerRunning();
        }

        private bool AreThereRunningProductApps()
        {
            Log.WriteDebug(TAG, "Looking for running documents");
            // Any stops at the first app found running. An empty list means no app is running.
            return productApps.Any(app => IsProcessRunning(app));
        }

        private bool IsSynchronizerRunning()
        {
            // With checkSynchronizer false, the synchronizer never blocks an install and is never
            // closed.
            bool containsSync = checkSynchronizer ? IsProcessRunning(SynchronizerProcessName) : false;
            if (containsSync)
            {
                Log.WriteRelease(TAG, "MobiDrive is running.");
            }

            return containsSync;
        }

        private bool IsOnlySynchronizerRunning()
        {
            return IsSynchronizerRunning() && !AreThereRunningProductApps();
        }

        /// <summary>
        /// Matches by process name, which GetProcessesByName takes without the ".exe" extension.
        /// </summary>
        private bool IsProcessRunning(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        private void CloseSynchronizer()
        {
            // Sets the system-wide named auto-reset event, signalling whichever process waits on
            // this name. The handle is released right after.
            using (var resetEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Synchronizer.Close"))
            {
                resetEvent.Set();
            }
        }

        /// <summary>
        /// CheckUpdateResult reads this flag at the next start to decide whether a failure counts
        /// against automatic installs.
        /// </summary>
        void SetAutomaticUpdateExistence()
        {
            AutoUpdateSettings.PendingAutomaticUpdate = AutoUpdateSettings.AutoInstallUpdatesType == AutoUpdateType.Automatically && _autoUpdateService.SilentInstallSupported;
        }
    }
}
