/*
 * Exposes the application's identifier as a read-only string.
 */
namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IAppInfo
    {
        string AppId { get; }
    }
}
