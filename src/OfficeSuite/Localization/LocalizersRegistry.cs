using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Localization
{
    /// <summary>
    /// Localized strings from the registered resource dictionaries; a later registration wins for
    /// the same key. The strings are copied, so any thread may read them.
    /// </summary>
    public static class LocalizersRegistry
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void Register(ResourceDictionary dictionary)
        {
            lock (strings)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    string key = entry.Key as string;
                    string text = entry.Value as string;
                    if (key != null && text != null)
                    {
                        strings[key] = text;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key itself when no registered dictionary has it.
        /// </summary>
        public static string Localize(string key)
        {
            lock (strings)
            {
                string text;
                return strings.TryGetValue(key, out text) ? text : key;
            }
        }
    }
}
