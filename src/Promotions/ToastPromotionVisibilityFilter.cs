/*
 * Decides whether a promotion may be shown now. It must be unpresented and pass the rules' active,
 * version and edition checks, and the premium rule applies only to premium users. The checks
 * short-circuit in this order.
 */
using MiraLor.Promotions;
using System;

namespace AutoUpdate.Promotions
{
    public class ToastPromotionVisibilityFilter
    {
        public bool Filter(Promotion promotion, Version version, string edition, bool isPremium)
        {
            PromotionVisibilityRules rules = new PromotionVisibilityRules();

            bool isVisible = !promotion.IsPresented &&
                                rules.IsPromotionActive(promotion) &&
                                rules.IsPromotionVisibleForVersion(promotion, version) &&
                                rules.IsPromotionVisibleForEdition(promotion, edition) &&
                                (!isPremium || rules.IsPromotionVisibleForPremium(promotion));

            return isVisible;
        }
    }
}
