using OfficeSuite.Settings;

namespace MiraLor.Localization
{
    /// <summary>
    /// The UI language the user chose, kept in the settings shared by the suite's applications.
    /// </summary>
    public class LanguageSettings
    {
        private readonly ISharedSettingsRepository repository;

        public LanguageSettings(ISharedSettingsRepository repository)
        {
            this.repository = repository;
        }

        public IUILanguageDetails LanguageDetails
        {
            get { return repository.Get<IUILanguageDetails>(); }
        }
    }
}
