using System.Configuration;
using System.Globalization;

namespace MiraLor
{
    /// <summary>
    /// Values from the appSettings of the application's config file; a missing or unreadable value
    /// gives the default. Every server defaults to this machine.
    /// </summary>
    public static class AppConfiguration
    {
        public static string TelemetryHost => GetString("TelemetryHost", "http://localhost:5080/telemetry");

        public static int SwithToManualUpdateInMinutes => GetInt("SwithToManualUpdateInMinutes", 7 * 24 * 60);

        /// <summary>
        /// Zero keeps the updater's own random delay before a silent install.
        /// </summary>
        public static int AutomaticUpdateScheduleAfterSeconds => GetInt("AutomaticUpdateScheduleAfterSeconds", 0);

        public static int CheckForPromotionsInMinutes => GetInt("CheckForPromotionsInMinutes", 4 * 60);

        public static string UpdatesServerUrl => GetString("UpdatesServerUrl", "http://localhost:5080/updates/appcast.xml");

        public static string PromotionsUrl => GetString("PromotionsUrl", "http://localhost:5080/promotions/promotions.xml");

        private static string GetString(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }
    }
}
