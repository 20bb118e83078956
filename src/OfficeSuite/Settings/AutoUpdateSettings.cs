/*
 * Presents the shared auto-update settings as static properties that resolve the repository
 * through the service locator and fetch the settings from it on every access. It also raises two
 * change events from the repository's notifications. Both events share one subscription: the first
 * handler of either creates it, and it is disposed once neither event has handlers. The repository
 * calls OnSettingsChanged with the changed property names, and that method posts each matching
 * event to its captured context.
 */
using CommonServiceLocator;
using MiraLor.AutoUpdate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Settings
{
    /// <summary>
    /// Static access to the shared IAutoUpdateSettings of the ISharedSettingsRepository in the
    /// ServiceLocator.
    /// </summary>
    public static class AutoUpdateSettings
    {
        /// <summary>
        /// Guards the handler fields, their contexts and the subscription; only the event accessors
        /// take it.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// Null while neither event has a handler.
        /// </summary>
        private static IDisposable subscription;
        private static EventHandler updateChannelChanged;
        private static SynchronizationContext updateChannelContext;
        private static Action applicationClosed;
        private static SynchronizationContext applicationClosedContext;

        /// <summary>
        /// Resolved on every access and never cached, so each property read or write does a locator
        /// lookup and a repository Get.
        /// </summary>
        private static ISharedSettingsRepository Repository
        {
            get { return ServiceLocator.Current.GetInstance<ISharedSettingsRepository>(); }
        }

        private static IAutoUpdateSettings Settings
        {
            get { return Repository.Get<IAutoUpdateSettings>(); }
        }

        public static AutoUpdateType AutoInstallUpdatesType
        {
            get { return Settings.AutoInstallUpdatesType; }
            set { Settings.AutoInstallUpdatesType = value; }
        }

        public static bool StartSynchronizerOnNextLaunch
        {
            get { return Settings.StartSynchronizerOnNextLaunch; }
            set { Settings.StartSynchronizerOnNextLaunch = value; }
        }

        public static string PendingUpdateVersion
        {
            get { return Settings.PendingUpdateVersion; }
            set { Settings.PendingUpdateVersion = value; }
        }

        public static uint AutomaticUpdateFailuresCount
        {
            get { return Settings.AutomaticUpdateFailuresCount; }
            set { Settings.AutomaticUpdateFailuresCount = value; }
        }

        public static string InstallingVersion
        {
            get { return Settings.InstallingVersion; }
            set { Settings.InstallingVersion = value; }
        }

        public static string VersionBeforeUpdate
        {
            get { return Settings.VersionBeforeUpdate; }
            set { Settings.VersionBeforeUpdate = value; }
        }

        public static bool PendingAutomaticUpdate
        {
            get { return Settings.PendingAutomaticUpdate; }
            set { Settings.PendingAutomaticUpdate = value; }
        }

        public static bool IsManualUpdateForced
        {
            get { return Settings.IsManualUpdateForced; }
            set { Settings.IsManualUpdateForced = value; }
        }

        public static DateTime LastCheckForUpdateUtc
        {
            get { return Settings.LastCheckForUpdateUtc; }
            set { Settings.LastCheckForUpdateUtc = value; }
        }

        public static DateTime LastInstallTime
        {
            get { return Settings.LastInstallTime; }
            set { Settings.LastInstallTime = value; }
        }

        public static string UpdateChannel
        {
            get { return Settings.UpdateChannel; }
            set { Settings.UpdateChannel = value; }
        }

        public static DateTime FirstUpdateReceivedUtc
        {
            get { return Settings.FirstUpdateReceivedUtc; }
            set { Settings.FirstUpdateReceivedUtc = value; }
        }

        /// <summary>
        /// Raised when the update channel value changes.
        /// </summary>
        public static event EventHandler UpdateChannelChanged
        {
            // The context is captured only when the field is null, which is for the first handler
            // or the first after all were removed; later handlers run on it whatever thread added
            // them.
            add { lock (sync) { if (updateChannelChanged == null) updateChannelContext = SynchronizationContext.Current; updateChannelChanged += value; Subscribe(); } }
            // The captured context is not reset here; the next first handler replaces it.
            remove { lock (sync) { updateChannelChanged -= value; UnsubscribeWhenUnused(); } }
        }

        /// <summary>
        /// Raised when a suite app records that it closed (LastApplicationClosedUtc changes).
        /// </summary>
        public static event Action ApplicationClosed
        {
            add { lock (sync) { if (applicationClosed == null) applicationClosedContext = SynchronizationContext.Current; applicationClosed += value; Subscribe(); } }
            remove { lock (sync) { applicationClosed -= value; UnsubscribeWhenUnused(); } }
        }

        /// <summary>
        /// The first handler subscribes; each event is posted to the context current when its first
        /// handler was added, so one event's handlers never run on the thread of the other's.
        /// </summary>
        private static void Subscribe()
        {
            // Always reached under the sync lock from an add accessor, so concurrent adds create
            // one subscription.
            if (subscription == null)
            {
                subscription = Repository.SubscribeForNotifications<IAutoUpdateSettings>(OnSettingsChanged, null);
            }
        }

        private static void UnsubscribeWhenUnused()
        {
            // One subscription serves both events, so it stays while either has a handler.
            if (updateChannelChanged == null && applicationClosed == null && subscription != null)
            {
                subscription.Dispose();
                subscription = null;
            }
        }

        /// <summary>
        /// Runs outside the sync lock. The contexts are read now, but each handler field is read
        /// only when the posted action runs, so a handler removed in between is not called. A
        /// notification naming both properties posts UpdateChannelChanged first.
        /// </summary>
        private static void OnSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            if (propertiesChanged.Contains(nameof(IAutoUpdateSettings.UpdateChannel)))
            {
                Post(updateChannelContext, () => updateChannelChanged?.Invoke(null, EventArgs.Empty));
            }
            if (propertiesChanged.Contains(nameof(IAutoUpdateSettings.LastApplicationClosedUtc)))
            {
                Post(applicationClosedContext, () => applicationClosed?.Invoke());
            }
        }

        private static void Post(SynchronizationContext context, Action raise)
        {
            // No context was captured, as on a thread without one, so handlers run at once on the
            // thread the repository notifies on.
            if (context == null)
            {
                raise();
            }
            else
            {
                // Post queues the call and returns, so handler exceptions surface on the context's
                // thread, not here.
                context.Post(_ => raise(), null);
            }
        }
    }
}
