// Stand-in for the Windows shell's toast event arguments: plain data; the shell that would fill them is not here.
using System;

namespace Windows.UI.Notifications
{
    public class ToastActivatedEventArgs
    {
        public string Arguments { get; set; }
    }

    public class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; set; }
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut
    }

    public class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; set; }
    }
}
