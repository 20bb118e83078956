/*
 * Combines the caller's feed selectors with the product name, the partner from
 * PartnerRegistryProvider and the base URL from IAppLinksConfigProvider. The parameters are
 * appended to the base URL's query in a fixed order, and each value is percent-escaped.
 */
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Linq;

namespace MiraLor.OfficeSuiteUrl
{
    /// <summary>
    /// Builds the update feed URL: the configured updates server URL with every value that selects
    /// a feed in its query.
    /// </summary>
    public class WpfOfficeSuiteUrlBuilder
    {
        private readonly PartnerRegistryProvider partnerProvider;
        private readonly IProductNameProvider productNameProvider;
        private readonly IAppLinksConfigProvider appLinksConfigProvider;

        public WpfOfficeSuiteUrlBuilder(PartnerRegistryProvider partnerProvider, IProductNameProvider productNameProvider,
            IAppLinksConfigProvider appLinksConfigProvider)
        {
            this.partnerProvider = partnerProvider;
            this.productNameProvider = productNameProvider;
            this.appLinksConfigProvider = appLinksConfigProvider;
        }

        /// <summary>
        /// A missing value (for example no one-off edition) gives an empty parameter.
        /// </summary>
        public string BuildUpdatesFeedUrl(string appId, string platform, string oneOffEdition, string osBuild, string updateChannel)
        {
            PartnerName partner;
            // When TryProvide returns false the partner parameter is empty; otherwise it is the
            // enum name, such as "BRIVERIA".
            string partnerName = partnerProvider.TryProvide(out partner) ? partner.ToString() : string.Empty;

            var parameters = new[]
            {
                ("appId", appId),
                ("platform", platform),
                ("edition", oneOffEdition),
                ("osBuild", osBuild),
                ("channel", updateChannel),
                ("product", productNameProvider.ProductName),
                ("partner", partnerName),
            };

            string baseUrl = appLinksConfigProvider.UpdatesServerUrl;
            string separator = baseUrl.Contains("?") ? "&" : "?";
            // EscapeDataString turns a space into %20 and "&" into %26, so a value cannot split
            // into extra parameters. A null value becomes empty, as in "edition=".
            return baseUrl + separator + string.Join("&",
                parameters.Select(p => p.Item1 + "=" + Uri.EscapeDataString(p.Item2 ?? string.Empty)));
        }
    }
}
