/*
 * Groups the per-sample ColourResult entries under one final classification string.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ColourTestResult
    {
        public string FinalClassification { get; set; }
        public List<ColourResult> Results { get; set; }

        public ColourTestResult()
        {
        }

    }
}
