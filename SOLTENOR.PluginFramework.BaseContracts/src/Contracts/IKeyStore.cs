/*
 * Strings stored by alias, with HasKey for presence and a separate alternative-behaviour value per
 * id.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IKeyStore
    {
        string GetKey(string alias);
        void SetKey(string alias, string value);
        bool HasKey(string id);
        string GetAlternativeBehaviour(string id);
        void SetAlternativeBehaviour(string id, string value);
    }
}
