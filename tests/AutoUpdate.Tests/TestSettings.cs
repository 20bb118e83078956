using AutoUpdate.AutoUpdateStorage;
using CommonServiceLocator;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AutoUpdate.Tests
{
    /// <summary>
    /// Settings files in a temporary folder, wired as the start wires them: the shared settings
    /// repository behind the ServiceLocator and the updater's own file in AutoUpdateConfiguration.
    /// </summary>
    public class TestSettings : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "AutoUpdateTests", Guid.NewGuid().ToString("N"));
        public readonly SharedSettingsRepository Repository;

        public TestSettings()
        {
            Directory.CreateDirectory(Folder);
            Repository = new SharedSettingsRepository(SharedSettingsFile);
            var locator = new Locator(Repository);
            ServiceLocator.SetLocatorProvider(() => locator);
            AutoUpdateConfiguration.Load(FileIn("AutoUpdateSettings.xml"));
        }

        public string SharedSettingsFile => FileIn("SharedSettings.xml");

        public string FileIn(string name) => Path.Combine(Folder, name);

        /// <summary>
        /// Waits up to five seconds for what another thread or file watcher delivers, running what
        /// was posted to this thread meanwhile (the Windows Forms context that a NotifyIcon installs).
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        public void Dispose()
        {
            Repository.Dispose();
            AutoUpdateConfiguration.Dispose();
            Directory.Delete(Folder, true);
        }

        private class Locator : ServiceLocatorImplBase
        {
            private readonly ISharedSettingsRepository repository;

            public Locator(ISharedSettingsRepository repository)
            {
                this.repository = repository;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(ISharedSettingsRepository) ? repository : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new[] { DoGetInstance(serviceType, null) };
            }
        }
    }
}
