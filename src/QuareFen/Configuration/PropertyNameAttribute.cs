using System;

namespace QuareFen.Configuration
{
    /// <summary>
    /// Stores a settings property under the given name instead of its member name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyNameAttribute : Attribute
    {
        public PropertyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
