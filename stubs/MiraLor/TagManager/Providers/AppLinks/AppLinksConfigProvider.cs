// Stand-in for the tag-manager service: returns the updates server URL from AppConfiguration instead of a container.
namespace MiraLor.TagManager.Providers.AppLinks
{
    public interface IAppLinksConfigProvider
    {
        string UpdatesServerUrl { get; }
    }

    public class AppLinksConfigProvider : IAppLinksConfigProvider
    {
        public string UpdatesServerUrl
        {
            get { return AppConfiguration.UpdatesServerUrl; }
        }
    }
}
