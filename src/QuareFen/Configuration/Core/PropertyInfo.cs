using System;
using System.ComponentModel;

namespace QuareFen.Configuration.Core
{
    /// <summary>
    /// Describes one settings property: its member name, type, the name it is stored under and
    /// the value read when nothing is stored.
    /// </summary>
    public class PropertyInfo
    {
        public PropertyInfo(string name, Type type, PropertyNameAttribute nameAttribute, DefaultValueAttribute defaultValueAttribute)
        {
            Name = name;
            Type = type;
            StoredName = nameAttribute != null ? nameAttribute.Name : name;
            // Without an attribute an unset value type reads as its default, e.g. default(DateTime).
            if (defaultValueAttribute != null)
            {
                DefaultValue = defaultValueAttribute.Value;
            }
            else if (type.IsValueType)
            {
                DefaultValue = Activator.CreateInstance(type);
            }
        }

        public string Name { get; }

        public Type Type { get; }

        public string StoredName { get; }

        public object DefaultValue { get; }
    }
}
