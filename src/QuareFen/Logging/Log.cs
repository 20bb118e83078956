using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace QuareFen.Logging
{
    /// <summary>
    /// Writes one timestamped line per call through Trace. The text is formatted only when
    /// arguments are given, because messages often hold exception text with braces.
    /// </summary>
    public static class Log
    {
        public static void WriteRelease(string tag, string format, params object[] args)
        {
            string message = args != null && args.Length > 0 ? string.Format(format, args) : format;
            Write("RELEASE", tag, message);
        }

        public static void WriteDebug(string tag, string message)
        {
            Write("DEBUG", tag, message);
        }

        private static void Write(string level, string tag, string message)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}: {4}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, tag, message));
        }
    }
}
