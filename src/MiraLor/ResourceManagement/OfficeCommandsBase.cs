namespace MiraLor.ResourceManagement
{
    /// <summary>
    /// An application's command set: its name, the prefix of its generated code file, and the
    /// setup of its command descriptors.
    /// </summary>
    public abstract class OfficeCommandsBase
    {
        public abstract string ApplicationCommandsName { get; }

        public abstract string CodeFilePrefix { get; }

        public abstract void InitializeCommandDescriptors();
    }
}
