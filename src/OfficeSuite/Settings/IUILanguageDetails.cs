/*
 * Holds the UI language code, stored in the shared settings file.
 */
namespace OfficeSuite.Settings
{
    public interface IUILanguageDetails
    {
        string LangCode { get; set; }
    }
}
