using AutoUpdate.AutoUpdateStorage;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MiraLor.Promotions
{
    /// <summary>
    /// Promotion values kept in the updater's local settings file, under "PromotionsSettings.*".
    /// </summary>
    public static class PromotionsSettings
    {
        private static readonly List<PropertyInfo> propertyInfos = new List<PropertyInfo>
        {
            new PropertyInfo(nameof(LastPromotionDownloadTime), typeof(DateTime), (PropertyNameAttribute) null, (DefaultValueAttribute) null)
        };

        /// <summary>
        /// UTC; default(DateTime) before the first download.
        /// </summary>
        public static DateTime LastPromotionDownloadTime
        {
            get
            {
                InterfaceInterceptor interceptor = Registered(AutoUpdateConfiguration.Settings.ReadOnly.Interceptor);
                return (DateTime) interceptor.GetValue(nameof(LastPromotionDownloadTime), typeof(PromotionsSettings));
            }
        }

        public static Task SetLastPromotionDownloadTime(DateTime utc)
        {
            return Task.Run(() => AutoUpdateConfiguration.Settings.Open(settings =>
                Registered(settings.Interceptor).SetValue(nameof(LastPromotionDownloadTime), utc, typeof(PromotionsSettings))));
        }

        // Registered on each use: a settings file loaded later comes with a new interceptor.
        private static InterfaceInterceptor Registered(InterfaceInterceptor interceptor)
        {
            interceptor.Register(typeof(PromotionsSettings), propertyInfos);
            return interceptor;
        }
    }
}
