/*
 * Read-only access to the update channel, implemented by UpdateChannelStore.
 */
namespace OfficeSuite.Settings
{
    public interface IUpdateChannelStore
    {
        string UpdateChannel { get; }
    }
}
