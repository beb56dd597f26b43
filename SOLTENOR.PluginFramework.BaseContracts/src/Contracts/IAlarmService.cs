namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Registered by the Android setup; nothing resolves it, so it declares no members.
    /// </summary>
    public interface IAlarmService
    {
    }
}
