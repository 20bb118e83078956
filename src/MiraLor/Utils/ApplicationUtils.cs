using System;

namespace MiraLor.Utils
{
    /// <summary>
    /// Version of the updater assembly itself, whichever process hosts it.
    /// </summary>
    public static class ApplicationUtils
    {
        public static string GetApplicationVersion()
        {
            return GetCurrentApplicationVersion().ToString(4);
        }

        public static Version GetCurrentApplicationVersion()
        {
            return typeof(ApplicationUtils).Assembly.GetName().Version;
        }
    }
}
