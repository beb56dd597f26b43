/*
 * Two-letter locale, text looked up by key, and a language data load.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ILanguageProvider
    {
        string TwoLetterLocale { get; }
        string GetText(string key);
        void LoadLanguageData();
    }
}
