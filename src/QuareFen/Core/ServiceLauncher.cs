using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using System.Diagnostics;
using System.Reflection;

namespace QuareFen.Core
{
    /// <summary>
    /// Starts the running program's own executable again as a new process.
    /// </summary>
    public class ServiceLauncher : IServiceLauncher
    {
        private const string TAG = nameof(ServiceLauncher);

        public void Launch()
        {
            string path = Assembly.GetEntryAssembly().Location;
            Log.WriteRelease(TAG, "Launching {0}", path);
            Process.Start(path);
        }
    }
}
