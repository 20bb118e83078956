/*
 * Runs the promotions flow against a feed file that the Api stub reads, with a fresh
 * Promotions.xml per test. WriteFeed sets the feed, then PromotionsPeriodicDownloader or
 * PromotionsSynchronizer pulls it through PromotionsXmlSerializer, and the tests check which
 * promotions raise a notification and which keep their presented flag. Other tests check the
 * visibility filter, the toast XML built from ToastNotificationDetails, and how an exchange code
 * is added to a URL. The feed file and MSConnect.Instance are shared by every test, so each test
 * writes the feed before it reads it.
 */
using AutoUpdate.Notifications;
using AutoUpdate.Promotions;
using Microsoft.Toolkit.Uwp.Notifications;
using MiraLor.MSConnect;
using MiraLor.Promotions;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace AutoUpdate.Tests
{
    public class PromotionTests : IDisposable
    {
        // The feed that the tests' App.config names as PromotionsUrl.
        private const string FeedFile = "/tmp/AutoUpdateTests/promotions-feed.xml";
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so every test gets its own
        /// settings folder, and Dispose deletes it.
        /// </summary>
        private readonly TestSettings settings = new TestSettings();

        public void Dispose() => settings.Dispose();

        /// <summary>
        /// Writes one Promotion element per id, each already active and titled "Title " plus its
        /// id. With no ids it writes an empty Promotions element; the folder is created because it
        /// may not exist yet.
        /// </summary>
        private static void WriteFeed(params string[] ids)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FeedFile));
            File.WriteAllText(FeedFile, "<Promotions>" + string.Concat(ids.Select(id =>
                $"<Promotion><Id>{id}</Id><ActiveFromUtc>2020-01-01T00:00:00Z</ActiveFromUtc>" +
                $"<Payload><NotificationTitle>Title {id}</NotificationTitle><NotificationContent>Content</NotificationContent></Payload></Promotion>")) +
                "</Promotions>");
        }

        [Fact]
        public async Task DownloaderWritesThePromotionsFileAndNotifiesOnlyUnpresentedPromotions()
        {
            WriteFeed("spring", "summer");
            var serializer = new PromotionsXmlSerializer(settings.FileIn("Promotions.xml"));
            int notified = 0;
            var downloader = new PromotionsPeriodicDownloader(serializer, 60000);
            downloader.NewPromotionsDownloaded += (sender, e) => Interlocked.Increment(ref notified);

            downloader.Start();
            // Two new promotions arrive, yet the count must be exactly 1, so the test expects one
            // event per download, not one per promotion.
            Assert.True(TestSettings.WaitFor(() => notified == 1));
            downloader.Stop();
            Assert.Equal(new[] { "spring", "summer" }, serializer.Read().Select(p => p.Id));
            Assert.NotEqual(default(DateTime), PromotionsSettings.LastPromotionDownloadTime);

            // Marking every stored promotion as presented, then resetting the stored download time
            // to default, sets up a second download whose promotions are all already presented.
            serializer.Modify(promotions => promotions.ForEach(p => p.IsPresented = true));
            await PromotionsSettings.SetLastPromotionDownloadTime(default(DateTime));
            DateTime written = File.GetLastWriteTimeUtc(settings.FileIn("Promotions.xml"));
            var second = new PromotionsPeriodicDownloader(serializer, 60000);
            second.NewPromotionsDownloaded += (sender, e) => Interlocked.Increment(ref notified);

            second.Start();
            // The rewrite of Promotions.xml shows that the second download is done. The 300 ms
            // sleep then gives a late event time to arrive before the count is checked.
            Assert.True(TestSettings.WaitFor(() => File.GetLastWriteTimeUtc(settings.FileIn("Promotions.xml")) != written));
            Thread.Sleep(300);
            second.Stop();
            // Still 1: promotions that are already presented must not raise
            // NewPromotionsDownloaded again.
            Assert.Equal(1, notified);
        }

        [Fact]
        public async Task SyncWithoutStoredFileThenKeepsPresentedAndReportsObsolete()
        {
            var serializer = new PromotionsXmlSerializer(settings.FileIn("Promotions.xml"));
            // MSConnect.Instance.Api reads the feed that WriteFeed produces, so the feed content
            // decides what Sync returns.
            var synchronizer = new PromotionsSynchronizer(MSConnect.Instance.Api, serializer, new MiraLor.Logging.Logger());
            WriteFeed("spring", "summer");

            // With no stored Promotions.xml, every feed promotion counts as downloaded and none
            // counts as obsolete.
            PromoSyncResult first = await synchronizer.Sync(CancellationToken.None);
            Assert.Equal(2, first.DownloadedPromos.Count());
            Assert.Empty(first.ObsoletePromos);

            // Between syncs, "spring" is marked presented and the feed changes from spring and
            // summer to spring and autumn.
            serializer.Modify(promotions => promotions.Single(p => p.Id == "spring").IsPresented = true);
            WriteFeed("spring", "autumn");
            PromoSyncResult second = await synchronizer.Sync(CancellationToken.None);

            // After the second sync, "spring" keeps its presented flag from the stored copy and
            // the new "autumn" starts unpresented. "summer", which left the feed, is reported
            // obsolete, and the stored file ends up holding the feed's ids in feed order.
            Assert.True(second.DownloadedPromos.Single(p => p.Id == "spring").IsPresented);
            Assert.False(second.DownloadedPromos.Single(p => p.Id == "autumn").IsPresented);
            Assert.Equal("summer", second.ObsoletePromos.Single().Id);
            Assert.Equal(new[] { "spring", "autumn" }, serializer.Read().Select(p => p.Id));
        }

        /// <summary>
        /// Gives a baseline promotion that every filter rule lets through: active since yesterday,
        /// with no end, version bounds or edition, and not marked for premium. The optional action
        /// changes one field so that a single rule can be tested at a time.
        /// </summary>
        private static Promotion Promo(Action<Promotion> change = null)
        {
            var promotion = new Promotion
            {
                Id = "p",
                ActiveFromUtc = DateTime.UtcNow.AddDays(-1),
                Payload = new PromotionPayload { NotificationTitle = "Title", NotificationContent = "Content" }
            };
            change?.Invoke(promotion);
            return promotion;
        }

        [Fact]
        public void VisibilityFilterAppliesPresentedActiveVersionEditionAndPremiumRules()
        {
            var filter = new ToastPromotionVisibilityFilter();
            var version = new Version(2, 0, 0, 0);

            // The third argument is matched against Edition and the fourth decides the premium
            // rule, as the last four asserts show.
            Assert.True(filter.Filter(Promo(), version, null, false));
            Assert.False(filter.Filter(Promo(p => p.IsPresented = true), version, null, false));
            Assert.False(filter.Filter(Promo(p => p.ActiveFromUtc = DateTime.UtcNow.AddDays(1)), version, null, false));
            // An ActiveToUtc a minute in the past hides the promotion.
            Assert.False(filter.Filter(Promo(p => p.ActiveToUtc = DateTime.UtcNow.AddMinutes(-1)), version, null, false));
            Assert.True(filter.Filter(Promo(p => { p.MinVersion = "2.0"; p.MaxVersion = "2.0.0.0"; }), version, null, false));
            Assert.False(filter.Filter(Promo(p => p.MinVersion = "2.0.0.1"), version, null, false));
            Assert.False(filter.Filter(Promo(p => p.MaxVersion = "1.9"), version, null, false));
            // A promotion limited to an edition is hidden when no edition is given. Its match
            // against "home" shows the comparison ignores case.
            Assert.False(filter.Filter(Promo(p => p.Edition = "Home"), version, null, false));
            Assert.True(filter.Filter(Promo(p => p.Edition = "Home"), version, "home", false));
            // When the fourth argument is true, only promotions with VisibleForPremium set are
            // shown.
            Assert.False(filter.Filter(Promo(), version, null, true));
            Assert.True(filter.Filter(Promo(p => p.VisibleForPremium = true), version, null, true));
        }

        [Fact]
        public void ToastHasTitleContentButtonsAndLaunchArguments()
        {
            var details = new ToastNotificationDetails("QuareFen", "Version 2.0 is available")
            {
                ToastActions = new[]
                {
                    new ToastAction("Install", "install") { ActivationType = ToastActivationType.Foreground },
                    new ToastAction("Skip", "skip") { ActivationType = ToastActivationType.Background }
                },
                NotificationTapArgs = "ToastArgs:https://localhost/offer"
            };

            // The ToastNotification content is read back as XML so that its attributes and
            // elements can be checked.
            XElement toast = XElement.Parse(new ToastNotificationCreator().Create(details).Content.GetXml());

            // NotificationTapArgs becomes the launch attribute on the toast's root element.
            Assert.Equal("ToastArgs:https://localhost/offer", (string) toast.Attribute("launch"));
            Assert.Equal(new[] { "QuareFen", "Version 2.0 is available" }, toast.Descendants("text").Select(t => t.Value));
            var buttons = toast.Descendants("action").ToList();
            Assert.Equal(new[] { "Install", "Skip" }, buttons.Select(b => (string) b.Attribute("content")));
            Assert.Equal(new[] { "install", "skip" }, buttons.Select(b => (string) b.Attribute("arguments")));
            // Only the second button's activationType is checked; it is expected as the lowercase
            // "background".
            Assert.Equal("background", (string) buttons[1].Attribute("activationType"));
        }

        [Fact]
        public async Task AccountTokenNeedsASignedInUserAndJoinsAnExistingQuery()
        {
            // No user is signed in yet, so the stub's GetExchangeCodeParameters returns a faulted
            // task, and AddAccountToken is expected to pass the InvalidOperationException on.
            await Assert.ThrowsAsync<InvalidOperationException>(() => UrlAccountToken.AddAccountToken("https://localhost/page"));

            // MSConnectUser has no sign-out, so this sign-in stays on the shared singleton for the
            // rest of the run. The first assert therefore holds only while no earlier test has
            // signed a user in.
            MSConnect.Instance.CurrentUser.SignIn("user@localhost");

            // The stub's code is 32 hex digits, which \w+ matches. A URL that already has a query
            // gets the code joined with "&". A URL without one is expected to gain "/?" before it.
            Assert.Matches(@"^https://localhost/page\?a=1&exchange_code=\w+$", await UrlAccountToken.AddAccountToken("https://localhost/page?a=1"));
            Assert.Matches(@"^https://localhost/page/\?exchange_code=\w+$", await UrlAccountToken.AddAccountToken("https://localhost/page"));
        }
    }
}
