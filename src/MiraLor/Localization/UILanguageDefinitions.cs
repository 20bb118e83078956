/*
 * A fixed list holding only English ("en", "en-US"), with Default chosen from it by code.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Localization
{
    /// <summary>
    /// The languages the updater has strings for (Localization/Strings.&lt;code&gt;.xaml).
    /// </summary>
    public class UILanguageDefinitions
    {
        private readonly List<UILanguage> languages = new List<UILanguage>
        {
            new UILanguage("en", "en-US")
        };

        public IEnumerable<UILanguage> Languages
        {
            get { return languages; }
        }

        public UILanguage Default
        {
            // First throws when no entry has code "en"; the list holds one, so Default is that
            // entry.
            get { return languages.First(language => language.LangCode == "en"); }
        }
    }
}
