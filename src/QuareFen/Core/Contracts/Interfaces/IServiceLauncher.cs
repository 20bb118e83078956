/*
 * Starts a service; ServiceLauncher starts the entry executable as a new process.
 */
namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IServiceLauncher
    {
        void Launch();
    }
}
