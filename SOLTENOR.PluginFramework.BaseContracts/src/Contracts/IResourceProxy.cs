/*
 * Typed resource lookup by name, optionally with a default value.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IResourceProxy
    {
        T GetResource<T>(string name);
        T GetResource<T>(string key, T defaultValue);
    }
}
