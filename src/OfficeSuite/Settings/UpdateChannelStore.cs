/*
 * Reads AutoUpdateSettings.UpdateChannel on every get, holding no value of its own.
 */
namespace OfficeSuite.Settings
{
    public class UpdateChannelStore : IUpdateChannelStore
    {
        public string UpdateChannel
        {
            get { return AutoUpdateSettings.UpdateChannel; }
        }
    }
}
