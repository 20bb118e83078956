using QuareFen.Logging;
using System;

namespace AutoUpdate.Notifications.Activator
{
    /// <summary>
    /// Created by the notification platform when a toast or one of its buttons is clicked; hands
    /// the arguments to whoever subscribed to ToastActivated.
    /// </summary>
    public class NotificationActivator : Microsoft.Toolkit.Uwp.Notifications.NotificationActivator
    {
        static readonly string TAG = nameof(NotificationActivator);

        public static event EventHandler<NotificationActivatedArgs> ToastActivated;

        public override void OnActivated(string arguments)
        {
            Log.WriteRelease(TAG, "Toast activated with arguments {0}", arguments);
            ToastActivated?.Invoke(this, new NotificationActivatedArgs(arguments));
        }
    }
}
