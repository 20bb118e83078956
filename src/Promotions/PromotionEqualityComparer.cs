/*
 * Treats promotions as equal when their Id values are equal, including the case where both sides
 * are null.
 */
using MiraLor.Promotions;
using System.Collections.Generic;

namespace AutoUpdate.Promotions
{
    internal class PromotionEqualityComparer : IEqualityComparer<Promotion>
    {
        public bool Equals(Promotion x, Promotion y)
        {
            return x?.Id == y?.Id;
        }

        /// <summary>
        /// Hashes by Id only, consistent with Equals.
        /// </summary>
        public int GetHashCode(Promotion promotion)
        {
            return promotion.Id.GetHashCode();
        }
    }
}
