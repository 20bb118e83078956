/*
 * Keeps the command set and prefix handed to Initialize for the rest of the process; both
 * properties are null until Initialize runs.
 */
using QuareFen.Logging;

namespace MiraLor.ResourceManagement
{
    /// <summary>
    /// Holds the application's command set and resource prefix.
    /// </summary>
    public static class ControlsManager
    {
        private const string TAG = nameof(ControlsManager);

        public static OfficeCommandsBase Commands { get; private set; }

        public static string Prefix { get; private set; }

        public static void Initialize(OfficeCommandsBase commands, string prefix)
        {
            // Assigned before InitializeCommandDescriptors, so both are already set while it runs.
            Commands = commands;
            Prefix = prefix;
            commands.InitializeCommandDescriptors();
            Log.WriteRelease(TAG, "Commands '{0}' initialized.", commands.ApplicationCommandsName);
        }
    }
}
