using QuareFen.Core.Contracts.Interfaces;
using System.Reflection;

namespace MiraLor.Utils.ProductName
{
    /// <summary>
    /// The product name from the updater assembly's AssemblyProduct attribute.
    /// </summary>
    public class ProductNameProvider : IProductNameProvider
    {
        public string ProductName
        {
            get { return typeof(ProductNameProvider).Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product; }
        }
    }
}
