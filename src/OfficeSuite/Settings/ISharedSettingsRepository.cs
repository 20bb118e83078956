using System;
using System.Collections.Generic;
using System.Threading;

namespace OfficeSuite.Settings
{
    /// <summary>
    /// Settings shared by the updater and the suite's apps.
    /// </summary>
    public interface ISharedSettingsRepository
    {
        /// <summary>
        /// The settings proxy for IAutoUpdateSettings or IUILanguageDetails.
        /// </summary>
        T Get<T>() where T : class;

        /// <summary>
        /// Calls changed with the names of T's properties whose values changed, posted to context
        /// (directly when null), until the returned object is disposed.
        /// </summary>
        IDisposable SubscribeForNotifications<T>(Action<IEnumerable<string>> changed, SynchronizationContext context);
    }
}
