using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using MiraLor;
using MiraLor.MSConnect;


namespace AutoUpdate.Notifications
{
	class OfficeSuiteBalloonTipNotification : Notification
	{
        /// <summary>
        /// Passed to ShowBalloonTip as the display timeout, 20 seconds.
        /// </summary>
        const int DisplayTimeoutMs = 20000;

        /// <summary>
        /// NotifyIcon.Text throws for a tooltip longer than 63 characters.
        /// </summary>
        const int MaxTooltipLength = 63;

		readonly NotifyIcon _notifyIcon;

        private NotificationDetails _notificationDetails;

        private readonly string iconPath;

        public OfficeSuiteBalloonTipNotification(NotificationDetails notificationDetails, string iconPath)
        {
            // A NotifyIcon is created per notification; Hide disposes it and its icon.
            _notifyIcon = new NotifyIcon();

            _notificationDetails = notificationDetails ?? throw new ArgumentNullException(nameof(notificationDetails));
            this.iconPath = iconPath;
        }

		internal override void Show()
		{
            _notifyIcon.BalloonTipTitle = _notificationDetails.Title;
            _notifyIcon.BalloonTipText = _notificationDetails.Content;
            _notifyIcon.Text = _notificationDetails.Content?.Length > MaxTooltipLength ? _notificationDetails.Content.Substring(0, MaxTooltipLength) : _notificationDetails.Content;

            // Get the resource stream to get the image.
            var sri = System.Windows.Application.GetResourceStream(new Uri(this.iconPath, UriKind.Relative));
            using (sri.Stream)
            {
                _notifyIcon.Icon = new Icon(sri.Stream);
            }
            
            // Subscribe to the event to open the providen url.
            // - Balloon Tip Clicked event.
            // - Just clicking on the icon in tray.
            // - DoubleClick on the icon in tray.
            _notifyIcon.BalloonTipClicked += NotifyIcon_Click;
            _notifyIcon.Click += NotifyIcon_Click;
            // Three handlers are added on each Show; calling Show twice would run the action twice
            // per click.
            _notifyIcon.DoubleClick += NotifyIcon_Click;

            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(DisplayTimeoutMs, _notificationDetails.Title, _notificationDetails.Content, ToolTipIcon.Info);
		}

        private async void NotifyIcon_Click(object sender, EventArgs e)
        {
            // This is because we don't unsubscribe from the click event
            // and it gets triggered on the dispose of NotifyIcon.
            Hide(); 
            await ExecuteAction(_notificationDetails.ActionUrl, MSConnect.Instance.CurrentUser.IsLogged);
        }

        internal override void Hide()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Icon?.Dispose();
            _notifyIcon.Dispose();
        }
	}
}
