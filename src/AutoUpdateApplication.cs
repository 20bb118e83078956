/*
 * Runs a single-instance background updater on the WPF application base. On startup it parses the
 * command line and resolves the UI culture. If no other instance holds the service, it sets up
 * analytics and the platform connection, creates the update controller and hooks up toast
 * notifications, then listens on a named pipe for a quit command. A change of one-off edition, UI
 * language or update channel sets a relaunch flag and shuts down, and the Exit handler later tears
 * down subscriptions and relaunches when that flag is set. Derived classes supply the
 * product-specific names, resource keys and notification hooks.
 */
using AutoUpdate.AutoUpdateStorage;
using AutoUpdate.Notifications;
using AutoUpdate.Notifications.Activator;
using AutoUpdate.Promotions;
using CommonServiceLocator;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AppModule;
using MiraLor.AutoUpdate;
using MiraLor.CommandLine;
using MiraLor.GoogleAdvertising;
using MiraLor.License;
using MiraLor.Localization;
using MiraLor.MSConnect;
using MiraLor.MSConnect.AppInfo;
using MiraLor.MSConnect.Features;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.ResourceManagement;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.MsTagManager.Fetch;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace AutoUpdate
{
    /// <summary>
    /// Abstract base class; each concrete updater supplies the abstract members below, which feed
    /// the controller, the pipe server and the notifications.
    /// </summary>
    public abstract class AutoUpdateApplication : MSAppBase
    {
        /// <summary>
        /// Command-line key that is present when the process starts after an install; its value is
        /// logged and passed to the controller's Start.
        /// </summary>
        private const string InstallResultArgumentName = "install_result";
        /// <summary>
        /// File name resolved against the entry assembly's folder in StartSynchronizerSilently.
        /// </summary>
        private const string SynchronizerExe = "MobiDrive.exe";
        /// <summary>
        /// When null or empty, no tag manager downloader is created once the platform connection
        /// has initialised.
        /// </summary>
        private readonly string tagManagerContainerId;
        private const string GA4AnalyticsModuleName = "Auto_Updater";

        private ServiceApplication _serviceApp;
        private PromotionsManager _promotionsManager;
        /// <summary>
        /// Set just before Shutdown by mode, language or channel changes; App_Exit reads it to
        /// decide whether to relaunch.
        /// </summary>
        private bool _shouldRelaunch = false;
        /// <summary>
        /// Language code captured at startup; LanguageChanged compares new codes against it.
        /// </summary>
        private string _appLanguageLangCode;
        private TagManagerFilePeriodicDownloader tagManagerPeriodicDownloader;
        private LanguageSettings languageSettings;
        private ISharedSettingsRepository sharedSettingsRepository;
        /// <summary>
        /// Disposed in Deinitialize so no language notification arrives after teardown begins.
        /// </summary>
        private IDisposable uiLanguageChangedSubscription;
        private IUpdateChannelStore updateChannelStore;

        protected abstract string TAG { get; }
        protected abstract string PipeServerName { get; }
        protected abstract string AnalyticsModuleId { get; }
        protected abstract IEnumerable<string> ProductApps { get; }
        protected abstract bool CheckSynchronizer { get; }
        protected abstract string BalloonNotificationIconPath { get; }
        protected abstract string UpToDateStringKey { get; }
        protected abstract string NewUpdateAvailableStringKey { get; }
        protected abstract string NewUpdateAvailableTooltipStringKey { get; }
        protected abstract void RegisterForWin10Notifications();
        protected abstract void SubscribeForToastNotifications(EventHandler<NotificationActivatedArgs> handler);
        /// <summary>
        /// Passed straight to the controller; a subclass can override it to return false.
        /// </summary>
        protected virtual bool CanSkipUpdates => true;

        private readonly string CollabServiceName = "OfficeSuite.Collaboration";
        /// <summary>
        /// Pipe name on which the collaboration service receives QuitCommand.
        /// </summary>
        private readonly string CollabServicePipe = "E969CBA6-3423-42B8-8D95-5381FD1437C5";
        private readonly string QuitCommand = "Quit!";

        public AutoUpdateApplication(string name, string instanceName, string tagManagerContainerId) :
            base(PathConstants.AutoUpdaterSettingFile, name, AppConfiguration.TelemetryHost)
        {
            // Created in the constructor so that OnStartup can ask it whether another instance is
            // already running.
            _serviceApp = new ServiceApplication(instanceName);
            this.tagManagerContainerId = tagManagerContainerId;
        }

        /// <summary>
        /// Stays null unless OnStartup takes the first-instance branch, and every start, stop and
        /// toast path dereferences it.
        /// </summary>
        protected AutoUpdateController AutoUpdateService { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The arguments are parsed before the instance check because the "ui" switch at the
            // end is honoured in both branches.
            var cmdParser = new CommandLineArgumentsParser();
            var cmdArgs = cmdParser.Parse(e.Args);
            var languages = new UILanguageDefinitions();
            sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            languageSettings = new LanguageSettings(sharedSettingsRepository);
            var ui = new UILanguageStore(languages, languageSettings);
            // The culture picked here is the fallback when the platform connection reports no
            // language.
            string defaultUiCulture = new MiraLor.Localization.CultureSelector(ui, languages).Select(System.Windows.Application.Current.Resources.MergedDictionaries);

            // Only the first instance does any setup; a later launch shuts down without touching
            // the shared state.
            if (!IsAlreadyRunning())
            {
                // Closing windows does not end the process; only explicit Shutdown calls do.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // The handler can relaunch the updater after a crash, subject to the one-minute
                // rule.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                LogAssemblyInfo();
                HWAccelerationUtils.DetectAutoDisableAcceleration();
                string referrer;
                // The referrer is passed to analytics as read, which may be null.
                new QuarefenRegistries().TryReadReferrer(out referrer);

                var abTestGroup = ServiceLocator.Current.GetInstance<IABTestGroup>();
                var googleAnalyticsConfig = ServiceLocator.Current.GetInstance<IGoogleAnalyticsConfig>();
                
                InitAnalytics(abTestGroup, referrer, googleAnalyticsConfig);               
                // The instance is not kept; another one is created below for the feed URL.
                new OperatingSystemVersionProvider();
                
                // App_Exit does teardown, an optional relaunch and the final disposals.
                Exit += new ExitEventHandler(App_Exit);
                base.OnStartup(e);

                // Subscribing before InitAsync ensures the finish event is not missed if
                // initialisation completes quickly.
                MSConnect.Instance.InitFinished += MsConnectInitFinished;                
                string platformLanguage = new MSConnectLanguageProvider().GetLanguageOrDefault(defaultUiCulture);
                var productFeatures = ServiceLocator.Current.GetInstance<IProductFeatures>();
                MSConnect.Instance.InitAsync(platformLanguage, productFeatures.Features, MsTelemetry.Instance,
                    new MiraLor.Logging.Logger());
                MSConnect.Instance.ApplicationMode.ModeChanged += ApplicationMode_ModeChanged;

                var productNameProvider = ServiceLocator.Current.GetInstance<IProductNameProvider>();
                var appLinksConfigProvider = ServiceLocator.Current.GetInstance<IAppLinksConfigProvider>();
                var officeSuiteUrlBuilder = new WpfOfficeSuiteUrlBuilder(new PartnerRegistryProvider(), productNameProvider, appLinksConfigProvider);

                string oneOffEdition = MSConnect.Instance.ApplicationMode.OneOffEdition;
                string binaryPlatform = new BinaryPlatform().GetPlatform();
                var appInfo = ServiceLocator.Current.GetInstance<IAppInfo>();
                var operatingSystemVersionProvider = new OperatingSystemVersionProvider();
                updateChannelStore = ServiceLocator.Current.GetInstance<IUpdateChannelStore>();
                // The feed URL combines app id, platform, one-off edition, OS build and update
                // channel; a channel change restarts the process, so the URL is rebuilt on the
                // next start.
                string obsoleteUpdatesUrl = officeSuiteUrlBuilder.BuildUpdatesFeedUrl(
                    appInfo.AppId,
                    binaryPlatform,
                    oneOffEdition,
                    operatingSystemVersionProvider.CurrentBuild,
                    updateChannelStore.UpdateChannel);

                Log.WriteRelease(TAG, "UpdatesURL = " + obsoleteUpdatesUrl);

                AutoUpdateService = new AutoUpdateController(3u,
                    obsoleteUpdatesUrl, ProductApps, CheckSynchronizer, BalloonNotificationIconPath,
                    NewUpdateAvailableStringKey, NewUpdateAvailableTooltipStringKey,  CanSkipUpdates, 
                    ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.IGA4Analytics>(),
                    sharedSettingsRepository);
                // A change of update type re-evaluates start and stop, and an installer start
                // shuts this process and the collaboration service down.
                AutoUpdateService.UpdateTypeChanged += AutoUpdate_UpdateTypeChanged;
                AutoUpdateService.InstallerStarted += AutoUpdateService_InstallerStarted;

                SubscribeForToastNotifications(NotificationActivator_ToastActivated);
                RegisterForWin10Notifications();

                string lastInstallResult = null;
                // The synchronizer is started only on a post-install launch whose flag is set; the
                // flag is cleared afterwards in every case, so it fires once.
                if (cmdArgs.TryGetValue(InstallResultArgumentName, out lastInstallResult))
                {
                    if (AutoUpdateSettings.StartSynchronizerOnNextLaunch)
                    {
                        StartSynchronizerSilently();
                    }
                }
                AutoUpdateSettings.StartSynchronizerOnNextLaunch = false;

                bool noUpdates;
                // The no-updates flag is read fresh here and again on every update-type change.
                new QuarefenRegistries().TryReadNoUpdates(out noUpdates);

                // Updates start only if not turned off by the flag, not disabled by the controller
                // and not already running.
                if (ShouldStartUpdates(noUpdates))
                {
                    StartUpdates(lastInstallResult);
                }

                // The pipe server starts after the controller exists, because a quit command leads
                // to Shutdown and App_Exit.
                StartPipeServer(PipeServerName);
                ControlsManager.Initialize(new ServiceCommands(), string.Empty);
                if (!string.IsNullOrEmpty(lastInstallResult))
                {
                    Log.WriteRelease(TAG, "Last install finished with result {0}", lastInstallResult);
                    Log.WriteRelease(TAG, string.Format("Auto update failed {0} times.", AutoUpdateSettings.AutomaticUpdateFailuresCount));
                }
                // Stored for the prefix comparison in LanguageChanged.
                _appLanguageLangCode = ui.GetLanguage().LangCode;
                Log.WriteRelease(TAG, "Start with Language: {0}", _appLanguageLangCode);

                // Passing the current SynchronizationContext makes notifications arrive on this
                // thread, so LanguageChanged can call Shutdown directly.
                uiLanguageChangedSubscription = sharedSettingsRepository.SubscribeForNotifications<IUILanguageDetails>(LanguageChanged,
                    SynchronizationContext.Current);
                // Any channel change restarts the updater.
                AutoUpdateSettings.UpdateChannelChanged += OnBetaChannelSettingsChanged;
            }
            else
            {
                // Another instance already owns the service, so this one ends without registering
                // handlers.
                Shutdown();
                base.OnStartup(e);
            }

            // This runs in both branches, so a launch with "ui" shows the up-to-date message even
            // when it only finds another instance, provided no update version is pending.
            if (cmdArgs.ContainsKey("ui") && string.IsNullOrEmpty(AutoUpdateSettings.PendingUpdateVersion))
            {
                MSMessageBox.Show(LocalizersRegistry.Localize(UpToDateStringKey));
            }
        }

        /// <summary>
        /// Delegates to the service application's own instance check and logs when it fails.
        /// </summary>
        protected bool IsAlreadyRunning()
        {
            if (_serviceApp.IsAlreadyRunning())
            {
                Log.WriteRelease(TAG, "Already running.");
                return true; // _serviceApp application is already running, leave now
            }
            return false;
        }

        private void AutoUpdate_UpdateTypeChanged()
        {
            // The flag is re-read because it may have changed since startup.
            bool noUpdates;
            new QuarefenRegistries().TryReadNoUpdates(out noUpdates);

            // Example: updates disabled while the controller is running leads to StopUpdates;
            // disabled and not running changes nothing.
            if (ShouldStartUpdates(noUpdates))
            {
                StartUpdates(null);
            }
            else if (ShouldStopUpdates())
            {
                StopUpdates();
            }
        }

        /// <summary>
        /// The own shutdown is only queued on the dispatcher, while the collaboration stop blocks
        /// this thread for up to the connect timeout plus the exit waits.
        /// </summary>
        private void AutoUpdateService_InstallerStarted(object sender, EventArgs e)
        {
            StopService();
            StopService(CollabServiceName, CollabServicePipe);
        }      

        /// <summary>
        /// Sends the quit text over the named pipe when a process with the given name exists; every
        /// exception is logged and swallowed, then it waits for processes to exit.
        /// </summary>
        private void StopService(string serviceName, string pipeName)
        {

            try
            {
                Process[] processes = Process.GetProcessesByName(serviceName);
                if (processes.Count() > 0)
                {
                    Log.WriteRelease(TAG, String.Format("Found {0} proccess", serviceName));

                    using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                    {
                        // Connect waits up to 5000 ms and throws on timeout, which lands in the
                        // catch below.
                        pipeClient.Connect(5000);

                        if (pipeClient.IsConnected)
                        {
                            Log.WriteRelease(TAG, "Connected to pipe for service {0}", serviceName);
                            // Disposing the writer flushes the command text and closes the pipe.
                            using (StreamWriter sw = new StreamWriter(pipeClient))
                            {
                                sw.Write(QuitCommand);
                                Log.WriteRelease(TAG, "Stop meesage sent to service {0}", serviceName);
                            }
                        }
                        else
                        {
                            Log.WriteRelease(TAG, "Failed to connect to pipe for service {0}", serviceName);
                        }
                    }
                } else
                {
                    Log.WriteRelease(TAG, "{0} proccess is not running", serviceName);
                }
                
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "Failed to stop {0} {1}", serviceName, e.ToString());
            }

            // This runs whether or not the message was sent.
            WaitForProcessToExit(CollabServiceName);

        }

        /// <summary>
        /// Blocks the calling thread for up to 3000 ms per matching process; for example, two
        /// processes can take up to 6 s.
        /// </summary>
        private void WaitForProcessToExit(string processName)
        {
            var processCollection = Process.GetProcessesByName(processName);

            foreach (var process in processCollection)
            {
                process.WaitForExit(3000);
            }
        }

        /// <summary>
        /// Called both from the pipe listener and from the installer-started event.
        /// </summary>
        public void StopService()
        {
            // This method is actually invoked on the thread lisneting for the quit command
            // Dispatcher.BeginInvoke should take the call to the Dispatcher thread.
            Dispatcher.BeginInvoke(new Action(() => { Shutdown(); }));
        }

        /// <summary>
        /// Thin wrapper so AutoUpdate_UpdateTypeChanged reads as start-or-stop.
        /// </summary>
        private void StopUpdates()
        {
            AutoUpdateService.Stop();
        }

        private void StartUpdates(string lastInstallResult)
        {
            AutoUpdateService.Start(lastInstallResult);
        }

        /// <summary>
        /// Activation arguments with the shared toast prefix go to the generic toast handler; all
        /// others belong to the update controller.
        /// </summary>
        private void NotificationActivator_ToastActivated(object sender, NotificationActivatedArgs e)
        {
            if (e.InvokedArgs.StartsWith(OfficeSuiteToastNotification.ToastArgumentsPrefix))
            {
                OfficeSuiteToastNotification.ToastActivated(e.InvokedArgs);
            }

            else
            {
                AutoUpdateService.ToastActivated(e.InvokedArgs);
            }
        }

        /// <summary>
        /// Mode changes can arrive on a background thread, so the check is run on the dispatcher
        /// thread.
        /// </summary>
        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (Current.Dispatcher.CheckAccess())
            {
                ShutDownIfNeeded(e);
                return;
            }

            // This operation must be done on updater UI thread, avoid cross-threaded exceptions
            Current.Dispatcher.BeginInvoke((Action)(() => ShutDownIfNeeded(e)));
        }

        private void ShutDownIfNeeded(ApplicationModeChangedEventArgs e)
        {
            // Only a switch of IsOneOff triggers a restart; other mode changes are ignored.
            if (e.OldMode.IsOneOff != e.NewMode.IsOneOff)
            {
                _shouldRelaunch = true;
                string oneOffEdition = MSConnect.Instance.ApplicationMode.OneOffEdition;
                Log.WriteRelease(TAG, "One Off Edition changed to: '" + oneOffEdition + "'. Updater will be restarted.");
                Shutdown();
            }
        }

        private void LanguageChanged(IEnumerable<string> propertiesChanged)
        {
            const string SETTINGS_KEY_AND_MEMBER_NAME = "LangCode";

            // Only a change of the LangCode property matters here.
            if (propertiesChanged.Any(propertyName => propertyName == SETTINGS_KEY_AND_MEMBER_NAME))
            {
                Log.WriteRelease(TAG,
                    "Settings UserLanguage changed: {0}", SETTINGS_KEY_AND_MEMBER_NAME);

                string currentLangCode = languageSettings.LanguageDetails.LangCode;

                // The prefix check is case-insensitive: stored "en-US" with new "en" keeps
                // running, new "de" restarts, and a null on either side never restarts.
                if (currentLangCode != null && _appLanguageLangCode != null
                                  && _appLanguageLangCode.StartsWith(currentLangCode, StringComparison.OrdinalIgnoreCase) == false)
                {
                    _shouldRelaunch = true;
                    // The format placeholders are out of order: {0} is the relaunch flag, {1} the
                    // old code and {2} the new code.
                    Log.WriteRelease(TAG,
                      "Language changed. Old language: {1}. New language: {2} Should restart updater: {0}.",
                      _shouldRelaunch,
                      _appLanguageLangCode, currentLangCode);
                    Shutdown();
                }
            }
        }

        private void OnBetaChannelSettingsChanged(object sender, EventArgs e)
        {
            // Any raised channel change restarts the process without comparing values.
            _shouldRelaunch = true;
            Log.WriteRelease(TAG, $"'{nameof(updateChannelStore)}' changed to '{updateChannelStore.UpdateChannel}'. Updater will be restarted.");
            Shutdown();
        }

        private void MsConnectInitFinished(object sender, EventArgs e)
        {
            // The tag manager downloader exists only when a container id was supplied; App_Exit
            // disposes it if present.
            if (!string.IsNullOrEmpty(tagManagerContainerId))
            {
                tagManagerPeriodicDownloader = TagManagerPeriodicDownloaderCreator.Create(tagManagerContainerId,
                    new TagManager.AutoUpdateTagManagerSettingsStorage());
                tagManagerPeriodicDownloader.Start();
            }

            // Promotions start only after the platform connection has finished initialising.
            StartPromotionsIfAllowed();
        }

        private void InitAnalytics(IABTestGroup abTestGroup, string referrer,
            IGoogleAnalyticsConfig googleAnalyticsConfig)
        {
            // The null-conditional yields a null day count when the provider resolves to null.
            string daysSinceFirstStartUp = ServiceLocator.Current.GetInstance<IFirstStartUpDateProvider>()?.GetDaysSinceFirstStartUp();
            var commonEventParameters = ServiceLocator.Current.GetInstance<ICommonEventParameters>();

            MSGA4Analytics.Init(true, googleAnalyticsConfig, referrer, abTestGroup,
                    new DimensionChannel(new PartnerRegistryProvider()), GA4AnalyticsModuleName, daysSinceFirstStartUp, commonEventParameters);
        }

        /// <summary>
        /// The order is teardown first, then an optional relaunch, then disposal of configuration,
        /// downloader and shutdown disposables.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            Deinitialize();

            if (_shouldRelaunch)
            {
                RelaunchAutoUpdater();
            }

            AutoUpdateConfiguration.Dispose();
            tagManagerPeriodicDownloader?.Dispose();
            ServiceLocator.Current.GetInstance<ApplicationShutDownDisposables>()?.Dispose();
        }

        /// <summary>
        /// Called from App_Exit and from the crash handler; nulling _serviceApp keeps a second call
        /// from disposing it twice.
        /// </summary>
        private void Deinitialize()
        {
            if (_serviceApp != null)
            {
                _serviceApp.Dispose();
                _serviceApp = null;
            }
            
            if (uiLanguageChangedSubscription != null)
            {
                uiLanguageChangedSubscription.Dispose();
            }

            // A new delegate instance still removes the handler, because delegate equality
            // compares target and method.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            AutoUpdateSettings.UpdateChannelChanged -= OnBetaChannelSettingsChanged;
            Exit -= new ExitEventHandler(App_Exit);
        }

        /// <summary>
        /// The crash handler tears down and relaunches only when the process has run more than one
        /// minute; a crash 30 s after start does not relaunch, which prevents a tight restart loop.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Deinitialize();

            // We don't want to relaunch the auto updater in a loop
            if (((DateTime.Now - Process.GetCurrentProcess().StartTime) > TimeSpan.FromMinutes(1)))
            {
                RelaunchAutoUpdater();
            }
        }

        private void RelaunchAutoUpdater()
        {
            // The launcher comes from the service locator.
            ServiceLocator.Current.GetInstance<IServiceLauncher>().Launch();
        }

        private void StartPipeServer(string pipeServerName)
        {
            // The callback runs on the listener thread, which StopService hands over to the
            // dispatcher.
            _serviceApp.ListenForQuitCommand(pipeServerName, PipeServer_QuitCommandReceived);
        }

        private void PipeServer_QuitCommandReceived()
        {
            Log.WriteRelease(TAG, "Received quit command");
            StopService();
        }

        /// <summary>
        /// Promotions are off only for the BRIVERIA partner.
        /// </summary>
        private bool ArePromotionsAllowed()
        {
            // Promotions stay allowed unless the partner check below succeeds.
            bool promotionsAllowed = true;

            if (promotionsAllowed)
            {
                promotionsAllowed = !IsBriveriaPartner();
            }

            return promotionsAllowed;
        }

        private bool IsBriveriaPartner()
        {
            PartnerName partner;
            // If no partner can be read, TryProvide returns false and promotions stay allowed.
            return new PartnerRegistryProvider().TryProvide(out partner) &&
                partner == PartnerName.BRIVERIA;
        }

        private void StartPromotionsIfAllowed()
        {
            if (ArePromotionsAllowed())
            {
                // Uses the same icon path as the balloon notifications.
                _promotionsManager = new PromotionsManager(BalloonNotificationIconPath);
                _promotionsManager.Start();
            }
        }

        private bool ShouldStartUpdates(bool noUpdates)
        {
            // For example, with the flag clear, updates enabled and the controller idle, this
            // returns true; an already running controller returns false so Start is not called
            // twice.
            return !noUpdates && !AutoUpdateService.IsUpdateDisabled() && !AutoUpdateService.IsStarted;
        }

        private bool ShouldStopUpdates()
        {
            // Stopping requires that the controller is running and that updates are now disabled.
            return AutoUpdateService.IsUpdateDisabled() && AutoUpdateService.IsStarted;
        }

        /// <summary>
        /// The synchronizer executable is expected next to the entry assembly; launch failures are
        /// logged and never rethrown.
        /// </summary>
        private void StartSynchronizerSilently()
        {
            try
            {
                string autoUpdateCurrentFolder = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string synchronizerPath = Path.Combine(autoUpdateCurrentFolder, SynchronizerExe);
                Log.WriteRelease("AutoUpdateController", "Starting Synchronizer silently at path '" + synchronizerPath + "'");
                // Starts the executable with the "/silent" argument.
                Process.Start(synchronizerPath, "/silent");
            }
            catch (Exception ex)
            {
                Log.WriteRelease("AutoUpdateController",
                    "Failed to start Synchronizer from auto updater with error {0}.", ex.ToString());
            }
        }
    }
}
