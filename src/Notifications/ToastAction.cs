/*
 * A button on a toast: its label, the argument string delivered when it is activated, and the
 * activation type. Label and arguments must not be null, empty or whitespace, or the constructor
 * throws ArgumentNullException.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;

namespace AutoUpdate.Notifications
{
    public class ToastAction
    {
        public ToastAction(string content, string arguments)
        {
            if(string.IsNullOrWhiteSpace(content))
            {
                throw new ArgumentNullException(nameof(content));
            }

            if (string.IsNullOrWhiteSpace(arguments))
            {
                throw new ArgumentNullException(nameof(arguments));
            }
            Content = content;
            Arguments = arguments;
        }

        public string Content { get; private set; }
        public string Arguments { get; private set; }

        public ToastActivationType ActivationType
        {
            get;set;
        }
    }

}
