/*
 * Kinds of scheduled test; only one kind is defined here.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public enum ScheduledTestType
    {
        EPIC_LATERAL_FLOW
    }
}
