using System;

namespace MiraLor.Promotions
{
    /// <summary>
    /// One promotion of the promotions feed and file; IsPresented is only ever set locally.
    /// </summary>
    public class Promotion
    {
        public string Id { get; set; }

        public bool IsPresented { get; set; }

        public DateTime ActiveFromUtc { get; set; }

        /// <summary>
        /// default(DateTime) means the promotion has no end.
        /// </summary>
        public DateTime ActiveToUtc { get; set; }

        public string MinVersion { get; set; }

        public string MaxVersion { get; set; }

        /// <summary>
        /// The one-off edition the promotion is for; empty for every edition.
        /// </summary>
        public string Edition { get; set; }

        public bool VisibleForPremium { get; set; }

        public PromotionPayload Payload { get; set; }
    }

    public class PromotionPayload
    {
        public string NotificationTitle { get; set; }

        public string NotificationContent { get; set; }

        public string ActionText { get; set; }

        /// <summary>
        /// An http(s) url, or the name of a suite module to open.
        /// </summary>
        public string ActionUrl { get; set; }

        public string ToastImageUri { get; set; }
    }
}
