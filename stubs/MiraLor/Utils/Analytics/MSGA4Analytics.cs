// Stand-in for analytics: logs the events it would send once Init enabled it; sends nothing.
using MiraLor.GoogleAdvertising;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using QuareFen.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Utils.Analytics
{
    public enum SystemEvents
    {
        ApplicationUpdated,
        UpdateFound
    }

    public enum EventParameter
    {
        AppVersion,
        NewAppVersion
    }

    public static class MSGA4Analytics
    {
        private const string TAG = "MSGA4Analytics";
        private static bool isEnabled;
        private static string measurementId;

        public static void Init(bool enabled, IGoogleAnalyticsConfig config, string referrer, IABTestGroup abTestGroup,
            DimensionChannel channel, string moduleName, string daysSinceFirstStartUp, ICommonEventParameters commonEventParameters)
        {
            isEnabled = enabled;
            measurementId = config?.MeasurementId;
            Log.WriteRelease(TAG, "Init: enabled {0}, measurement id {1}, referrer {2}, A/B group {3}, channel {4}, module {5}, days since first start {6}, common parameters [{7}]",
                enabled, measurementId, referrer, abTestGroup?.Group, channel?.Value, moduleName, daysSinceFirstStartUp,
                Join(commonEventParameters?.Parameters));
        }

        public static void TrackEvent(SystemEvents systemEvent, Dictionary<Enum, object> parameters)
        {
            if (!isEnabled)
            {
                Log.WriteRelease(TAG, "Event {0} not sent: analytics not enabled.", systemEvent);
                return;
            }

            Log.WriteRelease(TAG, "Event {0} to {1}: [{2}]", systemEvent, measurementId, Join(parameters));
        }

        private static string Join<TKey, TValue>(IDictionary<TKey, TValue> parameters)
        {
            return parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        }
    }
}
