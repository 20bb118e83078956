using AutoUpdate.Promotions;
using MiraLor.Logging;
using MiraLor.MSConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Promotions
{
    /// <summary>
    /// Replaces the stored promotions with the service's, keeping what was already presented, and
    /// reports the stored promotions that the service dropped.
    /// </summary>
    public class PromotionsSynchronizer
    {
        private const string TAG = nameof(PromotionsSynchronizer);
        private readonly Api api;
        private readonly PromotionsXmlSerializer serializer;
        private readonly Logger logger;

        public PromotionsSynchronizer(Api api, PromotionsXmlSerializer serializer, Logger logger)
        {
            this.api = api;
            this.serializer = serializer;
            this.logger = logger;
        }

        public async Task<PromoSyncResult> Sync(CancellationToken token)
        {
            List<Promotion> downloaded = await api.GetPromotionsAsync(token);
            List<Promotion> stored = ReadStored();
            var comparer = new PromotionEqualityComparer();

            foreach (var promotion in downloaded)
            {
                Promotion storedPromotion = stored.FirstOrDefault(item => comparer.Equals(item, promotion));
                if (storedPromotion != null)
                {
                    promotion.IsPresented = storedPromotion.IsPresented;
                }
            }

            // Matched with Equals only: the comparer's GetHashCode throws for a promotion without an id.
            List<Promotion> obsolete = stored.Where(item => !downloaded.Any(promotion => comparer.Equals(item, promotion))).ToList();

            serializer.Write(downloaded);
            logger.Write(TAG, string.Format("Promotions synchronized: {0} downloaded, {1} obsolete.", downloaded.Count, obsolete.Count));

            return new PromoSyncResult { DownloadedPromos = downloaded, ObsoletePromos = obsolete };
        }

        /// <summary>
        /// A broken file gives no stored promotions, so the write that follows replaces it.
        /// </summary>
        private List<Promotion> ReadStored()
        {
            try
            {
                return serializer.Read();
            }
            catch (Exception e)
            {
                logger.Write(TAG, "Failed reading the stored promotions: " + e);
                return new List<Promotion>();
            }
        }
    }
}
