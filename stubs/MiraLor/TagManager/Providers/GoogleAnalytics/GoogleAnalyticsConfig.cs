// Stand-in for the tag-manager service: holds the measurement id it is given instead of reading a container.
namespace MiraLor.TagManager.Providers.GoogleAnalytics
{
    public interface IGoogleAnalyticsConfig
    {
        string MeasurementId { get; }
    }

    public class GoogleAnalyticsConfig : IGoogleAnalyticsConfig
    {
        public GoogleAnalyticsConfig(string measurementId)
        {
            MeasurementId = measurementId;
        }

        public string MeasurementId { get; }
    }
}
