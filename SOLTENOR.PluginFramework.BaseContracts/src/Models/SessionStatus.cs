namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// State of SessionData. VALID (010) and Authenticated (036) are one: a signed-in session that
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
