/*
 * Holds the updater's local settings proxies. It registers the tag manager settings interface with
 * the interceptor and exposes a proxy over it, along with the interceptor itself.
 */
using MiraLor.Settings;
using OfficeSuite.TagManager.MsTagManager.Fetch;
using QuareFen.Configuration.Core.Box;

namespace AutoUpdate.AutoUpdateStorage
{
    public class AutoUpdateLocalSettings
    {
        public AutoUpdateLocalSettings(InterfaceInterceptor interceptor)
        {
            Interceptor = interceptor;
            // The interface and its property list are registered before the proxy that goes
            // through the same interceptor is created.
            interceptor.Register(typeof(ITagManagerSettings), ITagManagerSettingsImpl.GetPropertyInfo());
            TagManagerSettings = new ITagManagerSettingsImpl(interceptor);
        }

        public ITagManagerSettings TagManagerSettings { get; }

        /// <summary>
        /// For settings without a proxy of their own (PromotionsSettings registers itself).
        /// </summary>
        public InterfaceInterceptor Interceptor { get; }
    }
}
