/*
 * Tests an update-check service against a local feed file, and a checker that decides whether
 * silent updates stay allowed. Each update test writes a feed and builds the service from the
 * feed's file URI and the settings repository. The Check helper then starts the service, waits for
 * one check to finish and stops it again. Update state is read and written through the static
 * AutoUpdateSettings, which the tests both set and assert on.
 */
using MiraLor.AutoUpdate;
using MiraLor.AutoUpdate.SilentUpdateAllowance;
using MiraLor.Utils;
using OfficeSuite.Settings;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace AutoUpdate.Tests
{
    public class UpdateTests : IDisposable
    {
        private readonly TestSettings settings = new TestSettings();

        public void Dispose() => settings.Dispose();

        /// <summary>
        /// Each call overwrites the same appcast.xml, so later feeds replace earlier ones. The feed
        /// lists an old 0.9 item plus the requested version marked silent, and the result is a file
        /// URI the service can load.
        /// </summary>
        private string WriteFeed(string version)
        {
            string feed = settings.FileIn("appcast.xml");
            File.WriteAllText(feed,
                "<rss xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel>" +
                "<item><title>Old</title><enclosure url=\"setup-old.exe\" sparkle:version=\"0.9\" /></item>" +
                $"<item><title>New</title><enclosure url=\"setup.exe\" sparkle:version=\"{version}\" sparkle:silent=\"true\" /></item>" +
                "</channel></rss>");
            return new Uri(feed).AbsoluteUri;
        }

        /// <summary>
        /// Runs one check of the service and tells whether it found an update.
        /// </summary>
        private bool Check(AutoUpdateService service)
        {
            bool found = false;
            var checkedEvent = new ManualResetEventSlim();
            // Both handlers are attached before StartService, so an event raised by the first
            // check is not missed.
            service.UpdateFound += () => found = true;
            service.CheckForUpdateExecuted += (sender, e) => checkedEvent.Set();
            service.StartService();
            // Fails the test if no check completes within ten seconds, so even a broken or missing
            // feed must still raise CheckForUpdateExecuted.
            Assert.True(checkedEvent.Wait(TimeSpan.FromSeconds(10)));
            service.StopService();
            return found;
        }

        [Fact]
        public void NewerVersionInFeedIsFoundAndRecordedAsPending()
        {
            var service = new AutoUpdateService(WriteFeed("99.1.0"), settings.Repository);

            Assert.True(Check(service));
            Assert.Equal("99.1.0.0", service.UpdateVersion);
            Assert.True(service.SilentInstallSupported);
            Assert.Equal("99.1.0.0", AutoUpdateSettings.PendingUpdateVersion);
        }

        [Fact]
        public void RunningOrSkippedVersionAndBrokenFeedAreNotOffered()
        {
            Assert.False(Check(new AutoUpdateService(WriteFeed(ApplicationUtils.GetApplicationVersion()), settings.Repository)));

            var skipping = new AutoUpdateService(WriteFeed("99.1.0.0"), settings.Repository);
            Assert.True(Check(skipping));
            // The skip must persist, because a fresh service reading the same feed then finds
            // nothing.
            skipping.SkipThisUpdate();
            Assert.False(Check(new AutoUpdateService(WriteFeed("99.1.0.0"), settings.Repository)));

            File.WriteAllText(settings.FileIn("broken.xml"), "<rss><channel><item>");
            Assert.False(Check(new AutoUpdateService(new Uri(settings.FileIn("broken.xml")).AbsoluteUri, settings.Repository)));
            Assert.False(Check(new AutoUpdateService(new Uri(settings.FileIn("missing.xml")).AbsoluteUri, settings.Repository)));
        }

        [Fact]
        public void SilentUpdateIsDisabledByFailuresOrWaitingAndResetAllowsItAgain()
        {
            var checker = new SilentUpdatePermissionChecker(60, 3);
            SilentUpdatePermissionWriter.NewUpdateReceived();
            Assert.False(checker.ShouldDisableSilentUpdate().ShouldDisableUpdate);

            // Three recorded failures are enough to make this checker disable silent update.
            AutoUpdateSettings.AutomaticUpdateFailuresCount = 3;
            Assert.True(checker.ShouldDisableSilentUpdate().ShouldDisableUpdate);

            SilentUpdatePermissionWriter.Reset();
            Assert.False(checker.ShouldDisableSilentUpdate().ShouldDisableUpdate);

            // A first-received time 61 minutes in the past, followed by another update, also makes
            // the checker disable silent update.
            AutoUpdateSettings.FirstUpdateReceivedUtc = DateTime.UtcNow.AddMinutes(-61);
            SilentUpdatePermissionWriter.NewUpdateReceived();
            Assert.True(checker.ShouldDisableSilentUpdate().ShouldDisableUpdate);
        }
    }
}
