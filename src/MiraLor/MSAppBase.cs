using AutoUpdate.AutoUpdateStorage;
using MiraLor.Utils;
using QuareFen.Logging;
using QuareFen.Telemetry;
using System;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Base of the suite's WPF applications: loads the application's local settings file and points
    /// telemetry at its host before anything else runs.
    /// </summary>
    public abstract class MSAppBase : Application
    {
        private const string TAG = nameof(MSAppBase);
        private readonly string name;

        protected MSAppBase(string settingsFile, string name, string telemetryHost)
        {
            AutoUpdateConfiguration.Load(settingsFile);
            this.name = name;
            MsTelemetry.Instance.Host = telemetryHost;
        }

        protected void LogAssemblyInfo()
        {
            Log.WriteRelease(TAG, "{0} version {1}, platform {2}, OS {3}",
                name, ApplicationUtils.GetApplicationVersion(), new BinaryPlatform().GetPlatform(), Environment.OSVersion);
        }
    }
}
