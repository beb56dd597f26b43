namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Line profile analysis, named by the "DALREBEXAnalysisType" resource.
    /// </summary>
    public enum EAnalysisType
    {
        MFA,
        Polynomial,
        HAND_TUNED_MODEL
    }
}
