// Stand-in for the Windows shell's toast notifier: Show and Hide write the toast XML to the log instead of showing or removing a toast.
using QuareFen.Logging;

namespace Windows.UI.Notifications
{
    public class ToastNotifier
    {
        private const string TAG = "ToastNotifier";

        public void Show(ToastNotification notification)
        {
            Log.WriteRelease(TAG, "Show toast: {0}", notification.Content.GetXml());
        }

        public void Hide(ToastNotification notification)
        {
            Log.WriteRelease(TAG, "Hide toast: {0}", notification.Content.GetXml());
        }
    }
}
