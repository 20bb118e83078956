using Microsoft.Toolkit.Uwp.Notifications;
using System;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace AutoUpdate.Notifications
{
    /// <summary>
    /// Builds the toast XML with the toolkit and wraps it in a Windows toast notification.
    /// </summary>
    public class ToastNotificationCreator
    {
        public ToastNotification Create(ToastNotificationDetails details)
        {
            var builder = new ToastContentBuilder()
                .AddText(details.Title)
                .AddText(details.Content);

            if (!string.IsNullOrEmpty(details.Image))
            {
                // As a file URI ("file:///C:/..."), the form a desktop toast loads a local image from.
                builder.AddInlineImage(new Uri(new Uri(details.Image).AbsoluteUri));
            }

            if (details.ToastActions != null)
            {
                foreach (var action in details.ToastActions)
                {
                    builder.AddButton(action.Content, action.ActivationType, action.Arguments);
                }
            }

            // Clicking the toast body activates the app with these arguments.
            if (!string.IsNullOrEmpty(details.NotificationTapArgs))
            {
                builder.AddToastActivationInfo(details.NotificationTapArgs, ToastActivationType.Foreground);
            }

            var content = new XmlDocument();
            content.LoadXml(builder.GetToastContent().GetContent());
            return new ToastNotification(content);
        }
    }
}
