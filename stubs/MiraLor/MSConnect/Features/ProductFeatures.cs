// Stand-in for the account and licensing platform: holds the product features it is given.
using QuareFen.Core.Contracts.Interfaces;
using System.Collections.Generic;

namespace MiraLor.MSConnect.Features
{
    public class ProductFeatures : IProductFeatures
    {
        public ProductFeatures(IEnumerable<string> features)
        {
            Features = features;
        }

        public IEnumerable<string> Features { get; }
    }
}
