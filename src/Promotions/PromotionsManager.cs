/*
 * Wires the promotion pipeline: one XML serializer is shared by a periodic downloader and a
 * presenter, and each time the downloader reports new promotions the presenter displays them.
 * Nothing downloads or displays until Start is called.
 */
using MiraLor;
using MiraLor.Promotions;
namespace AutoUpdate.Promotions
{
    public class PromotionsManager
    {
        private PromotionsPeriodicDownloader _promotionsDownloader;
        private PromotionsPresenter _promotionsPresenter;

        public PromotionsManager(string balloonIconPath)
        {
            var promotionSerializer = new PromotionsXmlSerializer(PathConstants.PromotionsFileName);

            _promotionsPresenter = new PromotionsPresenter(new AutoUpdate.Notifications.PromotionNotificationFactory(balloonIconPath), promotionSerializer);

            // Minutes to milliseconds, e.g. 30 minutes gives 1,800,000 ms.
            double pollIntervalMs = AppConfiguration.CheckForPromotionsInMinutes * 60000;
            _promotionsDownloader = new PromotionsPeriodicDownloader(promotionSerializer, pollIntervalMs);
        }

        public void Start()
        {
            _promotionsDownloader.NewPromotionsDownloaded += PromotionsDownloader_NewPromotionsDownloaded;
            _promotionsDownloader.Start();
        }

        private void PromotionsDownloader_NewPromotionsDownloaded(object sender, System.EventArgs e)
        {
            _promotionsPresenter.PresentPromotions();
        }
    }
}
