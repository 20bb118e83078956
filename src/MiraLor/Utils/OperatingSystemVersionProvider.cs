/*
 * Reads the operating system's build number and returns it as invariant-culture digits.
 */
using System;
using System.Globalization;

namespace MiraLor.Utils
{
    public class OperatingSystemVersionProvider
    {
        public string CurrentBuild
        {
            get { return Environment.OSVersion.Version.Build.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
