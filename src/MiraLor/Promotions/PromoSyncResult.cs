using System.Collections.Generic;

namespace MiraLor.Promotions
{
    public class PromoSyncResult
    {
        /// <summary>
        /// The feed's promotions, with IsPresented taken over from the stored ones.
        /// </summary>
        public IEnumerable<Promotion> DownloadedPromos { get; set; }

        /// <summary>
        /// Stored promotions that are no longer in the feed.
        /// </summary>
        public IEnumerable<Promotion> ObsoletePromos { get; set; }
    }
}
