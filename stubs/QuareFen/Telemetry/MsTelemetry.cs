// Stand-in for telemetry: logs each event it would send to Host.
using QuareFen.Logging;

namespace QuareFen.Telemetry
{
    public class MsTelemetry
    {
        private const string TAG = "MsTelemetry";

        private MsTelemetry()
        { }

        public static MsTelemetry Instance { get; } = new MsTelemetry();

        public string Host { get; set; }

        public void TrackEvent(string name)
        {
            Log.WriteRelease(TAG, "Event '{0}' to {1}", name, Host);
        }
    }
}
