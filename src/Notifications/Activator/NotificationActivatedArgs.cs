using System;

namespace AutoUpdate.Notifications.Activator
{
    public class NotificationActivatedArgs : EventArgs
    {
        public NotificationActivatedArgs(string invokedArgs)
        {
            InvokedArgs = invokedArgs;
        }

        /// <summary>
        /// The arguments of the clicked toast or button.
        /// </summary>
        public string InvokedArgs { get; private set; }
    }
}
