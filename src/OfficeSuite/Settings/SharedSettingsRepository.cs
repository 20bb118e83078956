/*
 * Builds one LocalSettingsStore over the given file and hands out typed proxies that read and
 * write it through one InterfaceInterceptor. The constructor registers each interface's property
 * list with the interceptor and keeps proxy and list by type. Get returns the proxy, and
 * SubscribeForNotifications turns the store's changed keys back into member names of one
 * interface.
 */
using MiraLor.Settings;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using QuareFen.Configuration.LocalStorageSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Settings
{
    /// <summary>
    /// The shared settings file: one store, with IAutoUpdateSettings and IUILanguageDetails
    /// proxies over it.
    /// </summary>
    public class SharedSettingsRepository : ISharedSettingsRepository, IDisposable
    {
        private readonly LocalSettingsStore store;
        private readonly InterfaceInterceptor interceptor;
        /// <summary>
        /// Proxies and property lists are keyed by interface type and filled only in the
        /// constructor.
        /// </summary>
        private readonly Dictionary<Type, object> proxies = new Dictionary<Type, object>();
        private readonly Dictionary<Type, IEnumerable<PropertyInfo>> properties = new Dictionary<Type, IEnumerable<PropertyInfo>>();

        public SharedSettingsRepository(string filePath)
        {
            store = new LocalSettingsStore(filePath);
            interceptor = new InterfaceInterceptor(store);
            Add(typeof(IAutoUpdateSettings), IAutoUpdateSettingsImpl.GetPropertyInfo(), new IAutoUpdateSettingsImpl(interceptor));
            Add(typeof(IUILanguageDetails), IUILanguageDetailsImpl.GetPropertyInfo(), new IUILanguageDetailsImpl(interceptor));
        }

        public T Get<T>() where T : class
        {
            // An interface not registered in the constructor throws KeyNotFoundException here.
            return (T) proxies[typeof(T)];
        }

        public IDisposable SubscribeForNotifications<T>(Action<IEnumerable<string>> changed, SynchronizationContext context)
        {
            // Maps each stored key back to its member, e.g. "IUILanguageDetails.LangCode" to
            // "LangCode" when no stored name is given; duplicate stored names would make
            // ToDictionary throw.
            Dictionary<string, string> memberByKey = properties[typeof(T)]
                .ToDictionary(p => InterfaceInterceptor.KeyOf(typeof(T), p.StoredName), p => p.Name);

            Action<IEnumerable<string>> handler = keys =>
            {
                // Keys of other interfaces are dropped, so a subscriber hears only its own members
                // and is not called when none match.
                List<string> members = keys.Where(memberByKey.ContainsKey).Select(key => memberByKey[key]).ToList();
                if (members.Count == 0)
                {
                    return;
                }
                if (context == null)
                {
                    changed(members);
                }
                else
                {
                    // The member list is built before posting, so the posted call reports exactly
                    // the keys of this change.
                    context.Post(_ => changed(members), null);
                }
            };

            store.KeysChanged += handler;
            // Disposing the subscription detaches this handler from the store.
            return new Subscription(() => store.KeysChanged -= handler);
        }

        public void Dispose()
        {
            // Disposing the store stops its file watcher, so later changes by other writers are no
            // longer reported.
            store.Dispose();
        }

        private void Add(Type interfaceType, IEnumerable<PropertyInfo> propertyInfos, object proxy)
        {
            interceptor.Register(interfaceType, propertyInfos);
            properties[interfaceType] = propertyInfos;
            proxies[interfaceType] = proxy;
        }

        private class Subscription : IDisposable
        {
            private Action unsubscribe;

            public Subscription(Action unsubscribe)
            {
                this.unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                // Exchanging the action for null makes the unsubscribe run at most once, even if
                // Dispose is called again or concurrently.
                Interlocked.Exchange(ref unsubscribe, null)?.Invoke();
            }
        }
    }
}
