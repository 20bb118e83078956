/*
 * Windows toast notification built from ToastNotificationDetails and shown through the desktop
 * notifier. Clicks come back separately through the static ToastActivated, which gets the argument
 * string set on the toast or one of its buttons, strips the "ToastArgs:" prefix, and either
 * ignores a dismiss or passes the rest to ExecuteAction. Display failures are only reported
 * through the Failed event, which logs them.
 */
using System;

using Microsoft.Toolkit.Uwp.Notifications;

using Windows.UI.Notifications;


using QuareFen.Logging;

using OfficeSuite.Localization;


namespace AutoUpdate.Notifications
{
    public class OfficeSuiteToastNotification : Notification
    {    
        internal const string DismissArgument = "Dismiss";
        public const string ToastArgumentsPrefix = "ToastArgs:";

        // Toast notification source data
        private ToastNotificationDetails _notificationDetails;

        // Toast notification
        private ToastNotification _toastNotification;
        static readonly string TAG = nameof(OfficeSuiteToastNotification);

        public OfficeSuiteToastNotification( ToastNotificationDetails notificationDetails )
        {
            _notificationDetails = notificationDetails ?? throw new ArgumentNullException(nameof(notificationDetails));

            ToastNotificationCreator toastNotificationCreator = new ToastNotificationCreator();
            // The toast is created once here, so Show and Hide act on the same instance and Hide
            // removes exactly what Show displayed.
            _toastNotification = toastNotificationCreator.Create(_notificationDetails);
            _toastNotification.Failed += ToastFailed;
        }

        internal override void Show()
        {
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(_toastNotification);
        }

        /// <summary>
        /// Errors while removing the toast are logged at debug level and swallowed.
        /// </summary>
        internal override void Hide()
        {
            try
            {
                if (_toastNotification != null)
                {
                    DesktopNotificationManagerCompat.CreateToastNotifier().Hide(_toastNotification);
                }
            }
            catch (Exception e)
            {
                Log.WriteDebug(TAG, "Failed to remove toast notification\n" + e);
            }
        }

        public static async void ToastActivated(string toastArguments)
        {
            if (!string.IsNullOrWhiteSpace(toastArguments))
            {
                var actionUrl = RemoveToastArgsPrefix(toastArguments);

                // If dismissed, do nothing
                if (actionUrl == DismissArgument)
                {
                    return;
                }

                // Try to execute the notification url
                await ExecuteAction(actionUrl,
                    MiraLor.MSConnect.MSConnect.Instance.CurrentUser.IsLogged);
            }
        }

        /// <summary>
        /// Strings without the prefix come back unchanged, so raw arguments still reach
        /// ExecuteAction.
        /// </summary>
        private static string RemoveToastArgsPrefix(string toastArguments)
        {
            var result = toastArguments;
            if (toastArguments.StartsWith(ToastArgumentsPrefix))
            {
                result = toastArguments.Remove(0, ToastArgumentsPrefix.Length);
            }
            return result;
        }

        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            Log.WriteRelease(TAG, "Failed to show toast notification. Reason: {0}", e.ErrorCode.ToString());
        }
    }
}
