/*
 * Presents the auto-update settings as typed properties. Each getter and setter passes its name
 * and the IAutoUpdateSettings type to the base class's invoke methods, which work on the
 * interceptor given to the constructor, and casts the returned object to the property type.
 * GetPropertyInfo describes the same fourteen properties by name, value type and default, in a
 * static list built once and shared by every instance. A property added here needs a matching
 * entry there with the same name and type.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.AutoUpdate;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MiraLor.Settings
{
    /// <summary>
    /// Proxy over the settings interceptor: each property forwards to the interceptor by name, so
    /// the string must match the IAutoUpdateSettings member name exactly.
    /// </summary>
    class IAutoUpdateSettingsImpl : InterfaceProxyBase, IAutoUpdateSettings
    {
        /// <summary>
        /// Null until the first GetPropertyInfo call, which fills it; every later call and every
        /// instance get this same list.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        /// <summary>
        /// Every getter and setter of this instance goes through this interceptor.
        /// </summary>
        public IAutoUpdateSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        /// <summary>
        /// Its entry in GetPropertyInfo is the only one of the fourteen with a default attribute,
        /// AutoUpdateType.Automatically.
        /// </summary>
        public AutoUpdateType AutoInstallUpdatesType
        {
            // An unboxing cast, so a null from the getter throws NullReferenceException instead of
            // giving a default.
            get { return (AutoUpdateType) InvokePropertyGetter("AutoInstallUpdatesType", typeof(IAutoUpdateSettings)); }
            // The value is boxed and handed over with the name; this class keeps no copy.
            set { InvokePropertySetter("AutoInstallUpdatesType", value, typeof(IAutoUpdateSettings)); }
        }

        public bool StartSynchronizerOnNextLaunch
        {
            // A value-type cast like the other bool, uint and DateTime properties: the getter must
            // yield a boxed bool, never null.
            get { return (bool) InvokePropertyGetter("StartSynchronizerOnNextLaunch", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("StartSynchronizerOnNextLaunch", value, typeof(IAutoUpdateSettings)); }
        }

        public string PendingUpdateVersion
        {
            // A reference cast, so a null from the getter comes back as null, unlike the
            // value-type properties.
            get { return (string) InvokePropertyGetter("PendingUpdateVersion", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("PendingUpdateVersion", value, typeof(IAutoUpdateSettings)); }
        }

        public uint AutomaticUpdateFailuresCount
        {
            // Unboxing needs exactly a boxed uint: a boxed int 3 throws InvalidCastException
            // although the value fits.
            get { return (uint) InvokePropertyGetter("AutomaticUpdateFailuresCount", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("AutomaticUpdateFailuresCount", value, typeof(IAutoUpdateSettings)); }
        }

        public string InstallingVersion
        {
            get { return (string) InvokePropertyGetter("InstallingVersion", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("InstallingVersion", value, typeof(IAutoUpdateSettings)); }
        }

        public string VersionBeforeUpdate
        {
            get { return (string) InvokePropertyGetter("VersionBeforeUpdate", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("VersionBeforeUpdate", value, typeof(IAutoUpdateSettings)); }
        }

        public bool PendingAutomaticUpdate
        {
            get { return (bool) InvokePropertyGetter("PendingAutomaticUpdate", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("PendingAutomaticUpdate", value, typeof(IAutoUpdateSettings)); }
        }

        public bool IsManualUpdateForced
        {
            get { return (bool) InvokePropertyGetter("IsManualUpdateForced", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("IsManualUpdateForced", value, typeof(IAutoUpdateSettings)); }
        }

        public DateTime LastCheckForUpdateUtc
        {
            get { return (DateTime) InvokePropertyGetter("LastCheckForUpdateUtc", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("LastCheckForUpdateUtc", value, typeof(IAutoUpdateSettings)); }
        }

        public DateTime LastInstallTime
        {
            get { return (DateTime) InvokePropertyGetter("LastInstallTime", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("LastInstallTime", value, typeof(IAutoUpdateSettings)); }
        }

        public string UpdateChannel
        {
            get { return (string) InvokePropertyGetter("UpdateChannel", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("UpdateChannel", value, typeof(IAutoUpdateSettings)); }
        }

        /// <summary>
        /// AutoUpdateSettings exposes no static property for this value; it is reachable through
        /// IAutoUpdateSettings.
        /// </summary>
        public string SkippedVersion
        {
            get { return (string) InvokePropertyGetter("SkippedVersion", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("SkippedVersion", value, typeof(IAutoUpdateSettings)); }
        }

        public DateTime FirstUpdateReceivedUtc
        {
            get { return (DateTime) InvokePropertyGetter("FirstUpdateReceivedUtc", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("FirstUpdateReceivedUtc", value, typeof(IAutoUpdateSettings)); }
        }

        /// <summary>
        /// AutoUpdateSettings has no property for this one, but a change to it raises
        /// AutoUpdateSettings.ApplicationClosed.
        /// </summary>
        public DateTime LastApplicationClosedUtc
        {
            get { return (DateTime) InvokePropertyGetter("LastApplicationClosedUtc", typeof(IAutoUpdateSettings)); }
            set { InvokePropertySetter("LastApplicationClosedUtc", value, typeof(IAutoUpdateSettings)); }
        }

        /// <summary>
        /// Builds the list on the first call and returns that same instance on every call; callers
        /// share it, so none should add to or change it.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                // The arguments are the property name, the value type, a name attribute (null in
                // every entry) and a default-value attribute.
                propertyInfos.Add(
                        new PropertyInfo("AutoInstallUpdatesType",
                            typeof(AutoUpdateType),
                            (PropertyNameAttribute) null,
                            new DefaultValueAttribute(AutoUpdateType.Automatically)));
                // This entry and every later one pass a null default attribute.
                propertyInfos.Add(
                        new PropertyInfo("StartSynchronizerOnNextLaunch",
                            typeof(bool),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("PendingUpdateVersion",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                // typeof(uint) matches the getter's unboxing cast; the two must name the same
                // type.
                propertyInfos.Add(
                        new PropertyInfo("AutomaticUpdateFailuresCount",
                            typeof(uint),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("InstallingVersion",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("VersionBeforeUpdate",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("PendingAutomaticUpdate",
                            typeof(bool),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("IsManualUpdateForced",
                            typeof(bool),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("LastCheckForUpdateUtc",
                            typeof(DateTime),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("LastInstallTime",
                            typeof(DateTime),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("UpdateChannel",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("SkippedVersion",
                            typeof(string),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("FirstUpdateReceivedUtc",
                            typeof(DateTime),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
                propertyInfos.Add(
                        new PropertyInfo("LastApplicationClosedUtc",
                            typeof(DateTime),
                            (PropertyNameAttribute) null,
                            (DefaultValueAttribute) null));
            }
            // Returns the cached list itself, not a copy.
            return propertyInfos;
        }
    }
}
