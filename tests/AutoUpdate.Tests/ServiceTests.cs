/*
 * Checks the updater's services against per-test settings files. A second SharedSettingsRepository
 * on the same shared file plays the suite; the values it writes must reach the test repository's
 * subscribers, the static AutoUpdateSettings events and an AutoUpdateController. It also checks
 * that the tag-manager storage keeps its check time in UTC across a reload of the configuration.
 * The command-line parser, the single-instance guard with its named-pipe quit command, the feed
 * URL builder and the version helper are checked on fixed inputs. Changes arrive on other threads,
 * so every wait goes through TestSettings.WaitFor.
 */
using AutoUpdate.AutoUpdateStorage;
using AutoUpdate.TagManager;
using MiraLor;
using MiraLor.AppModule;
using MiraLor.AutoUpdate;
using MiraLor.CommandLine;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Xunit;

namespace AutoUpdate.Tests
{
    public class ServiceTests : IDisposable
    {
        private readonly TestSettings settings = new TestSettings();

        public void Dispose() => settings.Dispose();

        [Fact]
        public void ChangesWrittenByTheSuiteReachSubscribersAndTheChannelAndClosedEvents()
        {
            var changed = new List<string>();
            bool channelChanged = false, applicationClosed = false;
            EventHandler onChannelChanged = (sender, e) => channelChanged = true;
            Action onApplicationClosed = () => applicationClosed = true;
            // AutoUpdateSettings events are static, so the handlers are removed in finally;
            // otherwise later tests would still fire them.
            AutoUpdateSettings.UpdateChannelChanged += onChannelChanged;
            AutoUpdateSettings.ApplicationClosed += onApplicationClosed;

            try
            {
                // The subscription is on the test's own repository, not the writing one, so only
                // changes that cross the shared file are seen. The handler runs on another thread,
                // hence the lock around changed.
                using (settings.Repository.SubscribeForNotifications<IUILanguageDetails>(names => { lock (changed) changed.AddRange(names); }, null))
                using (var suite = new SharedSettingsRepository(settings.SharedSettingsFile))
                {
                    // Of the three writes, only LangCode belongs to IUILanguageDetails, so the
                    // subscriber must see exactly that one name. The other two writes should raise
                    // UpdateChannelChanged and ApplicationClosed.
                    suite.Get<IUILanguageDetails>().LangCode = "de";
                    suite.Get<IAutoUpdateSettings>().UpdateChannel = "beta";
                    suite.Get<IAutoUpdateSettings>().LastApplicationClosedUtc = DateTime.UtcNow;

                    Assert.True(TestSettings.WaitFor(() => channelChanged && applicationClosed));
                    lock (changed)
                    {
                        Assert.Equal(new[] { nameof(IUILanguageDetails.LangCode) }, changed);
                    }
                    Assert.Equal("beta", AutoUpdateSettings.UpdateChannel);
                }
            }
            finally
            {
                AutoUpdateSettings.UpdateChannelChanged -= onChannelChanged;
                AutoUpdateSettings.ApplicationClosed -= onApplicationClosed;
            }
        }

        [Fact]
        public void UpdateTypeWrittenByTheSuiteClearsInstallTrackingAndReachesTheController()
        {
            var controller = new AutoUpdateController(3u, new Uri(settings.FileIn("appcast.xml")).AbsoluteUri, new[] { "Documents" },
                false, "Resources/AutoUpdate.ico", "NewUpdateAvailable", "NewUpdateAvailableTooltip", true, new GA4Analytics(),
                settings.Repository);
            bool typeChanged = false;
            controller.UpdateTypeChanged += () => typeChanged = true;
            // Install-tracking state is set beforehand so that the test can see it cleared.
            AutoUpdateSettings.InstallingVersion = "99.0.0.0";
            AutoUpdateSettings.PendingAutomaticUpdate = true;

            using (var suite = new SharedSettingsRepository(settings.SharedSettingsFile))
            {
                // The suite repository is disposed right after this write, before the test waits
                // for the change to arrive.
                suite.Get<IAutoUpdateSettings>().AutoInstallUpdatesType = AutoUpdateType.Disabled;
            }

            Assert.True(TestSettings.WaitFor(() => typeChanged));
            // A new update type is expected to clear InstallingVersion and PendingAutomaticUpdate
            // before the controller reports the update as disabled.
            Assert.True(string.IsNullOrEmpty(AutoUpdateSettings.InstallingVersion));
            Assert.False(AutoUpdateSettings.PendingAutomaticUpdate);
            Assert.True(controller.IsUpdateDisabled());
        }

        [Fact]
        public void TagManagerCheckTimeIsDefaultUntilStoredThenUtcAndKept()
        {
            var storage = new AutoUpdateTagManagerSettingsStorage();
            // The check time reads as default(DateTime) until one has been stored.
            Assert.Equal(default(DateTime), storage.GetLastCheckTime());

            DateTime before = DateTime.UtcNow;
            storage.SetLastCheckTime();
            // Reloading from the same file means the value checked next comes back from the file,
            // not from memory.
            AutoUpdateConfiguration.Load(settings.FileIn("AutoUpdateSettings.xml"));

            DateTime stored = storage.GetLastCheckTime();
            // The value must come back marked as UTC and fall between the time before the store
            // and now.
            Assert.Equal(DateTimeKind.Utc, stored.Kind);
            Assert.InRange(stored, before, DateTime.UtcNow);
        }

        [Fact]
        public void CommandLineGivesInstallResultAndUi()
        {
            // A switch with "=" gives its name without the slash and the text after "=" as its
            // value. A bare switch such as "/ui" still gives a key.
            Dictionary<string, string> args = new CommandLineArgumentsParser().Parse(new[] { "/install_result=1603", "/ui" });

            Assert.Equal("1603", args["install_result"]);
            Assert.True(args.ContainsKey("ui"));
        }

        [Fact]
        public void SecondInstanceIsRefusedAndQuitTextCallsBack()
        {
            // A fresh name per run keeps this test from meeting an instance or pipe left by
            // another run.
            string name = "AutoUpdateTests." + Guid.NewGuid().ToString("N");
            int quits = 0;
            using (var first = new ServiceApplication(name))
            {
                Assert.False(first.IsAlreadyRunning());
                bool secondRefused = false;
                // The second instance is created and checked on its own thread and is expected to
                // find the name taken.
                var second = new Thread(() => secondRefused = new ServiceApplication(name).IsAlreadyRunning());
                second.Start();
                second.Join();
                Assert.True(secondRefused);

                first.ListenForQuitCommand(name, () => Interlocked.Increment(ref quits));
                // "Hello" must not trigger the callback, but QuitCommand must, so quits ends at 1.
                // The sleep gives the listener time to wait for the next connection, and Connect
                // gives up after 5 s.
                foreach (string text in new[] { "Hello", ServiceApplication.QuitCommand })
                {
                    Thread.Sleep(500);
                    using (var client = new NamedPipeClientStream(".", name, PipeDirection.Out))
                    {
                        client.Connect(5000);
                        using (var writer = new StreamWriter(client))
                        {
                            writer.Write(text);
                        }
                    }
                }
                Assert.True(TestSettings.WaitFor(() => quits == 1));
            }
        }

        [Fact]
        public void FeedUrlCarriesEveryPart()
        {
            var builder = new WpfOfficeSuiteUrlBuilder(new PartnerRegistryProvider(), new ProductNameProvider(), new AppLinksConfigProvider());

            string url = builder.BuildUpdatesFeedUrl("OfficeSuite", "x64", "Home Edition", "19045", "beta");

            Assert.StartsWith(AppConfiguration.UpdatesServerUrl + "?", url);
            // Each value must follow an "=" in escaped form: the space in "Home Edition" as %20,
            // and the product name through Uri.EscapeDataString.
            foreach (string part in new[] { "OfficeSuite", "x64", "Home%20Edition", "19045", "beta", Uri.EscapeDataString(new ProductNameProvider().ProductName) })
            {
                Assert.Contains("=" + part, url);
            }
        }

        [Fact]
        public void VersionGetsAZeroRevisionOnlyWhenMissing()
        {
            Assert.Equal(new Version(2, 1, 5, 0), VersionHelper.AddZeroRevisionIfNotSpecified(new Version(2, 1, 5)));
            Assert.Equal(new Version(2, 1, 5, 7), VersionHelper.AddZeroRevisionIfNotSpecified(new Version(2, 1, 5, 7)));
            Assert.Equal(new Version(2, 1, 0, 0), VersionHelper.AddZeroRevisionIfNotSpecified(new Version(2, 1)));
        }
    }
}
