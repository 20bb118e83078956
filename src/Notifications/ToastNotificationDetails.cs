/*
 * Adds toast-only data to NotificationDetails: the buttons, the arguments used when the toast body
 * is tapped, and an image path.
 */
using System.Collections.Generic;

namespace AutoUpdate.Notifications
{
    public class ToastNotificationDetails : NotificationDetails
    {
        public ToastNotificationDetails(string title, string content) : base (title, content)
        {
        }

        public IEnumerable<ToastAction> ToastActions { get; set; }
        public string NotificationTapArgs { get; set; }
        public string Image { get; set; }
    }
}
