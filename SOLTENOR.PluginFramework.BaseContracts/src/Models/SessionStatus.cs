namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// State of SessionData. VALID (SOLTENOR.Plugin.BaseUI.MasterDetail) and Authenticated (SOLTENOR.Plugin.RemoteStorage) are one: a signed-in session that
    /// has not expired.
    /// </summary>
    public enum SessionStatus
    {
        InactiveSession = 0,
        VALID = 1,
        Authenticated = VALID,
        LAPSED = 2
    }
}
