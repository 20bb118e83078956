/*
 * Enumerates the update modes: automatically, manually, or disabled.
 */
namespace MiraLor.AutoUpdate
{
    public enum AutoUpdateType
    {
        Automatically,
        Manually,
        Disabled
    }
}
