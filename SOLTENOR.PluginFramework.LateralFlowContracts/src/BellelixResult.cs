/*
 * A settable record that implements IBellelixResult; LateralFlowTestResult holds one in memory and
 * keeps its stored form separately as BellelixResultJson.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class BellelixResult : IBellelixResult
    {
        public BellelixResult()
        {
        }

        public string Dilution { get; set; }

        public double IFU { get; set; }

        public bool IsRefSample { get; set; }

        public double MOI { get; set; }

        public string RefName { get; set; }

        public string SampleName { get; set; }

        public string Unit { get; set; }
        public double Titre { get; set; }
        public double GV { get; set; }
    }
}
