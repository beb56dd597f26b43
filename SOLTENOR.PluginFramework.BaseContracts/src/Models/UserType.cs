namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Role of the signed-in user, stored by name and read back with Enum.TryParse (NONE when that
    /// fails). SOLTENOR.Plugin.UserTypeManager sets NONE, OPERATOR and SUPERVISOR (server role "QC_USER"). ENTERPRISE (SOLTENOR.Plugin.LateralFlowResultHandler),
    /// Kiosk (SOLTENOR.Plugin.ResultHistory.Basic) and SuperAdmin (NorroLix.Core) are one: the role allowed the results CSV file, which
    /// SOLTENOR.Plugin.UserTypeManager maps from no server role.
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
