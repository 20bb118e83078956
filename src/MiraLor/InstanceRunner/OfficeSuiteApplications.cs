using QuareFen.Modules;
using System;
using System.IO;
using System.Linq;

namespace MiraLor.InstanceRunner
{
    /// <summary>
    /// Maps a suite application's name to its module and executable, which sits next to the
    /// updater.
    /// </summary>
    public class OfficeSuiteApplications
    {
        public bool TryGetModule(string name, out Modules module)
        {
            module = default(Modules);
            // Only defined names count, so a number or a list of names is refused.
            return name != null
                && Enum.GetNames(typeof(Modules)).Contains(name.Trim(), StringComparer.OrdinalIgnoreCase)
                && Enum.TryParse(name, true, out module);
        }

        public static string GetExeFileName(Modules module)
        {
            string updaterFolder = Path.GetDirectoryName(typeof(OfficeSuiteApplications).Assembly.Location);
            return Path.Combine(updaterFolder, module + ".exe");
        }
    }
}
