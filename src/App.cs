/*
 * Entry point of the updater. Main installs a service locator that holds one prebuilt instance per
 * service type, then constructs and runs the App. App gives its base class names, string keys, an
 * icon path and the list of suite apps. It also wires Windows toast activation through
 * NotificationActivator. Services are looked up by exact type, so only the types registered in
 * AppServiceLocator's constructor resolve.
 */
using AutoUpdate.Notifications.Activator;
using CommonServiceLocator;
using MiraLor;
using MiraLor.MSConnect.AppInfo;
using MiraLor.MSConnect.Features;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite.Settings;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace AutoUpdate
{
    /// <summary>
    /// The updater's start: sets the service locator over the program's instances and runs the
    /// application.
    /// </summary>
    public class App : AutoUpdateApplication
    {
        /// <summary>
        /// AppId goes to AppInfo in the locator. The other three constants go to the base
        /// constructor, GoogleAnalyticsConfig and ABTestGroup.
        /// </summary>
        private const string AppId = "OfficeSuite";
        private const string TagManagerContainerId = "GTM-AUTOUPDATE";
        private const string GA4MeasurementId = "G-AUTOUPDATE";
        private const string ABTestGroupName = "A";

        public App() : base("AutoUpdate", "QuareFen.AutoUpdate", TagManagerContainerId)
        {
        }

        [STAThread]
        public static void Main()
        {
            var locator = new AppServiceLocator();
            // The locator is set before App is constructed, so lookups made while constructing or
            // running the App resolve against it.
            ServiceLocator.SetLocatorProvider(() => locator);
            new App().Run();
        }

        protected override string TAG => nameof(App);
        protected override string PipeServerName => "QuareFen.AutoUpdate.Pipe";
        protected override string AnalyticsModuleId => "Auto_Updater";
        /// <summary>
        /// Every name declared in the Modules enum, in declaration order.
        /// </summary>
        protected override IEnumerable<string> ProductApps => Enum.GetNames(typeof(QuareFen.Modules.Modules));
        protected override bool CheckSynchronizer => true;
        protected override string BalloonNotificationIconPath => "Resources/AutoUpdate.ico";
        protected override string UpToDateStringKey => "UpToDate";
        protected override string NewUpdateAvailableStringKey => "NewUpdateAvailable";
        protected override string NewUpdateAvailableTooltipStringKey => "NewUpdateAvailableTooltip";

        protected override void RegisterForWin10Notifications()
        {
            Microsoft.Toolkit.Uwp.Notifications.DesktopNotificationManagerCompat.RegisterActivator<NotificationActivator>();
        }

        protected override void SubscribeForToastNotifications(EventHandler<NotificationActivatedArgs> handler)
        {
            // ToastActivated is reached through the type name, so it is a static event; a handler
            // added here stays attached for the life of the process unless it is removed.
            NotificationActivator.ToastActivated += handler;
        }

        /// <summary>
        /// One instance per service type, created at start; the shared settings repository is
        /// disposed with the other shut down disposables on exit.
        /// </summary>
        private class AppServiceLocator : ServiceLocatorImplBase
        {
            /// <summary>
            /// Keyed by the exact registered type. Asking for SharedSettingsRepository rather than
            /// ISharedSettingsRepository finds nothing, because no base-type or interface matching
            /// is done.
            /// </summary>
            private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

            public AppServiceLocator()
            {
                var repository = new SharedSettingsRepository(PathConstants.SharedSettingsFile);
                var disposables = new ApplicationShutDownDisposables();
                disposables.Add(repository);

                instances[typeof(ISharedSettingsRepository)] = repository;
                instances[typeof(ApplicationShutDownDisposables)] = disposables;
                instances[typeof(IUpdateChannelStore)] = new UpdateChannelStore();
                instances[typeof(IServiceLauncher)] = new ServiceLauncher();
                instances[typeof(IAppInfo)] = new AppInfo(AppId);
                instances[typeof(IProductFeatures)] = new ProductFeatures(new[] { "AutoUpdate", "Promotions" });
                instances[typeof(IProductNameProvider)] = new ProductNameProvider();
                instances[typeof(IAppLinksConfigProvider)] = new AppLinksConfigProvider();
                instances[typeof(IGoogleAnalyticsConfig)] = new GoogleAnalyticsConfig(GA4MeasurementId);
                instances[typeof(IABTestGroup)] = new ABTestGroup(ABTestGroupName);
                instances[typeof(IGA4Analytics)] = new GA4Analytics();
                instances[typeof(ICommonEventParameters)] = new CommonEventParameters();
                // The date is the UTC creation time of the updater's assembly file, read once when
                // the locator is built.
                instances[typeof(IFirstStartUpDateProvider)] =
                    new FirstStartUpDateProvider(File.GetCreationTimeUtc(typeof(App).Assembly.Location));
            }

            /// <summary>
            /// The key is ignored, since there is one instance per type; an unregistered type gives
            /// null from this method.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key)
            {
                instances.TryGetValue(serviceType, out object instance);
                return instance;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                // A one-element array for a registered type, otherwise an empty array, never null.
                return instances.TryGetValue(serviceType, out object instance) ? new[] { instance } : new object[0];
            }
        }
    }
}
