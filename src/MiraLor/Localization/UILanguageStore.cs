using System;
using System.Globalization;
using System.Linq;

namespace MiraLor.Localization
{
    /// <summary>
    /// Picks the UI language: the stored choice when supported, else the system UI language when
    /// supported, else the default.
    /// </summary>
    public class UILanguageStore
    {
        private readonly UILanguageDefinitions definitions;
        private readonly LanguageSettings settings;

        public UILanguageStore(UILanguageDefinitions definitions, LanguageSettings settings)
        {
            this.definitions = definitions;
            this.settings = settings;
        }

        public UILanguage GetLanguage()
        {
            return Find(settings.LanguageDetails.LangCode)
                ?? Find(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                ?? definitions.Default;
        }

        /// <summary>
        /// Matches a language code ("en") or a culture name ("en-US").
        /// </summary>
        private UILanguage Find(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            return definitions.Languages.FirstOrDefault(language =>
                string.Equals(language.LangCode, code, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(language.CultureName, code, StringComparison.OrdinalIgnoreCase));
        }
    }
}
