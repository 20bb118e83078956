using System;

namespace MiraLor.Utils
{
    public static class Windows10Detector
    {
        /// <summary>
        /// False on any system that is not Windows NT, for example Linux under Mono.
        /// </summary>
        public static bool IsWindows10OrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major >= 10;
        }
    }
}
