/*
 * Enumeration of three reader kinds that other code can branch on.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public enum EReaderTypes
    {
        Standard,
        DALREBEX,
        Android
    }
}
