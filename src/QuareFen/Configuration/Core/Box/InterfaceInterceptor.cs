/*
 * Translates property reads and writes of registered settings interfaces into string values in a
 * LocalSettingsStore. Register records each interface's PropertyInfo list by member name. GetValue
 * and SetValue look the member up, build the key from the interface name and the stored name, and
 * convert between text and the property's type. A missing or unconvertible stored value reads as
 * the property's default.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace QuareFen.Configuration.Core.Box
{
    /// <summary>
    /// Maps settings interface properties to string values in a LocalSettingsStore. Keys are
    /// "InterfaceName.StoredName", so equal member names of different interfaces stay apart.
    /// </summary>
    public class InterfaceInterceptor
    {
        private static readonly string TAG = nameof(InterfaceInterceptor);
        private readonly LocalSettingsStore store;
        /// <summary>
        /// Keyed by interface type, then by member name; locked because registration and lookups
        /// may run on different threads.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, PropertyInfo>> registered =
            new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        public InterfaceInterceptor(LocalSettingsStore store)
        {
            this.store = store;
        }

        public static string KeyOf(Type interfaceType, string storedName)
        {
            // Uses Name, not FullName, so e.g. (IUILanguageDetails, "LangCode") gives
            // "IUILanguageDetails.LangCode", and same-named interfaces in different namespaces
            // would share keys.
            return interfaceType.Name + "." + storedName;
        }

        /// <summary>
        /// Registering the same type again replaces its properties.
        /// </summary>
        public void Register(Type interfaceType, IEnumerable<PropertyInfo> properties)
        {
            lock (registered)
            {
                registered[interfaceType] = properties.ToDictionary(p => p.Name);
            }
        }

        public object GetValue(string propertyName, Type interfaceType)
        {
            PropertyInfo property = Find(propertyName, interfaceType);
            string text;
            if (!store.TryGetValue(KeyOf(interfaceType, property.StoredName), out text))
            {
                // The default is the DefaultValue attribute's value, else default of a value type,
                // else null.
                return property.DefaultValue;
            }

            // Number converters wrap their FormatException in a plain Exception, so any failure
            // to convert falls back to the default.
            try
            {
                return FromText(text, property.Type);
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "Stored value '{0}' of {1} is not a {2}: {3}",
                    text, KeyOf(interfaceType, property.StoredName), property.Type.Name, e.Message);
                return property.DefaultValue;
            }
        }

        public void SetValue(string propertyName, object value, Type interfaceType)
        {
            PropertyInfo property = Find(propertyName, interfaceType);
            // A null value becomes null text, which removes the key, so the next read returns the
            // default.
            store.SetValue(KeyOf(interfaceType, property.StoredName), ToText(value));
        }

        private PropertyInfo Find(string propertyName, Type interfaceType)
        {
            lock (registered)
            {
                // An unregistered interface or member throws KeyNotFoundException.
                return registered[interfaceType][propertyName];
            }
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                // The round-trip "o" format keeps the DateTime's Kind, which the RoundtripKind
                // parse restores.
                return ((DateTime) value).ToString("o", CultureInfo.InvariantCulture);
            }
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type.IsEnum)
            {
                // Enum values are stored by name through the enum converter; Enum.Parse here is
                // case-sensitive and also accepts numeric text.
                return Enum.Parse(type, text);
            }
            // Other types go through their invariant-culture converters, e.g. uint 3 is stored as
            // "3" and parsed back.
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}
