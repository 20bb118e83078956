using System;

namespace AutoUpdate
{
    public static class VersionHelper
    {
        public static Version AddZeroRevisionIfNotSpecified(Version version)
        {
            Version fixedVersion = version;
            // Revision is -1 when the version was parsed from fewer than four parts, e.g. "2.1.5"
            // becomes 2.1.5.0. A missing Build (-1 for two parts) counts as 0: "2.1" becomes 2.1.0.0.
            if (version.Revision == -1)
            {
                fixedVersion = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), 0);
            }

            return fixedVersion;
        }
    }
}
