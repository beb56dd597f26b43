namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Marks an upload form of a lateral flow test result.
    /// </summary>
    public interface ILateralFlowTestDTO
    {
    }
}
