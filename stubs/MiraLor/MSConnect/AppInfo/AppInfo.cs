// Stand-in for the account and licensing platform: holds the application id it is given.
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.MSConnect.AppInfo
{
    public class AppInfo : IAppInfo
    {
        public AppInfo(string appId)
        {
            AppId = appId;
        }

        public string AppId { get; }
    }
}
