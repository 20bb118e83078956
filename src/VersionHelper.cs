using System;

namespace AutoUpdate
{
    public static class VersionHelper
    {
        public static Version AddZeroRevisionIfNotSpecified(Version version)
        {
            Version fixedVersion = version;
            // Revision is -1 when the version was parsed from fewer than four parts, e.g. "2.1.5"
            // becomes 2.1.5.0. Versions with two parts keep Build at -1, and the constructor would
            // throw for them.
            if (version.Revision == -1)
            {
                fixedVersion = new Version(version.Major, version.Minor, version.Build, 0);
            }

            return fixedVersion;
        }
    }
}
