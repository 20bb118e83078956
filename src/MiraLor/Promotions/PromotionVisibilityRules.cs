using System;

namespace MiraLor.Promotions
{
    public class PromotionVisibilityRules
    {
        public bool IsPromotionActive(Promotion promotion)
        {
            DateTime nowUtc = DateTime.UtcNow;
            return ToUtc(promotion.ActiveFromUtc) <= nowUtc &&
                (promotion.ActiveToUtc == default(DateTime) || nowUtc < ToUtc(promotion.ActiveToUtc));
        }

        /// <summary>
        /// MinVersion and MaxVersion are inclusive and each optional.
        /// </summary>
        public bool IsPromotionVisibleForVersion(Promotion promotion, Version version)
        {
            Version current = Complete(version);
            return IsWithin(promotion.MinVersion, min => min <= current) &&
                IsWithin(promotion.MaxVersion, max => current <= max);
        }

        public bool IsPromotionVisibleForEdition(Promotion promotion, string edition)
        {
            return string.IsNullOrEmpty(promotion.Edition) ||
                string.Equals(promotion.Edition, edition, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsPromotionVisibleForPremium(Promotion promotion)
        {
            return promotion.VisibleForPremium;
        }

        /// <summary>
        /// An empty bound always passes; a bound that is not a version never does.
        /// </summary>
        private static bool IsWithin(string bound, Func<Version, bool> check)
        {
            return string.IsNullOrEmpty(bound) ||
                (Version.TryParse(bound, out Version parsed) && check(Complete(parsed)));
        }

        // "2.1" and "2.1.0.0" compare equal.
        private static Version Complete(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        // Feed times with an offset are read as local times; times without one are taken as UTC.
        private static DateTime ToUtc(DateTime time)
        {
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
        }
    }
}
