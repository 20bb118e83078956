// Stand-in for the toolkit's Windows-only COM notification activator base (not in its netstandard1.4 build): nothing here calls OnActivated; only a direct call does.
namespace Microsoft.Toolkit.Uwp.Notifications
{
    public abstract class NotificationActivator
    {
        public abstract void OnActivated(string arguments);
    }
}
