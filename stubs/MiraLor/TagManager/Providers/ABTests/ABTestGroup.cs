// Stand-in for the tag-manager service: holds the A/B test group it is given instead of reading a container.
namespace MiraLor.TagManager.Providers.ABTests
{
    public interface IABTestGroup
    {
        string Group { get; }
    }

    public class ABTestGroup : IABTestGroup
    {
        public ABTestGroup(string group)
        {
            Group = group;
        }

        public string Group { get; }
    }
}
