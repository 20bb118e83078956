using MiraLor.Promotions;
using MSAppExtensions = MiraLor.Utils;
using System;
using System.IO;
using System.Collections.Generic;
using MiraLor;
using Microsoft.Toolkit.Uwp.Notifications;
namespace AutoUpdate.Notifications
{
    /// <summary>
    /// Picks a toast on Windows 10 or later and a tray balloon otherwise, since the toast APIs are
    /// not available on older systems.
    /// </summary>
    internal class PromotionNotificationFactory
    {
        private readonly string balloonIconPath;

        public PromotionNotificationFactory(string balloonIconPath)
        {
            this.balloonIconPath = balloonIconPath;
        }

        internal Notification CreateNotification(Promotion promotion)
        {
            if (promotion == null)
            {
                throw new ArgumentNullException(nameof(promotion));
            }

            Notification notification = null;

            if (MSAppExtensions.Windows10Detector.IsWindows10OrHigher())
            {
                notification = new OfficeSuiteToastNotification(TransformToToastNotificationDetails(promotion));
            }
            else
            {
                // The balloon has no image or buttons, only title, content and an action url.
                notification = new OfficeSuiteBalloonTipNotification(TransformToNotificationDetails(promotion), balloonIconPath);
            }

            return notification;
        }

        private NotificationDetails TransformToNotificationDetails(Promotion promotion)
        {
            return new NotificationDetails(promotion.Payload.NotificationTitle,
                                   promotion.Payload.NotificationContent)
            {
                ActionUrl = promotion.Payload?.ActionUrl,
            };
        }

        private ToastNotificationDetails TransformToToastNotificationDetails(Promotion promotion)
        {
            var toastNotificationDetails = new ToastNotificationDetails(promotion.Payload.NotificationTitle,
                                   promotion.Payload.NotificationContent)
            {
                Image = Path.Combine(MiraLor.PathConstants.ToastImageLocalDirectory, promotion.Id)
            };

            var dismissAction = GetDismissAction();

            var toastActions = new List<ToastAction> { dismissAction };

            // We don't want an action for the toast notification
            // if the Promotion has no action text.
            if (promotion.Payload.ActionText != null)
            {
                // A null or empty ActionUrl still produces a non-blank argument, just the prefix
                // alone, which passes the ToastAction check.
                var activationArguments = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);

                // Set custom ActivationType because we need the app to take focus.
                // The notification snoozes or dismisses the notification using background activation
                // before the Toast event gets activated.
                var actionOpenToast = new ToastAction(promotion.Payload.ActionText, activationArguments)
                {
                    ActivationType = ToastActivationType.Foreground
                };

                toastActions.Add(actionOpenToast);

                // We need this since the action actions are not
                // tied to OnActivated even if we are using Foreground activation type.
                var toastNotifArguments = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);
                // Tapping the toast body gets the same arguments as the action button.
                toastNotificationDetails.NotificationTapArgs = toastNotifArguments;
            }

            // Add toast actions
            toastNotificationDetails.ToastActions = toastActions;

            return toastNotificationDetails;
        }

        private string PrefixToastNotificationArguments(string arguments)
        {
            // The prefix marks arguments as set by this factory; ToastActivated strips it before
            // use.
            return $"{OfficeSuiteToastNotification.ToastArgumentsPrefix}{arguments}";
        }

        private ToastAction GetDismissAction()
        {
            var actionContent = OfficeSuite.Localization.LocalizersRegistry.Localize("DismissToastButton");
            // Produces the prefixed Dismiss argument, which ToastActivated recognizes and ignores.
            var actionArguments = PrefixToastNotificationArguments(OfficeSuiteToastNotification.DismissArgument);

            // Set custom ActivationType because we need the app to take focus.
            // The notification dismisses the notification before the
            // Toast event gets activated.
            return new ToastAction(actionContent, actionArguments)
            {
                ActivationType = ToastActivationType.Foreground
            };
        }
    }
}
