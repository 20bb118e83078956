/*
 * Implements the tag manager settings interface as a proxy whose single property routes get and
 * set through the interceptor by property name. The static GetPropertyInfo describes that property
 * as a DateTime with no name or default attribute.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using OfficeSuite.TagManager.MsTagManager.Fetch;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MiraLor.Settings
{
    class ITagManagerSettingsImpl : InterfaceProxyBase, ITagManagerSettings
    {
        /// <summary>
        /// Built lazily on the first GetPropertyInfo call and shared by every instance.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        public ITagManagerSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        public DateTime TagManagerLastCheckTime
        {
            // The unboxing cast throws if the interceptor returns null or a value that is not a
            // DateTime.
            get { return (DateTime) InvokePropertyGetter("TagManagerLastCheckTime", typeof(ITagManagerSettings)); }
            set { InvokePropertySetter("TagManagerLastCheckTime", value, typeof(ITagManagerSettings)); }
        }

        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call and then reused.
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(
                        new PropertyInfo("TagManagerLastCheckTime", 
                            typeof(DateTime), 
                            (PropertyNameAttribute) null, 
                            (DefaultValueAttribute) null));
            }
            return propertyInfos;
        }
    }
}
