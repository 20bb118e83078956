/*
 * Presents the shared UI language as one string property, LangCode, forwarded by name and
 * interface type to the base class's invoke methods. GetPropertyInfo describes that property in a
 * static list built once.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using OfficeSuite.Settings;
using System.Collections.Generic;
using System.ComponentModel;

namespace MiraLor.Settings
{
    /// <summary>
    /// Proxy over the settings interceptor for the UI language shared with the suite's apps.
    /// </summary>
    class IUILanguageDetailsImpl : InterfaceProxyBase, IUILanguageDetails
    {
        /// <summary>
        /// Null until the first GetPropertyInfo call; that list is then shared by every caller.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        public IUILanguageDetailsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        public string LangCode
        {
            // A reference cast, so a null from the getter reads as null.
            get { return (string) InvokePropertyGetter("LangCode", typeof(IUILanguageDetails)); }
            set { InvokePropertySetter("LangCode", value, typeof(IUILanguageDetails)); }
        }

        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                // The name and type must match LangCode and its string cast.
                propertyInfos.Add(
                        new PropertyInfo("LangCode",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
            }
            return propertyInfos;
        }
    }
}
