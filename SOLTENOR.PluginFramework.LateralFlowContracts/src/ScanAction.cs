/*
 * Lists the two scan actions, start and abort.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public enum ScanAction
    {
        Start,
        Abort
    }
}
