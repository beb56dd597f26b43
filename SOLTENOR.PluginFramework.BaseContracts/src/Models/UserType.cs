namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Role of the signed-in user, stored by name and read back with Enum.TryParse (NONE when that
    /// fails). 044 sets NONE, OPERATOR and SUPERVISOR (server role "QC_USER"). ENTERPRISE (026),
    /// Kiosk (039) and SuperAdmin (003) are one: the role allowed the results CSV file, which
    /// 044 maps from no server role.
    /// </summary>
    public enum UserType
    {
        NONE = 0,
        OPERATOR = 1,
        SUPERVISOR = 2,
        ENTERPRISE = 3,
        Kiosk = ENTERPRISE,
        SuperAdmin = ENTERPRISE
    }
}
