/*
 * Pairs the code naming a strings file with the culture name set on the thread.
 */
namespace MiraLor.Localization
{
    public class UILanguage
    {
        public UILanguage(string langCode, string cultureName)
        {
            LangCode = langCode;
            CultureName = cultureName;
        }

        public string LangCode { get; private set; }
        public string CultureName { get; private set; }
    }
}
