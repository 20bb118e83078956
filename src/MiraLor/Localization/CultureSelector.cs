using OfficeSuite.Localization;
using QuareFen.Logging;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace MiraLor.Localization
{
    /// <summary>
    /// Applies the chosen UI language: the thread's UI culture and that language's strings,
    /// merged into the given dictionaries and registered for LocalizersRegistry.
    /// </summary>
    public class CultureSelector
    {
        private const string TAG = nameof(CultureSelector);
        private readonly UILanguageStore store;
        private readonly UILanguageDefinitions definitions;

        public CultureSelector(UILanguageStore store, UILanguageDefinitions definitions)
        {
            this.store = store;
            this.definitions = definitions;
        }

        /// <summary>
        /// Returns the selected language code. When the language's strings cannot be loaded, the
        /// default language is used instead.
        /// </summary>
        public string Select(Collection<ResourceDictionary> mergedDictionaries)
        {
            UILanguage language = store.GetLanguage();
            ResourceDictionary strings;
            try
            {
                strings = LoadStrings(language);
            }
            catch (IOException e)
            {
                Log.WriteRelease(TAG, "No strings for language {0}: {1}", language.LangCode, e.Message);
                language = definitions.Default;
                strings = LoadStrings(language);
            }

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language.CultureName);
            mergedDictionaries.Add(strings);
            LocalizersRegistry.Register(strings);
            Log.WriteRelease(TAG, "UI language {0} ({1})", language.LangCode, language.CultureName);
            return language.LangCode;
        }

        private static ResourceDictionary LoadStrings(UILanguage language)
        {
            var source = new Uri("pack://application:,,,/AutoUpdate;component/Localization/Strings." + language.LangCode + ".xaml",
                UriKind.Absolute);
            return new ResourceDictionary { Source = source };
        }
    }
}
