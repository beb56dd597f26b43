/*
 * Pairs an outcome name with its colour, read from the configuration's outcomes list.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class OutcomeInfo
    {
        public string Outcome;
        public string OutcomeColor;
    }
}
