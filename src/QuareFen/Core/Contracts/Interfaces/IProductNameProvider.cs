/*
 * Exposes the product's name as a read-only string.
 */
namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IProductNameProvider
    {
        string ProductName { get; }
    }
}
