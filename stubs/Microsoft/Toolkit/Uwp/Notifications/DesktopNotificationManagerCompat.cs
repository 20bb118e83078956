// Stand-in for the toolkit's Windows-only desktop notification manager (not in its netstandard1.4 build): registration only remembers the activator type, and the notifier logs toasts.
using QuareFen.Logging;
using System;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public static class DesktopNotificationManagerCompat
    {
        private const string TAG = "DesktopNotificationManagerCompat";
        private static Type activatorType;

        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }

        public static void RegisterActivator<T>() where T : NotificationActivator, new()
        {
            activatorType = typeof(T);
            Log.WriteRelease(TAG, "Notification activator registered: {0}", activatorType.FullName);
        }
    }
}
