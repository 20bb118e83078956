/*
 * Exposes the product's feature names as a read-only sequence.
 */
using System.Collections.Generic;

namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IProductFeatures
    {
        IEnumerable<string> Features { get; }
    }
}
