// Stand-in for the Windows shell's toast notification: holds the toast XML; nothing here activates, dismisses or fails a toast, so its events are never raised.
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

#pragma warning disable CS0067 // Nothing here raises them.

        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;
#pragma warning restore CS0067
    }
}
