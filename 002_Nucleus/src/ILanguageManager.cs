/*
 * Localisation manager: registers culture paths, holds a default culture, loads languages and
 * looks up strings, data or databases by key and ID.
 */
namespace Nucleus
{
    public interface ILanguageManager : IEngineManager
    {
        void AddCulture(string culture, string path);
        string DefaultCulture { get; set; }
        string GetString(string key, string ID);
        LanguageData GetData(string key, string ID);
        LanguageDatabase GetDatabase(string key);
        void LoadLanguage();
        void LoadLanguage(string culture);
    }
}
