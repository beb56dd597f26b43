namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Provided by the app compatibility plug-in; nothing calls it through the contract, so it
    /// declares no members.
    /// </summary>
    public interface IAppCompatibility
    {
    }
}
